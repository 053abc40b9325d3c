 using UnityEngine;

/// <summary>
/// Texture settings stored beside the Base64 pixels; width and height are used to rebuild the
/// texture.
/// </summary>
public class XMLTexture : DataForSerialize {

    //----------
	/// <summary> The name of the texture  </summary> 
	public string name;
	/// <summary> The height of the texture  </summary> 
	public int height ;
	/// <summary> The width of the texture  </summary> 
	public int width ;
	/// <summary> The wrap mode of the texture  </summary> 
	public string wrapMode = string.Empty ;
	/// <summary> The aniso level of the texture  </summary> 
	public int anisoLevel ;
	/// <summary> The mipMapBias of the texture  </summary> 
	public float mipMapBias ;
	/// <summary> Texel size of the texture  </summary> 
	public Vector2 texelSize;


    public XMLTexture() {

    }

    public void Create(Texture2D texture) {

		name 				= texture.name ;

		// Only Clamp and Repeat are recorded. Any other wrap mode leaves wrapMode as it was, which
		// is empty on a new instance.
		if(texture.wrapMode == TextureWrapMode.Clamp){
			wrapMode			= "Clamp" ;
		}
		if(texture.wrapMode == TextureWrapMode.Repeat){
			wrapMode			= "Repeat" ;
		}

		height 		= texture.height;
		width		= texture.width ;
		anisoLevel  = texture.anisoLevel ;
		mipMapBias	= texture.mipMapBias ;
		texelSize	= texture.texelSize ;

    }

    /// <summary>
    /// For a cubemap, width and height are the size of one face.
    /// </summary>
    public void Create(Cubemap texture) {

		name 				= texture.name ;
		
		if(texture.wrapMode == TextureWrapMode.Clamp){
			wrapMode			= "Clamp" ;
		}
		if(texture.wrapMode == TextureWrapMode.Repeat){
			wrapMode			= "Repeat" ;
		}

		height 		= texture.height;
		width		= texture.width ;
		anisoLevel  = texture.anisoLevel ;
		mipMapBias	= texture.mipMapBias ;
		texelSize	= texture.texelSize ;
	}
        
}
