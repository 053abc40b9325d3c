/*
 * Groups the library's enums inside one class, so callers write names such as
 * VoxelEnums.AnimLoopMode.Loop.
 */
using UnityEngine;

namespace VoxelToolbox {
	public class VoxelEnums {

		public enum VoxelState {
			Undefined = 0,
			New = 1,
			Changed = 2,
			Updated = 3
		}

		public enum WorldState {
			Undefined= 0,
			Initialized = 1,
			InProgress = 2,
			Finished = 3
		}
		
		public enum ChunkState {
			Undefined = 0,
			New = 1,
			Changed = 2,
			Rendered = 3,
			Inactive = 4
		}
		
		/// <summary>
		/// Chooses how TVoxelActorAnimation advances: stop at the end, wrap to 0, or bounce.
		/// </summary>
		public enum AnimLoopMode {
			None,
			Loop,
			PingPong
		}
		
		public enum FaceType {
			Diagonal,
			Cross
		}

		/// <summary>
		/// The values are powers of two, so they can be combined bitwise.
		/// </summary>
		public enum WorldProjection {
			XY = 1,
			ZY = 2,
			XZ = 4
		}
		
		public enum AlignAxis {
			AxisX = 0,
			AxisY = 1,
			AxisZ = 2,
		}
		
		public enum AlignSide 
		{
			Min = 0,
			Center = 1,
			Max = 2,
		}
		
	}
	


}
