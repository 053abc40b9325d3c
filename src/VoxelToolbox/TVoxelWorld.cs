/*
 * Keeps a chunked voxel world and registers itself as Voxelizzer.world on Awake. Edits at
 * voxel-world positions go through ChunkAt, which flags neighbouring chunks that hold an adjacent
 * voxel and returns the chunk for the position; the edit then lands at the chunk-local position.
 * Render runs CoRender as a coroutine that builds each changed chunk step by step, so callers must
 * run frames until state reaches Finished.
 */
using UnityEngine;
using System.Collections;
using static VoxelToolbox.VoxelEnums;

namespace VoxelToolbox{
	/// <summary>
	/// The chunked world. Voxels are drawn at voxel-world positions into the chunk that holds them,
	/// and a render pass builds the chunks that changed.
	/// </summary>
	public class TVoxelWorld : MonoBehaviour{
		public Vector3i chunkSize = new Vector3i(16, 16, 16);
		public float voxelScale = 1f;
		public TVoxelChunks chunks = new TVoxelChunks();
		public WorldState state;
		void Awake () {
			Voxelizzer.world = this;
			this.state = WorldState.Initialized;
		}
		public Coroutine ExecuteCoroutine (IEnumerator routine) {
			return this.StartCoroutine(routine);
		}
		public void DrawVoxel (Vector3i position, TVoxelSurfaceDefinition surface) {
			this.ChunkAt(position).DrawVoxelPoint(Voxelizzer.tools.world.VoxelSpaceToVoxelLocalChunkSpace(position), this.voxelScale, surface);
		}
		public void SetVoxel (Vector3i position, TVoxelFace[] faces) {
			this.ChunkAt(position).SetVoxelPoint(Voxelizzer.tools.world.VoxelSpaceToVoxelLocalChunkSpace(position), this.voxelScale, faces);
		}
		public void DeleteVoxel (Vector3i position) {
			this.ChunkAt(position).DeleteVoxelPoint(Voxelizzer.tools.world.VoxelSpaceToVoxelLocalChunkSpace(position));
		}
		/// <summary>
		/// Neighbours are flagged before the edit lands, and only where a voxel sits next to the
		/// edited position; an empty neighbour cell leaves its chunk as it is.
		/// </summary>
		private TVoxelChunk ChunkAt (Vector3i position) {
			// A chunk holding a voxel next to the edited one is built again: its face toward it may change.
			foreach(Vector3i side in new[] { Vector3i.left, Vector3i.right, Vector3i.down, Vector3i.up, Vector3i.back, Vector3i.forward }) {
				TVoxelChunk next = this.chunks.GetChunkAt(Voxelizzer.tools.world.VoxelWorldSpaceToChunkSpacePosition(position + side));
				if(next != null && next.GetVoxel(Voxelizzer.tools.world.VoxelSpaceToVoxelLocalChunkSpace(position + side)) != null)
					next.state = ChunkState.Changed;
			}
			return this.chunks.Prepare(Voxelizzer.tools.world.VoxelWorldSpaceToChunkSpacePosition(position));
		}
		/// <summary>
		/// Starts a render pass; state is InProgress until it is Finished.
		/// </summary>
		public Coroutine Render () {
			return this.ExecuteCoroutine(this.CoRender());
		}
		public IEnumerator CoRender () {
			this.state = WorldState.InProgress;
			// Chunks are gathered once here; a chunk that becomes changed only after this point is
			// not built in this pass.
			TVoxelChunk[] changed = this.chunks.GetChanged();
			for(int i=0; i < changed.Length; i++) {
				// Each yielded Coroutine holds this routine until the chunk's step has run to its
				// end, so one chunk's steps run in this order and the chunks are built one after
				// another.
				if(Voxelizzer.options.applyVoxelVisibilityCheck)
					yield return this.ExecuteCoroutine(changed[i].CoCheckVisibility());
				if(Voxelizzer.options.applyVoxelOnChunkSidesVisibilityCheck)
					yield return this.ExecuteCoroutine(changed[i].CoCheckChunkSidesVisibility());
				if(Voxelizzer.options.buildMesh)
					yield return this.ExecuteCoroutine(changed[i].CoBuildMesh());
				if(Voxelizzer.options.assignMeshCollider)
					yield return this.ExecuteCoroutine(changed[i].CoUpdateCollider());
				if(Voxelizzer.options.setChunkActiveAfterBuild)
					changed[i].Show();
				changed[i].state = ChunkState.Rendered;
			}
			// State turns Finished before the counts below are set, but no yield lies between
			// them, so a caller that waits for Finished between frames reads counts that are
			// already filled.
			this.state = WorldState.Finished;
			Voxelizzer.tools.info.chunksCount = this.chunks.GetAll().Length;
			Voxelizzer.tools.info.changedChunks = this.chunks.GetChanged().Length;
			Voxelizzer.tools.info.renderedChunks = this.chunks.GetRendered().Length;
			Voxelizzer.tools.info.inactiveChunks = this.chunks.GetInactive().Length;
		}
	}
}
