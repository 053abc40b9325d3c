/*
 * Stores the world's chunks in a Hash3DMap keyed by chunk coordinate, and offers lookups and
 * filters by chunk state. Prepare creates chunks lazily; the state filters let the world find
 * chunks to build or rebuild.
 */
using UnityEngine;
using System.Linq;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public class TVoxelChunks{
		public Hash3DMap<TVoxelChunk> chunk = new Hash3DMap<TVoxelChunk>();
		
		public TVoxelChunks () {
		}
		
		//World
		public TVoxelChunk Prepare (Vector3i chunkPos) {
			// The first call creates the chunk, parents it under the world transform, positions
			// it, hides it and marks it Inactive. Later calls return the existing chunk untouched.
			// Voxelizzer.world must already be set.
			if(this.chunk.IsNull(chunkPos)) {
				TVoxelChunk chunk = TVoxelChunk.Create("Chunk"+chunkPos.ToString());
				this.chunk.Set(chunkPos, chunk);
				this.chunk.Get(chunkPos).gameObject.transform.parent = Voxelizzer.world.transform;
				this.chunk.Get(chunkPos).SetWorldPosition(chunkPos);
				this.chunk.Get(chunkPos).gameObject.SetActive(false);
				this.chunk.Get(chunkPos).state = ChunkState.Inactive;
			}
			return this.chunk.Get(chunkPos);
		}
		public bool IsChunkNotNull (Vector3i pos) {
			return this.chunk.IsNotNull(pos);
		}
		public TVoxelChunk GetChunkAt (Vector3i pos) {
			return this.chunk.Get(pos);
		}
		public TVoxelChunk[] GetAll () {
			return this.chunk.GetValuesAsArray ();
		}
		public TVoxelChunk[] GetInRange (GameObject pivot, float radius) {
			// Each filter here scans every stored chunk, so its cost grows with the chunk count.
			return this.chunk.GetValuesAsList ().FindAll (chk => chk.IsInRage (pivot, radius)).ToArray();
		}
		public TVoxelChunk[] GetNew () {
			return this.chunk.GetValuesAsList ().FindAll(chunk => chunk.state == ChunkState.New).ToArray ();
		}
		public TVoxelChunk[] GetChanged () {
			return this.chunk.GetValuesAsList ().FindAll(chunk => chunk.state == ChunkState.Changed).ToArray ();
		}
		public TVoxelChunk[] GetRendered () {
			return this.chunk.GetValuesAsList ().FindAll(chunk => chunk.state == ChunkState.Rendered).ToArray ();
		}
		public TVoxelChunk[] GetInactive () {
			return this.chunk.GetValuesAsList ().FindAll(chunk => chunk.state == ChunkState.Inactive).ToArray ();
		}
	}
}
