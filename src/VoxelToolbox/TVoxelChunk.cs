/*
 * A chunk is a voxel container tied to a GameObject with a renderer, filter and collider, placed
 * in world space by its chunk coordinate. Edits go through DrawVoxelPoint, SetVoxelPoint and
 * DeleteVoxelPoint, which mark the chunk Changed. The Co* coroutines then recompute face
 * visibility, build the mesh and refresh the collider, each yielding a frame. Faces on the chunk's
 * border are also checked against neighbouring chunks through the shared world's chunk map,
 * because the in-chunk checks only look at this chunk's own cells.
 */
using UnityEngine;
using System.Collections;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public class TVoxelChunk : TVoxels{
		public Vector3 worldOriginPosition = Vector3.zero;
		public Vector3 worldCenterPosition = Vector3.zero;
		public Vector3i chunkPosition = Vector3i.zero;
		public ChunkState state;
		/// <summary>
		/// Builds an empty map and a new GameObject, and gives it a MeshRenderer, MeshFilter and
		/// MeshCollider. On a fresh GameObject the GetComponent calls find nothing, so AddComponent
		/// runs. The material comes from the shared atlas, so Voxelizzer.atlas must be ready first.
		/// </summary>
		public static TVoxelChunk Create (string name = "VoxelsContainer"){
			TVoxelChunk voxelsContainer = new TVoxelChunk();
			voxelsContainer.name = name;
			voxelsContainer.voxels = new Hash3DMap<TVoxel>();
			
			voxelsContainer.state = ChunkState.New;
			voxelsContainer._gameObject = new GameObject(voxelsContainer.name);

			MeshRenderer voxelsRenderer = voxelsContainer._gameObject.GetComponent<MeshRenderer>();
			MeshFilter voxelsContainerFilter = voxelsContainer._gameObject.GetComponent<MeshFilter>();
			
			if(voxelsRenderer == null) 				
				voxelsRenderer = voxelsContainer._gameObject.AddComponent<MeshRenderer>();			
			if(voxelsContainerFilter == null) 
				voxelsContainerFilter = voxelsContainer._gameObject.AddComponent<MeshFilter>();

			voxelsRenderer.material = Voxelizzer.atlas.material;
			
			voxelsContainer.meshCollider = voxelsContainer._gameObject.GetComponent<MeshCollider>();
			if(voxelsContainer.meshCollider == null) {
				voxelsContainer.meshCollider = voxelsContainer._gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
			}

			return voxelsContainer;
		}
		public void Hide () {
			this.gameObject.SetActive(false);
		}
		public void Show () {
			this.gameObject.SetActive(true);
		}
		/// <summary>
		/// A null origin counts as in range, so GetInRange with no pivot returns every chunk.
		/// Distance is measured from the chunk centre, not its origin.
		/// </summary>
		public bool IsInRage (GameObject origin, float range = 15f) {
			if (origin == null) {
				return true;
			}
			return Vector3.Distance (this.worldCenterPosition, origin.transform.position) <= range;
		}
		public void SetWorldPosition (Vector3i chunkPosition) {
			this.chunkPosition = chunkPosition;
			this.worldOriginPosition = Voxelizzer.tools.world.ChunkSpaceToWorldSpacePosition(this.chunkPosition);
			// For example, with chunkSize 16 and voxelScale 0.5 a chunk is 8 units long, so chunk
			// (1,0,0) has its origin at (8,0,0) and its centre at (12,4,4).
			this.worldCenterPosition = this.worldOriginPosition + Voxelizzer.tools.world.GetChunkLength () * 0.5f;
			this._gameObject.transform.position = this.worldOriginPosition;
		}
		/// <summary>
		/// Each edit marks the whole chunk Changed so that TVoxelChunks.GetChanged picks it up for
		/// rebuilding.
		/// </summary>
		public void DrawVoxelPoint (Vector3i position, float voxelScale, TVoxelSurfaceDefinition surface) {
			this.AddVoxel(position, voxelScale, surface);
			this.state = ChunkState.Changed;
		}
		public void SetVoxelPoint (Vector3i position, float voxelScale, TVoxelFace[] faces) {
			this.SetVoxel(position, voxelScale, faces);
			this.state = ChunkState.Changed;
		}
		public void DeleteVoxelPoint (Vector3i position) {
			this.RemoveVoxel(position);
			this.state = ChunkState.Changed;
		}
		/// <summary>
		/// Walks the six boundary planes of the map's current occupied range, not of chunkSize, and
		/// runs the cross-chunk check for each filled cell. A cell on an edge or corner lies on
		/// several planes and is checked once per plane.
		/// </summary>
		public IEnumerator CoCheckChunkSidesVisibility () {
			Range size_x = this.voxels.range.column;
			Range size_y = this.voxels.range.row;
			Range size_z = this.voxels.range.depth;
			// Two-entry arrays let each 0..1 loop pick the minimum and then the maximum of that
			// axis.
			int[] sides_LR = {size_x.min, size_x.max};
			int[] sides_TD = {size_y.min, size_y.max};
			int[] sides_FB = {size_z.min, size_z.max};
			for(int x=0; x < 2; x++) {
				for(int y = size_y.min; y <= size_y.max; y++) {
					for(int z = size_z.min; z <= size_z.max; z++) {
						if(this.voxels.IsNotNull(sides_LR[x],y,z)) {
							yield return Voxelizzer.world.ExecuteCoroutine(this.CheckVoxelVisibilityOnChunkSide(sides_LR[x],y,z));
						}
					}
				}
			}
			for(int x = size_x.min; x <= size_x.max; x++) {
				for(int y=0; y < 2; y++) {
					for(int z = size_z.min; z <= size_z.max; z++) {
						if(this.voxels.IsNotNull(x,sides_TD[y],z)) {
							yield return Voxelizzer.world.ExecuteCoroutine(this.CheckVoxelVisibilityOnChunkSide(x,sides_TD[y],z));
						}
					}
				}
			}
			for(int x = size_x.min; x <= size_x.max; x++) {
				for(int y = size_y.min; y <= size_y.max; y++) {
					for(int z=0; z < 2; z++) {
						if(this.voxels.IsNotNull(x,y,sides_FB[z])) {
							yield return Voxelizzer.world.ExecuteCoroutine(this.CheckVoxelVisibilityOnChunkSide(x,y,sides_FB[z]));
						}
					}
				}
			}
			yield return null;
		}
		public IEnumerator CoCheckVisibility () {
			// Only voxels in the Changed state are rechecked; their count is reported to the info
			// tool.
			TVoxel[] blocks = this.GetAllChangedVoxels();
			Voxelizzer.tools.info.changedVoxelsCount = blocks.Length;
			for(int i=0; i < blocks.Length; i++) {
				yield return Voxelizzer.world.ExecuteCoroutine(this.CoCheckVoxelVisibility(blocks[i].localPosition));
			}
		}
		/// <summary>
		/// These wrappers do their work at once and then yield, so chained through ExecuteCoroutine
		/// the work spreads over frames.
		/// </summary>
		public IEnumerator CoCheckVoxelVisibility (int x, int y, int z) {
			this.CheckVoxelVisibility(x, y, z);
			yield return null;
		}
		public IEnumerator CoCheckVoxelVisibility (Vector3i pos) {
			this.CheckVoxelVisibility(pos);
			yield return null;
		}
		public IEnumerator CoBuildMesh () {
			this.BuildMesh();
			yield return null;
		}
		public IEnumerator CoUpdateCollider() {
			this.UpdateCollider();
			yield return null;
		}
		/// <summary>
		/// Only faces whose local coordinate is 0 or chunkSize-1 are touched; the neighbour cell is
		/// on the opposite side of the adjacent chunk. With chunkSize.x 16, a voxel at x=15 in
		/// chunk (2,0,0) checks cell (0,y,z) in chunk (3,0,0). A corner voxel can update up to
		/// three faces.
		/// </summary>
		public IEnumerator CheckVoxelVisibilityOnChunkSide (int x, int y, int z) {
			Vector3i sideChunkPos = Vector3i.zero;
			Vector3i sideVoxelPos = Vector3i.zero;
			if(this.voxels[x,y,z].localPosition.x == 0) {
				sideChunkPos = this.chunkPosition+Vector3i.left;
				sideVoxelPos.x = Voxelizzer.world.chunkSize.x-1;
				sideVoxelPos.y = this.voxels[x,y,z].localPosition.y;
				sideVoxelPos.z = this.voxels[x,y,z].localPosition.z;
				this.voxels[x,y,z].faces[TVoxelFace.LEFT].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			if(this.voxels[x,y,z].localPosition.x == Voxelizzer.world.chunkSize.x-1) {
				sideChunkPos = this.chunkPosition+Vector3i.right;
				sideVoxelPos.x = 0;
				sideVoxelPos.y = this.voxels[x,y,z].localPosition.y;
				sideVoxelPos.z = this.voxels[x,y,z].localPosition.z;
				this.voxels[x,y,z].faces[TVoxelFace.RIGHT].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			if(this.voxels[x,y,z].localPosition.y == 0) {
				sideChunkPos = this.chunkPosition+Vector3i.down;
				sideVoxelPos.x = this.voxels[x,y,z].localPosition.x;
				sideVoxelPos.y = Voxelizzer.world.chunkSize.y-1;
				sideVoxelPos.z = this.voxels[x,y,z].localPosition.z;
				this.voxels[x,y,z].faces[TVoxelFace.DOWN].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			if(this.voxels[x,y,z].localPosition.y == Voxelizzer.world.chunkSize.y-1) {
				sideChunkPos = this.chunkPosition+Vector3i.up;
				sideVoxelPos.x = this.voxels[x,y,z].localPosition.x;
				sideVoxelPos.y = 0;
				sideVoxelPos.z = this.voxels[x,y,z].localPosition.z;
				this.voxels[x,y,z].faces[TVoxelFace.TOP].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			if(this.voxels[x,y,z].localPosition.z == 0) {
				sideChunkPos = this.chunkPosition+Vector3i.back;
				sideVoxelPos.x = this.voxels[x,y,z].localPosition.x;
				sideVoxelPos.y = this.voxels[x,y,z].localPosition.y;
				sideVoxelPos.z = Voxelizzer.world.chunkSize.z-1;
				this.voxels[x,y,z].faces[TVoxelFace.BACK].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			if(this.voxels[x,y,z].localPosition.z == Voxelizzer.world.chunkSize.z-1) {
				sideChunkPos = this.chunkPosition+Vector3i.forward;
				sideVoxelPos.x = this.voxels[x,y,z].localPosition.x;
				sideVoxelPos.y = this.voxels[x,y,z].localPosition.y;
				sideVoxelPos.z = 0;
				this.voxels[x,y,z].faces[TVoxelFace.FRONT].visible = this.ExistVoxelInNextChunk(sideChunkPos, sideVoxelPos);
			}
			yield return null;
		}
		/// <summary>
		/// With no neighbour chunk the result stays true, so faces at the edge of the loaded world
		/// are shown. Otherwise the face shows only if the facing cell is empty.
		/// </summary>
		private bool ExistVoxelInNextChunk (Vector3i sideChunkPos, Vector3i sideVoxelPos) {
			bool b = true;
			if(Voxelizzer.world.chunks.IsChunkNotNull (sideChunkPos)) {
				TVoxelChunk c = Voxelizzer.world.chunks.GetChunkAt (sideChunkPos);
				TVoxel p = c.GetVoxel(sideVoxelPos);
				b = p == null;
			}
			return b;
		}
	}
}
