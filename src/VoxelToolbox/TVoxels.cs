/*
 * Base container that keeps voxels in a sparse Hash3DMap, along with the GameObject and collider
 * that display them. Adding or setting a voxel marks it Changed, removing one marks its neighbours
 * Changed, and the global voxel count in Voxelizzer.tools.info is kept in step. Visibility checks
 * make a face visible only when the adjacent cell in this map is empty. BuildMesh then turns the
 * map into a mesh and UpdateCollider copies that mesh to the collider, so they run in that order.
 */
using UnityEngine;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public class TVoxels{
		//DEFAULT DECLARATIONS
		public string name;
		public Hash3DMap<TVoxel> voxels;
		protected GameObject _gameObject;
		protected MeshCollider meshCollider;
		//CONSTRUCTORS
		public TVoxels(){
			
		}
		//PUBLIC METHODS
		public TVoxel GetVoxel(Vector3i p){
			return this.voxels[p.x, p.y, p.z];
		}
		public TVoxel GetVoxel(int x, int y, int z){
			return this.voxels[x, y, z];
		}
		public TVoxel[] GetAllChangedVoxels(){
			return this.voxels.GetValuesAsList ().FindAll (voxel => voxel.state == VoxelState.Changed).ToArray ();
		}
		/// <summary>
		/// In the editor the result goes to sharedMesh. At runtime it goes to mesh, and its bounds
		/// are recalculated.
		/// </summary>
		public void BuildMesh () {
			if(Application.isEditor) {
				this._gameObject.GetComponent<MeshFilter>().sharedMesh = Voxelizzer.tools.mesh.BuildMeshData(this.voxels);
			} else {
				this._gameObject.GetComponent<MeshFilter>().mesh = Voxelizzer.tools.mesh.BuildMeshData(this.voxels);
				this._gameObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
			}
		}
		/// <summary>
		/// The setter ignores assignments; _gameObject is only set when a chunk is created.
		/// </summary>
		public GameObject gameObject {
			get { return _gameObject;}
			set {}
		}
		public void CheckVisibility () {
			TVoxel[] blocks = this.GetAllChangedVoxels();
			for(int i=0; i < blocks.Length; i++) {
				this.CheckVoxelVisibility(blocks[i].localPosition);
			}
		}
		public void UpdateCollider() {
			if(this.meshCollider != null) {
				// Clearing the mesh first makes the MeshCollider take the new geometry even when
				// the same mesh reference is assigned again.
				this.meshCollider.sharedMesh = null;
				if(Application.isEditor) {
					this.meshCollider.sharedMesh = this.gameObject.GetComponent<MeshFilter>().sharedMesh;
				} else {
					this.meshCollider.sharedMesh = this.gameObject.GetComponent<MeshFilter>().mesh;
				}
			}
		}
		//PROTECTED METHODS
		protected void UpdateCellAt (Vector3i p) {
			this.UpdateCellAt(p.x, p.y, p.z);
		}
		/// <summary>
		/// Empty cells are skipped. Each face is visible exactly when the neighbouring cell along
		/// its axis is empty, so border faces stay visible until the chunk-side check runs.
		/// </summary>
		protected void UpdateCellAt (int x, int y, int z) {
			if(this.voxels.IsNull(x,y,z)) {
				return;
			}
			this.voxels[x,y,z].faces[TVoxelFace.FRONT].visible = this.voxels.IsNull(x,y,z+1);
			this.voxels[x,y,z].faces[TVoxelFace.BACK].visible = this.voxels.IsNull(x,y,z-1);
			this.voxels[x,y,z].faces[TVoxelFace.TOP].visible = this.voxels.IsNull(x,y+1,z);
			this.voxels[x,y,z].faces[TVoxelFace.DOWN].visible = this.voxels.IsNull(x,y-1,z);
			this.voxels[x,y,z].faces[TVoxelFace.RIGHT].visible = this.voxels.IsNull(x+1,y,z);
			this.voxels[x,y,z].faces[TVoxelFace.LEFT].visible = this.voxels.IsNull(x-1,y,z);
		}
		protected void CheckVoxelVisibility (Vector3i position) {
			this.CheckVoxelVisibility(position.x, position.y, position.z);
		}
		/// <summary>
		/// The neighbours are refreshed too, because adding or removing a voxel flips the faces
		/// that touch it. For example, after a removal the now-empty centre is skipped, but its six
		/// neighbours expose their faces toward the hole.
		/// </summary>
		protected void CheckVoxelVisibility (int x, int y, int z) {
			this.UpdateCellAt(x, y, z);
			this.UpdateCellAt(x-1, y, z);
			this.UpdateCellAt(x+1, y, z);
			this.UpdateCellAt(x, y-1, z);
			this.UpdateCellAt(x, y+1, z);
			this.UpdateCellAt(x, y, z-1);
			this.UpdateCellAt(x, y, z+1);
		}
		/// <summary>
		/// Any voxel already at this position is replaced, and the count is left unchanged in that
		/// case.
		/// </summary>
		protected void AddVoxel (Vector3i position, float voxelScale, TVoxelSurfaceDefinition surface) {
			TVoxel c = new TVoxel(position, voxelScale, surface);
			c.state = VoxelState.Changed;
			// Only a voxel put into an empty cell adds to the global count.
			if(this.voxels.IsNull(position))
				Voxelizzer.tools.info.voxelsCount ++;
			this.voxels.Set(position, c);
		}
		protected void SetVoxel (Vector3i position, float voxelScale, TVoxelFace[] faces) {
			TVoxel c = new TVoxel(position, voxelScale, null);
			// The caller's face array is stored by reference, so it is shared with the caller
			// rather than copied.
			c.faces = faces;
			c.state = VoxelState.Changed;
			if(this.voxels.IsNull(position))
				Voxelizzer.tools.info.voxelsCount ++;
			this.voxels.Set(position, c);
		}
		/// <summary>
		/// Makes every face visible again and marks the voxel Changed, so the next visibility pass
		/// recomputes it.
		/// </summary>
		protected void ResetVoxel (Vector3i position) {
			TVoxel c = this.voxels.Get(position);
			for(int i=0; i < c.facesCount; i ++) {
				c.faces[i].visible = true;
			}
			c.state = VoxelState.Changed;
			this.voxels.Set(position, c);
		}
		/// <summary>
		/// Neighbours are marked Changed before the cell is cleared, so the next CheckVisibility
		/// pass reaches them and reopens their faces.
		/// </summary>
		protected void RemoveVoxel (Vector3i position) {
			this.SetNearVoxelsToChanged(position.x, position.y, position.z);
			// Only a voxel taken from a held cell lowers the global count.
			if(this.voxels.IsNotNull(position))
				Voxelizzer.tools.info.voxelsCount --;
			this.voxels[position.x, position.y, position.z] = null;
			this.voxels.Remove(position);
		}
		protected void SetNearVoxelsToChanged (int x, int y, int z) {
			if(this.voxels.IsNotNull(x,y,z+1)) {
				this.voxels[x,y,z+1].state = VoxelState.Changed;
			}
			if(this.voxels.IsNotNull(x+1,y,z)) {
				this.voxels[x+1,y,z].state = VoxelState.Changed;
			}
			if(this.voxels.IsNotNull(x,y,z-1)) {
				this.voxels[x,y,z-1].state = VoxelState.Changed;
			}
			if(this.voxels.IsNotNull(x-1,y,z)) {
				this.voxels[x-1,y,z].state = VoxelState.Changed;
			}
			if(this.voxels.IsNotNull(x,y+1,z)) {
				this.voxels[x,y+1,z].state = VoxelState.Changed;
			}
			if(this.voxels.IsNotNull(x,y-1,z)) {
				this.voxels[x,y-1,z].state = VoxelState.Changed;
			}
		}
	}
}
