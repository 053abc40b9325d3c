// XMLImage
//
// Define la textura de una imagen a partir de su nombre y una cadena con la textura codificada
// Incluye metodos para descodificar y codificar la textura en base64

using UnityEngine;


/// <summary>
/// One named texture kept as Base64 text. The texture field stays empty until Deserialize runs.
/// </summary>
public class XMLImage : DataForSerialize {
    //-------
    /// <summary> Contains the identifier for the image, can be used  </summary>
    public string name = string.Empty;       //Name of the texture
    /// <summary> Name of this custom type of texture   </summary> 
    public int type ;                        //Extra type of the texture
    /// <summary> Contains a reference to the Base 64 String containing the already encoded information  </summary> 
    public string data = string.Empty;       //Texture data

    public XMLTexture textureDefinition ;    //Texture informations

    /// <summary> This field not appears on the XML file due to the XMLIgnore flag  </summary> 
    [System.Xml.Serialization.XmlIgnore]
    public Texture2D texture;








    public XMLImage() {

    }

    public void Deserialize() {

        // textureDefinition is null on a new instance, so AddImage or XML loading must fill it
        // first.
        texture = PNG.FromBase64(data, textureDefinition.width, textureDefinition.height);

        // Type 3 images become normal maps after decoding; other types are used as decoded.
        if(type == 3){
            texture = PNG.ConvertToNormalMap(texture, 5f);
        }

        texture.anisoLevel = textureDefinition.anisoLevel;
        texture.mipMapBias = textureDefinition.mipMapBias;

        texture.Apply();
    }

	public void Save(string path, DataFileFormat format){
		// This sets the shared serializer format for every later call. The image name becomes the
		// filename.
		ComplexClassSerializer.format = format ;
		ComplexClassSerializer.Save(path,name,this);
	}


    /// <summary>
    /// This is a shallow copy: textureDefinition and texture are shared with the original.
    /// </summary>
    public XMLImage Copy(){
        XMLImage retVal = new XMLImage(){
            name = name,
            type =type,
            data = data,
            textureDefinition = textureDefinition,
            texture = texture
        };

        return retVal;
    }
}
