/*
 * Converts between world, voxel-world, chunk and chunk-local coordinates, using the shared world's
 * voxelScale and chunkSize, plus actor-relative conversions and face-normal lookups. Floor
 * division is used throughout, so negative coordinates round toward the lower cell or chunk rather
 * than toward zero.
 */
using UnityEngine;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public class VoxelWorldTool{
		/// <summary>
		/// With voxelScale 0.5, x=1.3 gives 2 and x=-0.2 gives -1.
		/// </summary>
		public Vector3i WorldSpaceToVoxelWorldSpace(Vector3 p){
			Vector3i n = Vector3i.zero;
			n.x = Mathf.FloorToInt (p.x/Voxelizzer.world.voxelScale);
			n.y = Mathf.FloorToInt (p.y/Voxelizzer.world.voxelScale); 
			n.z = Mathf.FloorToInt (p.z/Voxelizzer.world.voxelScale);
			return n;
		}
		/// <summary>
		/// This is the chunk's size in world units: cells per axis times voxelScale.
		/// </summary>
		public Vector3 GetChunkLength(){
			return new Vector3(
				Voxelizzer.world.chunkSize.x * Voxelizzer.world.voxelScale,
				Voxelizzer.world.chunkSize.y * Voxelizzer.world.voxelScale,
				Voxelizzer.world.chunkSize.z * Voxelizzer.world.voxelScale
				);
		}
		/// <summary>
		/// Returns the voxel's minimum corner, not its centre. With chunkSize 16 and scale 0.5,
		/// chunk x=2 and local x=3 give 16+1.5=17.5.
		/// </summary>
		public Vector3 VoxelLocalSpaceToWorldSpacePosition(Vector3i chunkPos, Vector3i localPos){
			Vector3 w = Vector3.zero;
			w.x = chunkPos.x * (float)Voxelizzer.world.chunkSize.x * Voxelizzer.world.voxelScale + localPos.x * Voxelizzer.world.voxelScale;
			w.y = chunkPos.y * (float)Voxelizzer.world.chunkSize.y * Voxelizzer.world.voxelScale + localPos.y * Voxelizzer.world.voxelScale;
			w.z = chunkPos.z * (float)Voxelizzer.world.chunkSize.z * Voxelizzer.world.voxelScale + localPos.z * Voxelizzer.world.voxelScale;
			return w;
		}
		public Vector3i WorldSpaceToChunkSpacePosition (Vector3 pos) { 
			Vector3i n = Vector3i.zero;
			Vector3 chunkLength = this.GetChunkLength ();
			// Flooring sends negatives to the lower chunk: x = -3 with length 8 gives -1, and an
			// exact negative multiple such as -8 gives -1 too.
			n.x = Mathf.FloorToInt (pos.x / chunkLength.x);
			n.y = Mathf.FloorToInt (pos.y / chunkLength.y);
			n.z = Mathf.FloorToInt (pos.z / chunkLength.z);
			return n;
		}
		public Vector3 ChunkSpaceToWorldSpacePosition (Vector3i v) {
			Vector3 ChunkLength = this.GetChunkLength ();
			return new Vector3 (v.x * ChunkLength.x, v.y * ChunkLength.y, v.z * ChunkLength.z);
		}
		public Vector3i VoxelWorldSpaceToChunkSpacePosition(Vector3i p){
			Vector3i n = Vector3i.zero;
			// Casting to float lets floor turn -1/16 into -1, where integer division would give 0.
			n.x = Mathf.FloorToInt((float)p.x/(float)Voxelizzer.world.chunkSize.x);
			n.y = Mathf.FloorToInt((float)p.y/(float)Voxelizzer.world.chunkSize.y);
			n.z = Mathf.FloorToInt((float)p.z/(float)Voxelizzer.world.chunkSize.z);
			return n;
		}
		/// <summary>
		/// Keeps local values in 0..size-1 even for negative input. For example, p.x=-1 with
		/// chunkSize 16 gives chunk -1 and local -1+16=15.
		/// </summary>
		public Vector3i VoxelSpaceToVoxelLocalChunkSpace (Vector3i p) {
			Vector3i c = Voxelizzer.tools.world.VoxelWorldSpaceToChunkSpacePosition (p);
			Vector3i n = Vector3i.zero;
			n.x = p.x - (c.x * Voxelizzer.world.chunkSize.x);
			n.y = p.y - (c.y * Voxelizzer.world.chunkSize.y);
			n.z = p.z - (c.z * Voxelizzer.world.chunkSize.z);
			return n;
		}
		/// <summary>
		/// Uses the actor's own scale and ignores its transform position, so p must already be
		/// relative to the actor.
		/// </summary>
		public Vector3i WorldToVoxelActorPosition(Vector3 p, TVoxelActor actor){
			Vector3i n = Vector3i.zero; 
			n.x = Mathf.FloorToInt (p.x / actor.voxelScale);
			n.y = Mathf.FloorToInt (p.y / actor.voxelScale); 
			n.z = Mathf.FloorToInt (p.z / actor.voxelScale); 
			return n;
		}
		/// <summary>
		/// Adds half a voxel and the actor's position to give the cell centre in world space. For
		/// example, v=2, scale 1 and position 10 give 12.5.
		/// </summary>
		public Vector3 VoxelActorToWorldPosition(Vector3i v, TVoxelActor actor){
			return new Vector3 (
				v.x * actor.voxelScale + (actor.voxelScale*0.5f) + actor.gameObject.transform.position.x,
				v.y * actor.voxelScale + (actor.voxelScale*0.5f) + actor.gameObject.transform.position.y,
				v.z * actor.voxelScale + (actor.voxelScale*0.5f) + actor.gameObject.transform.position.z
			);
		}
		/// <summary>
		/// Uses Unity's Vector3 equality; any normal that is not one of the six axis directions
		/// yields "undefined".
		/// </summary>
		public string VoxelFaceNormalToString(Vector3 normal) {
			string name = "undefined";
			if(normal == Vector3.forward)
				name = "Front";
			if(normal == Vector3.back)
				name = "Back";
			if(normal == Vector3.up)
				name = "Top";
			if(normal == Vector3.down)
				name = "Down";
			if(normal == Vector3.left)
				name = "Left";
			if(normal == Vector3.right)
				name = "Right";
			return name;
		}
		/// <summary>
		/// A normal that matches none of the six axes returns 0.
		/// </summary>
		public int VoxelFaceNormalToIndex(Vector3 normal) {
			int faceIndex = 0;
			
			if(normal == Vector3.forward)
				faceIndex = TVoxelFace.FRONT;
			if(normal == Vector3.right)
				faceIndex = TVoxelFace.RIGHT;
			if(normal == Vector3.back)
				faceIndex = TVoxelFace.BACK;
			if(normal == Vector3.left)
				faceIndex = TVoxelFace.LEFT;
			if(normal == Vector3.up)
				faceIndex = TVoxelFace.TOP;
			if(normal == Vector3.down)
				faceIndex = TVoxelFace.DOWN;
			
			return faceIndex;
		}
	}
}
