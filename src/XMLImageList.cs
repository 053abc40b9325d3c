// XMLImageList
//
// Define una lista de XMLImages para poder codificar mas de una textura
// Hasta la fecha no se ha encontrado una manera mejor de cargar diferentes texturas
// serializadas con el XMLLoader

using UnityEngine;



/// <summary>
/// Holds encoded images that serialize as one document through ComplexClassSerializer; names act as
/// keys, since AddImage skips names already present.
/// </summary>
public class XMLImageList : DataForSerialize
{
    //---------
    public System.Collections.Generic.List<XMLImage> images = new System.Collections.Generic.List<XMLImage>();   //Contains the list of textures


    public XMLImageList(){

    }

    /// <summary>
    /// Adds the six cubemap faces as separate images, so a cubemap named Sky yields Sky.PositiveX
    /// through Sky.NegativeZ.
    /// </summary>
    public void AddImage(Cubemap cubemap, int type){
        int _width = cubemap.width;
        int _height = cubemap.height;
        string baseName = cubemap.name;


        // One scratch texture serves all six faces; RGB24 keeps no alpha channel, so face alpha is
        // dropped.
        Texture2D tex2D = new Texture2D(_width, _height, TextureFormat.RGB24, false);
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.PositiveX));
        tex2D.name = baseName+ ".PositiveX";
        // AddImage stores the encoded data as a string at call time, so overwriting tex2D's pixels
        // for the next face leaves this entry unchanged.
        AddImage(tex2D,type);
                
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.PositiveY));
        tex2D.name = baseName+ ".PositiveY";
        AddImage(tex2D,type);
                
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.PositiveZ));
        tex2D.name = baseName+ ".PositiveZ";
        AddImage(tex2D,type);
                
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.NegativeX));
        tex2D.name = baseName+ ".NegativeX";
        AddImage(tex2D,type);
                
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.NegativeY));
        tex2D.name = baseName+ ".NegativeY";
        AddImage(tex2D,type);
                
        tex2D.SetPixels(cubemap.GetPixels(CubemapFace.NegativeZ));
        tex2D.name = baseName+ ".NegativeZ";
        AddImage(tex2D,type);
        // Frees the scratch texture once all six faces are encoded.
        Object.DestroyImmediate(tex2D);

    }

    public void AddImage(Texture2D image, int _type) {

        // A duplicate name is ignored silently, so the first image added under a name wins.
        if (!Exist(image.name)) {
            XMLImage img = new XMLImage();
            img.name = image.name;
            img.type = _type;
            img.data = PNG.ToBase64(image);
            img.textureDefinition = new XMLTexture();
            img.textureDefinition.Create(image);
            images.Add(img);
        }
    }



    public bool Exist(string name) {
        for (int i = 0; i < images.Count; i++) {
            if (images[i].name == name) {
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Returns the data of the last image with that name, or an empty string if none matches.
    /// </summary>
    public string GetImageData(string name) {
        string retVal = string.Empty;

        for (int i = 0; i < images.Count; i++) {
            if (images[i].name == name) {
                retVal = images[i].data;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns null until Deserialize has built the textures, since texture is not stored in the
    /// XML.
    /// </summary>
    public Texture2D GetTexture(string name) {
        Texture2D retVal = null;

        for (int i = 0; i < images.Count; i++) {
            if (images[i].name == name) {
                retVal = images[i].texture;
            }
        }

        return retVal;

    }


    /// <summary>
    /// Must run after loading, because only the encoded data and texture definition come back from
    /// the file.
    /// </summary>
    public void Deserialize() {
        for (int i = 0; i < images.Count; i++) {
            images[i].Deserialize();
        }
    }

	/// <summary>
	/// Writes each image to its own file named after the image, changing the serializer's shared
	/// format.
	/// </summary>
	public void SaveExtracted(string path, DataFileFormat format){
		for (int i = 0; i < images.Count; i++) {
			images[i].Save(path, format);
		}

	}

    /// <summary>
    /// Each copied image still shares its textureDefinition and texture with the source.
    /// </summary>
    public XMLImageList Copy(){
        XMLImageList retVal = new XMLImageList();

        for (int i = 0; i < images.Count; i++) {
            XMLImage img = images[i].Copy();
            retVal.images.Add(img);
        }

        return retVal;
    }
}
