/*
 * A serializable bundle of build switches and a default shader name. Every flag starts true except
 * debugVoxelFace, so a new instance asks for the full build.
 */
using UnityEngine;

using System;

namespace VoxelToolbox {
	/// <summary>
	/// Serializable lets Unity save these fields with whatever component or asset holds them.
	/// </summary>
	[Serializable]
	public class TVoxelOptions { 
		public String defaultShaderName = "Voxelizzer/Vertex Colored Diffuse Light";
		
		public bool applyVoxelVisibilityCheck = true;
		public bool buildMesh = true;
		public bool assignMeshCollider = true;
		public bool recalculateNormalsOnMesh = true;
		public bool optimalizeMesh = true;
		
		public bool debugVoxelFace = false;
		
		
		public bool applyVoxelOnChunkSidesVisibilityCheck = true;
		public bool setChunkActiveAfterBuild = true;
		
		public TVoxelOptions (){
			
		}
	}
}
