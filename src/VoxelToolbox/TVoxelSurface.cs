/*
 * Builds a fixed set of surface presets once in the constructor and hands out the same instances
 * through read-only properties, so changing a preset's fields changes it for every later user. A
 * preset sets a color, one atlas tile, or a per-face tile array indexed by the TVoxelFace
 * constants. SetColor is different: it makes a new color-only preset on each call.
 */
using UnityEngine;

namespace VoxelToolbox {
	public class TVoxelSurface {
		
		/// <summary>
		/// _DEFAULT and _WHITE are separate instances with the same color.
		/// </summary>
		private TVoxelSurfaceDefinition _DEFAULT;
		private TVoxelSurfaceDefinition _RED;
		private TVoxelSurfaceDefinition _GREEN;
		private TVoxelSurfaceDefinition _BLUE;
		private TVoxelSurfaceDefinition _WHITE;
		private TVoxelSurfaceDefinition _TEXTURE_ID_0;
		private TVoxelSurfaceDefinition _TEXTURE_ID_1;
		private TVoxelSurfaceDefinition _TEXTURE_ID_2;
		
		
		//Materials
		
		private TVoxelSurfaceDefinition _CLAY;
		private TVoxelSurfaceDefinition _ROCK;
		private TVoxelSurfaceDefinition _GRASS;
		private TVoxelSurfaceDefinition _SNOW;
		
		
		public TVoxelSurface (){
			
			_DEFAULT = new TVoxelSurfaceDefinition();
			_DEFAULT.voxelColor = Color.white;

			_RED = new TVoxelSurfaceDefinition();
			_RED.voxelColor = Color.red;
			
			_GREEN = new TVoxelSurfaceDefinition();
			_GREEN.voxelColor = Color.green;
			
			_BLUE = new TVoxelSurfaceDefinition();
			_BLUE.voxelColor = Color.blue;
			
			_WHITE = new TVoxelSurfaceDefinition();
			_WHITE.voxelColor = Color.white;
			
			_TEXTURE_ID_0 = new TVoxelSurfaceDefinition();
			// The texture presets keep the default white color and change only the tile.
			_TEXTURE_ID_0.atlasTextureID = 0;
			
			_TEXTURE_ID_1 = new TVoxelSurfaceDefinition();
			_TEXTURE_ID_1.atlasTextureID = 1;
			
			_TEXTURE_ID_2 = new TVoxelSurfaceDefinition();
			_TEXTURE_ID_2.atlasTextureID = 2;
			
			_CLAY = new TVoxelSurfaceDefinition();
			// Tile IDs run along the grid's rows: in an atlas 8 tiles wide, the default
			// VoxelsComponent size, ID 8 is x 0, y 1 and ID 16 is x 0, y 2.
			_CLAY.atlasTextureID = 8;
			
			_ROCK = new TVoxelSurfaceDefinition();
			_ROCK.atlasTextureID = 16;


			_GRASS = new TVoxelSurfaceDefinition();
			_GRASS.voxelColor = Color.white;
			// Per-face arrays need six entries, indexed by the constants FRONT to DOWN, 0 to 5.
			_GRASS.facesAtlasTextureID = new int[6];
			_GRASS.facesAtlasTextureID [TVoxelFace.FRONT] = 9;
			_GRASS.facesAtlasTextureID [TVoxelFace.LEFT] = 9;
			_GRASS.facesAtlasTextureID [TVoxelFace.RIGHT] = 9;
			_GRASS.facesAtlasTextureID [TVoxelFace.BACK] = 9;
			_GRASS.facesAtlasTextureID [TVoxelFace.TOP] = 10;
			// The bottom reuses tile 8, the same tile as CLAY.
			_GRASS.facesAtlasTextureID [TVoxelFace.DOWN] = 8;
			
			_SNOW = new TVoxelSurfaceDefinition();
			_SNOW.voxelColor = Color.white;
			_SNOW.facesAtlasTextureID = new int[6];
			_SNOW.facesAtlasTextureID[TVoxelFace.FRONT] = 11;
			_SNOW.facesAtlasTextureID[TVoxelFace.LEFT] = 11;
			_SNOW.facesAtlasTextureID[TVoxelFace.RIGHT] = 11;
			_SNOW.facesAtlasTextureID[TVoxelFace.BACK] = 11;
			_SNOW.facesAtlasTextureID[TVoxelFace.TOP] = 12;
			_SNOW.facesAtlasTextureID[TVoxelFace.DOWN] = 8;

		}
		
						
		public TVoxelSurfaceDefinition DEFAULT { get{return _DEFAULT;} }
		public TVoxelSurfaceDefinition WHITE { get{return _WHITE;} }
		public TVoxelSurfaceDefinition RED { get{return _RED;} }
		public TVoxelSurfaceDefinition GREEN { get{return _GREEN;} }
		public TVoxelSurfaceDefinition BLUE { get{return _BLUE;} }
		
		public TVoxelSurfaceDefinition TEXTURE_ID_0 { get{return _TEXTURE_ID_0;} }
		public TVoxelSurfaceDefinition TEXTURE_ID_1 { get{return _TEXTURE_ID_1;} }
		public TVoxelSurfaceDefinition TEXTURE_ID_2 { get{return _TEXTURE_ID_2;} }
				

		public TVoxelSurfaceDefinition CLAY { get{return _CLAY;} }
		public TVoxelSurfaceDefinition ROCK { get{return _ROCK;} }
		public TVoxelSurfaceDefinition GRASS { get{return _GRASS;} }
		public TVoxelSurfaceDefinition SNOW { get{return _SNOW;} }
		
		
		
		/// <summary>
		/// Accepts channels from 0 to 1 or from 0 to 255. Each channel above 1 is divided by 255 on
		/// its own, so (255, 128, 0) becomes about (1, 0.502, 0), and (1, 200, 0) scales only
		/// green. Alpha is left as given.
		/// </summary>
		public TVoxelSurfaceDefinition SetColor (Color color){
			TVoxelSurfaceDefinition def = new TVoxelSurfaceDefinition();
			if (color.r > 1){color.r/=255;}
			if (color.g > 1){color.g/=255;}
			if (color.b > 1){color.b/=255;}
			
			def.voxelColor = color;
			return def;
		}		
	}
	
	
	public class TVoxelSurfaceDefinition{
		public Color voxelColor = Color.white;
		public int atlasTextureID;
		
		public Color[] facesColor;
		public int[] facesAtlasTextureID;
	}
}
