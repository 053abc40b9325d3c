/*
 * Holds the material and a table of UV sets for a texture atlas split into a grid of tiles. Create
 * sets the texture and grid size and fills one UV set per tile, row by row. GetMaterialUV serves
 * these by tile ID, or one full-square set when no texture was given. isReady is set when Create
 * finishes and is cleared while RebuildUVs refills the table.
 */
using UnityEngine;

namespace VoxelToolbox{
	public class TVoxelAtlas {
		
		public string shaderName = "Voxelizzer/Vertex Colored Diffuse Light";
		public string name = "Basic palette";
		public bool isReady;
		
		public int columns = 8;
		public int rows = 8;
		
		private int material_size_x;
		private int material_size_y;
		
		private float material_width;
		private float material_height;
		
		private int atlas_width;
		private int atlas_height;
				
		public Material material;
		
		private Vector2[][] UVs;
		private bool isTextured;

		public TVoxelAtlas () {
			material = new Material(Shader.Find(shaderName));
		}
		
		public void Create (Texture2D atlasTexture, int size_x, int size_y){
			isTextured = atlasTexture != null;
			
			if (material == null) {
				material = new Material(Shader.Find(shaderName));
			}
			if (isTextured){
				material.mainTexture = atlasTexture;

				material_size_x = size_x;
				material_size_y = size_y;
			
				atlas_width = material.mainTexture.width;
				atlas_height = material.mainTexture.height;
			
				// Tile size as a fraction of the texture: 8 tiles across gives 0.125.
				material_width = 1.0f/material_size_x;
				material_height = 1.0f/material_size_y;
			
				UVs = new Vector2[material_size_x*material_size_y][];

				int idx = 0;

				// Tiles are numbered along x first, so in an 8 by 8 grid, ID 9 is x 1, y 1,
				// starting at UV (0.125, 0.125).
				for (int y= 0; y< material_size_y; y++){
					for (int x=0; x<material_size_x; x++){ 
						UVs[idx] = Voxelizzer.tools.face.GetUVs( (float)x/material_size_x, (float)y/material_size_y, material_width, material_height);
						idx++;
					}
				}
				
			}
			
			isReady = true;
		}
		
		/// <summary>
		/// Recomputes the table from the grid size stored by the last Create.
		/// </summary>
		public void RebuildUVs (){
			
			isReady = false;
			UVs = new Vector2[material_size_x*material_size_y][];
			
			int idx = 0;

			// An untextured atlas has no tiles; GetMaterialUV gives it the full square.
			for (int y= 0; isTextured && y< material_size_y; y++){
				for (int x=0; x<material_size_x; x++){ 
					UVs[idx] = Voxelizzer.tools.face.GetUVs( (float)x/material_size_x, (float)y/material_size_y, material_width, material_height);
					idx++;
				}
			}
			
			isReady = true;
		}
		
		public Vector2[] GetMaterialUV (int ID){
			
			if (isTextured){
				// ID must be below size_x * size_y as passed to Create.
				return UVs[ID];
			}else{
				return Voxelizzer.tools.face.GetUVs(0f,0f,1f,1f);
			}
			
		}
		
	}
}
