using UnityEngine;

namespace VoxelToolbox{
	/// <summary>
	/// A voxel model on a GameObject of its own, drawn and built as one mesh and registered with
	/// Voxelizzer.actors.
	/// </summary>
	public class TVoxelActor : TVoxels{
		public float voxelScale = 1f;
		/// <summary>
		/// A null target makes a new GameObject with that name. The object gets a MeshFilter, a
		/// MeshRenderer with the atlas material and a MeshCollider, as a chunk does.
		/// </summary>
		public static TVoxelActor Create (float voxelScale, GameObject target, string name){
			TVoxelActor actor = new TVoxelActor();
			actor.name = name;
			actor.voxelScale = voxelScale;
			actor.voxels = new Hash3DMap<TVoxel>();
			actor._gameObject = target != null ? target : new GameObject(name);

			if(actor._gameObject.GetComponent<MeshFilter>() == null)
				actor._gameObject.AddComponent<MeshFilter>();
			MeshRenderer actorRenderer = actor._gameObject.GetComponent<MeshRenderer>();
			if(actorRenderer == null)
				actorRenderer = actor._gameObject.AddComponent<MeshRenderer>();
			actorRenderer.material = Voxelizzer.atlas.material;
			actor.meshCollider = actor._gameObject.GetComponent<MeshCollider>();
			if(actor.meshCollider == null)
				actor.meshCollider = actor._gameObject.AddComponent<MeshCollider>();

			Voxelizzer.actors.Add(actor);
			return actor;
		}
		public void DrawVoxelPoint (Vector3i position, TVoxelSurfaceDefinition surface) {
			this.AddVoxel(position, this.voxelScale, surface);
		}
		public void SetVoxelPoint (Vector3i position, TVoxelFace[] faces) {
			this.SetVoxel(position, this.voxelScale, faces);
		}
		public void DeleteVoxelPoint (Vector3i position) {
			this.RemoveVoxel(position);
		}
		/// <summary>
		/// Checks visibility, builds the mesh and hands it to the collider, each as TVoxelOptions
		/// switches it.
		/// </summary>
		public void Build () {
			if(Voxelizzer.options.applyVoxelVisibilityCheck)
				this.CheckVisibility();
			if(Voxelizzer.options.buildMesh)
				this.BuildMesh();
			if(Voxelizzer.options.assignMeshCollider)
				this.UpdateCollider();
		}
	}
}
