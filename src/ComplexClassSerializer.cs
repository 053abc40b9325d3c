//C# libraries
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;

//UNITY libraries
using UnityEngine;

//External libraries
using Ionic.Zlib;

/// <summary>
/// Each value maps to one extension in GetFileExtension; the z-prefixed values are the
/// gzip-compressed variants of the plain ones.
/// </summary>
public enum DataFileFormat {
	XML,
	zXML,
	Base64,
	zBase64,
	JSON,
	zJSON,
	BSON,
	zBSON
}

/// <summary>
/// Where GetDataPath points: the application's data folder, its persistent folder, or serverURL.
/// </summary>
public enum DataDestinationPath {
	ASSETS,
	PERSISTENT,
	SERVER
}

/// <summary>
/// Saves and loads DataForSerialize objects as XML, optionally wrapped in Base64 and/or gzip, and
/// picks the encoding from the static format field.
/// </summary>
public static class ComplexClassSerializer {

	/// <summary>
	/// Save, Load and GetFileExtension read this on every call, so it must be set before them;
	/// XMLImage.Save sets it just before each save.
	/// </summary>
	public static DataFileFormat format ;
	/// <summary>
	/// Selects which base folder GetDataPath returns.
	/// </summary>
	public static DataDestinationPath dataPath ;

	/// <summary>
	/// Each save or load method replaces this with a new serializer for the runtime type of the
	/// object it is given, so no method relies on the value left by an earlier call.
	/// </summary>
	static XmlSerializer serializer;

	public static string serverURL = "http://" ;


    /// <summary>
    /// Writes to path, a slash, filename and the format's extension; for example, with format zXML,
    /// path Assets/Data and filename sky, it writes Assets/Data/sky.zxml. Only the four XML-based
    /// formats are dispatched here.
    /// </summary>
    public static void Save(string path, string filename, DataForSerialize data) {
		if(format == DataFileFormat.XML){
			SaveAsXML_UTF8(path, filename, data, ".xml");
		}
		if(format == DataFileFormat.zXML){
			SaveAsZXML_UTF8(path, filename, data, ".zxml");
		}
		if(format == DataFileFormat.Base64){
			SaveAsBase64(path, filename, data, ".b64");
		}
		if(format == DataFileFormat.zBase64){
			SaveAsZBase64(path, filename, data, ".zb64");
		}
    }

    /// <summary>
    /// The data argument only supplies the runtime type to read, so pass an instance of the
    /// expected subclass such as a new XMLImageList; the result is a new object, not that instance
    /// filled in. Returns null when the file is missing or the format is not one of the four
    /// XML-based values.
    /// </summary>
    public static DataForSerialize Load(string path, string filename, DataForSerialize data) {
		Debug.Log(".... LOADING .... ");
		if(format == DataFileFormat.XML){
			return LoadFromXML(path, filename, data, ".xml");
		}
		if(format == DataFileFormat.zXML){
			return LoadFromZXML(path, filename, data, ".zxml");
		}
		if(format == DataFileFormat.Base64){
			return LoadFromBase64(path, filename, data, ".b64");
		}
		if(format == DataFileFormat.zBase64){
			return LoadFromZBase64(path, filename, data, ".zb64");
		}

		return null;
    }

	//XML methods
    static void SaveAsXML(string path, string filename, DataForSerialize data, string ext) {
		serializer = new XmlSerializer(data.GetType());
        using (FileStream stream = new FileStream(path+"/"+filename + ext, FileMode.Create))
            serializer.Serialize(stream, data);
    }

	/// <summary>
	/// Serializes through a UTF-8 StreamWriter into memory, then writes the collected bytes to the
	/// file in one call.
	/// </summary>
	static void SaveAsXML_UTF8(string path, string filename, DataForSerialize data, string ext) {
		serializer = new XmlSerializer(data.GetType());
		MemoryStream _stream = new MemoryStream();
		StreamWriter writer = new StreamWriter(_stream, System.Text.Encoding.UTF8);
        
		serializer.Serialize(writer, data);

		byte[] _bytes = _stream.ToArray();

		IOTools.WriteBytesToFile(path+"/"+filename + ext, _bytes);
    }

	/// <summary>
	/// Same steps as the UTF-8 XML save, but the whole XML buffer is gzip-compressed before
	/// writing; LoadFromZXML reverses this by reading through a decompressing GZipStream.
	/// </summary>
	static void SaveAsZXML_UTF8(string path, string filename, DataForSerialize data, string ext) {
		serializer = new XmlSerializer(data.GetType());
		MemoryStream stream = new MemoryStream();
		StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.UTF8);
		
		serializer.Serialize(writer, data);
		
		byte[] dataBytes = GZipStream.CompressBuffer(stream.ToArray()); 

		IOTools.WriteBytesToFile(path+"/"+filename + ext, dataBytes);
    }
	
	/// <summary>
	/// The output file is plain text: the Base64 form of the XML bytes the serializer writes into
	/// the memory stream.
	/// </summary>
	static void SaveAsBase64(string path, string filename, DataForSerialize data, string ext) {
		serializer = new XmlSerializer(data.GetType());
		using (MemoryStream stream = new MemoryStream()) {
			serializer.Serialize(stream, data);
			string str = Convert.ToBase64String(stream.ToArray());
			IOTools.WriteTextToFile(path+"/"+filename + ext, str);
		}
	}

	/// <summary>
	/// The layers are XML, then Base64 text, then gzip of that text, so the file is binary;
	/// LoadFromZBase64 undoes them in reverse order.
	/// </summary>
	static void SaveAsZBase64(string path, string filename, DataForSerialize data, string ext) {
		serializer = new XmlSerializer(data.GetType());
		using (MemoryStream stream = new MemoryStream()) {
			serializer.Serialize(stream, data);
			string str = Convert.ToBase64String(stream.ToArray());
			byte[] dataBytes = GZipStream.CompressString(str); 
			
			IOTools.WriteBytesToFile(path+"/"+filename + ext, dataBytes);
		}
	}


    /// <summary>
    /// A missing file is logged and yields null instead of an exception; errors raised by the
    /// serializer while parsing are not caught.
    /// </summary>
    static DataForSerialize LoadFromXML(string path, string filename, DataForSerialize _data, string ext) {

        DataForSerialize data = null;
        Debug.Log("-- LoadFrom XML --");
		
		if(!File.Exists(path+"/"+filename+ext)){
			Debug.LogError("MISSING FILE: "+path+"/"+filename+ext);
			return null;
		

		}else{
        	serializer = new XmlSerializer(_data.GetType());
			
        	using (FileStream stream = new FileStream(path+"/"+filename+ext, FileMode.Open)) {
            	data = serializer.Deserialize(stream) as DataForSerialize;
        	}


    	    return data;
		}
    }


	static DataForSerialize LoadFromZXML(string path, string filename, DataForSerialize _data, string ext) {
		
		DataForSerialize data = null;
		Debug.Log("-- LoadFrom ZXML --");
		
		if(!File.Exists(path+"/"+filename+ext)){
			Debug.LogError("MISSING FILE: "+path+"/"+filename+ext);
			return null;
			
			
		}else{
			serializer = new XmlSerializer(_data.GetType());
			
			using (FileStream stream = new FileStream(path+"/"+filename+ext, FileMode.Open)) {
				// Feeds the gzip stream written by SaveAsZXML_UTF8 straight into the serializer,
				// so the XML is inflated as it is read.
				Stream unzippedStream = new GZipStream(stream, CompressionMode.Decompress, false) ;
				data = serializer.Deserialize(unzippedStream) as DataForSerialize;

			}
			
			return data;
		}
	}


	static DataForSerialize LoadFromBase64(string path, string filename, DataForSerialize _data, string ext) {
		DataForSerialize data = null;

		if(!File.Exists(path+"/"+filename+ext)){
			Debug.LogError("MISSING FILE: "+path+"/"+filename+ext);
			return null;
		}
		
		
		serializer = new XmlSerializer(_data.GetType());
		
		// Reads the whole file as text; Convert.FromBase64String throws a FormatException if that
		// text is not valid Base64.
		string dataTxt = File.ReadAllText(path+"/"+filename+ext);
        byte[] bytes = Convert.FromBase64String(dataTxt);
		
		
		using (MemoryStream stream = new MemoryStream(bytes)) {
			data = serializer.Deserialize(stream) as DataForSerialize;
		}
		
		
	    return data;
	    
	}

	
	static DataForSerialize LoadFromZBase64(string path, string filename, DataForSerialize _data, string ext) {
		DataForSerialize data = null;
		
		if(!File.Exists(path+"/"+filename+ext)){
			Debug.LogError("MISSING FILE: "+path+"/"+filename+ext);
			return null;	
		}

		
		Debug.Log("LOAD [ZBASE64]: "+filename);
		serializer = new XmlSerializer(_data.GetType());
		
		Stream uncompressedStream;
		// Opened before the try so the finally block can dispose it even if decompressing,
		// decoding or deserializing throws.
		FileStream stream = new FileStream(path+"/"+filename+ext, FileMode.Open);
		
		try {
			
			uncompressedStream = new GZipStream(stream, CompressionMode.Decompress, false);
			// The decompressed content is the Base64 text that SaveAsZBase64 compressed.
			string dataTxt = IOTools.StreamToString(uncompressedStream);
			
			
			byte[] bytes = Convert.FromBase64String(dataTxt);
			using (MemoryStream stream2 = new MemoryStream(bytes)) {
				data = serializer.Deserialize(stream2) as DataForSerialize;
			}

		}
		finally {
			if (stream != null)
				stream.Dispose();
		}
	    return data;
	    
	}

	/// <summary>
	/// Parses XML already held in a string; as in Load, _data only fixes the type to read.
	/// </summary>
	public static DataForSerialize DeserializeFromString(string str_data, DataForSerialize _data){
		serializer = new XmlSerializer(_data.GetType());
		DataForSerialize data = serializer.Deserialize(new System.IO.StringReader(str_data)) as DataForSerialize;

		return data;
	}



	/// <summary>
	/// Counterpart to DeserializeFromString for raw XML bytes; _data only fixes the type to read.
	/// </summary>
	public static DataForSerialize DeserializeFromBytes(byte[] bytes, DataForSerialize _data){
		serializer = new XmlSerializer(_data.GetType());
		DataForSerialize data ;
		// The reader takes the encoding from the bytes, so a leading byte-order mark is skipped.
		data = serializer.Deserialize(new System.IO.MemoryStream(bytes)) as DataForSerialize;
		
		return data;
	}





	/// <summary>
	/// The extensions for the four XML-based formats match the ones Save and Load append, so
	/// callers can build full file names with it.
	/// </summary>
	public static string GetFileExtension(){
		string _ext = string.Empty;

		if(format == DataFileFormat.XML){
			_ext = ".xml";
		}
		if(format == DataFileFormat.Base64){
			_ext = ".b64";
		}
		if(format == DataFileFormat.JSON){
			_ext = ".json";
		}
		if(format == DataFileFormat.BSON){
			_ext = ".bson";
		}

		if(format == DataFileFormat.zXML){
			_ext = ".zxml";
		}
		if(format == DataFileFormat.zBase64){
			_ext = ".zb64";
		}
		if(format == DataFileFormat.zJSON){
			_ext = ".zjson";
		}
		if(format == DataFileFormat.zBSON){
			_ext = ".zbson";
		}


		return _ext;
	}

	/// <summary>
	/// Returns the selected base followed by a slash, for example Application.persistentDataPath
	/// plus a slash for PERSISTENT, or serverURL plus a slash for SERVER.
	/// </summary>
	public static string GetDataPath(){
		string path=string.Empty;

		if(dataPath == DataDestinationPath.ASSETS){
			path = Application.dataPath+"/";
		}
		if(dataPath == DataDestinationPath.PERSISTENT){
			path = Application.persistentDataPath+"/";
		}
		if(dataPath == DataDestinationPath.SERVER){
			path = serverURL+"/";
		}

		return path;
	}


}
