/*
 * Flattens a voxel's visible faces into parallel vertex, normal, color and UV lists when it is
 * built. Each visible face adds one entry per face vertex to every list: four for the default face
 * type and five for Cross. Entry n of each array therefore describes the same vertex; for example,
 * three visible Cross faces give 15 entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VoxelToolbox {
	public class TVoxelGeometry {
		
				
		public TVoxelFaceGeometry[] voxelGeometry ;
		
		private List <Vector3> vertices;
		private List <Vector3> normals;
		private List <Color> colors;
		private List <Vector2> uvs;
		
		
		public TVoxelGeometry (TVoxel voxel){
			voxelGeometry = new TVoxelFaceGeometry[6];
			
			vertices = new List<Vector3>();
			normals = new List<Vector3>();
			colors = new List<Color>();
			uvs = new List<Vector2>();
			
			GenerateGeometry(voxel);
		}

		private void GenerateGeometry (TVoxel voxel) {
			
			int verticesCount = 4;
			
			if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross){
				verticesCount = 5;
			}

			// The face index is passed as the orientation, so faces must be stored in FRONT to
			// DOWN order.
			for (int faceID=0; faceID<voxel.facesCount;  faceID++){
				
				if (voxel.faces[faceID].visible == true){
					for (int i=0; i<verticesCount; i++){
						vertices.Add(Voxelizzer.tools.face.GetVertices(faceID)[i]);
						normals.Add(Voxelizzer.tools.face.GetNormals(faceID)[i]);
						colors.Add(voxel.faces[faceID].color);
						uvs.Add(Voxelizzer.atlas.GetMaterialUV(voxel.faces[faceID].atlasTextureID)[i]);
					}
				}
			}
			
		}
		
		/// <summary>
		/// Each read builds a new array from its list.
		/// </summary>
		public Vector3[] Vertices { get{return vertices.ToArray();}}
		public Vector3[] Normals { get{return normals.ToArray();}}
		public Color[] Colors { get{return colors.ToArray();}}
		public Vector2[] UVs {get{return uvs.ToArray();}}
	}
}
