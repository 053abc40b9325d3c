/*
 * Holds the vertex, normal and color arrays that the shared face tools give for one face
 * orientation, and looks up UVs in the shared atlas.
 */
using UnityEngine;

namespace VoxelToolbox {
	public class TVoxelFaceGeometry {
		
		private Vector3[] vertices;
		private Vector3[] normals;
		private Color[] colors;
		
		public TVoxelFaceGeometry (int faceOrientation){
			vertices = Voxelizzer.tools.face.GetVertices(faceOrientation);
			normals = Voxelizzer.tools.face.GetNormals(faceOrientation);
			colors = Voxelizzer.tools.face.GetColors(Color.white);
		}
		
		/// <summary>
		/// The properties hand out the arrays themselves, so callers share them.
		/// </summary>
		public Vector3[] Vertices {
			get { return vertices;}
			set { vertices = value;}
		}
		
		public Vector3[] Normals {
			get { return normals;}
			set { normals = value;}
		}
		public Color[] Colors {
			get { return colors; }
			set { colors = value; }
		}
		public Vector2[] GetUVs (int ID) {
			return Voxelizzer.atlas.GetMaterialUV(ID);
		}
		
		/// <summary>
		/// Writes entries 0 to 3, so the color array needs at least four entries.
		/// </summary>
		public void SetColor (Color newColor){
			colors[0] = newColor;
			colors[1] = newColor;
			colors[2] = newColor;
			colors[3] = newColor;
		}
		
		
	}
}
