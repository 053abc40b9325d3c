/*
 * Plain data records for saving meshes, single actors and worlds, each deriving from
 * DataForSerialize. A world nests its chunks, and actors and chunks carry their voxels as arrays.
 */
using UnityEngine;

namespace VoxelToolbox {
	public class TVoxelMeshSerialized : DataForSerialize {
		public Vector3[] vertices;
		public Vector3[] normals;
		public Color[] colors;
		public Vector2[] uvs;
		public int[] indices;
	}
	
	public class TVoxelActorSerialized : DataForSerialize {
		public VoxelEnums.FaceType faceType;
		public string name = string.Empty;
		public float voxelScale = 1.0f;
		public float centerCrossFaceOffset = 1.0f;
			
		public TVoxel[] voxels;
	}
		
	public class TVoxelChunkSerialized : DataForSerialize {
		public Vector3 worldOriginPosition = Vector3.zero;
		public Vector3 worldCenterPosition = Vector3.zero;
		public Vector3i chunkPosition = Vector3i.zero;
		
		public TVoxel[] voxels;
	}
	
	public class TVoxelWorldSerialized : DataForSerialize {
		public VoxelEnums.FaceType faceType;
		public string name = "WorldName";
		
		public TVoxelChunkSerialized[] chunks;
	}
}
