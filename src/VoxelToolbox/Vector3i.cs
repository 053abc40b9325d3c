/*
 * Integer x, y, z position that Hash3DMap uses as its dictionary key. Equals compares all three
 * fields and GetHashCode combines the same three, so two separately built positions with equal
 * fields find the same entry. The + operator adds field by field, so (1,0,0) + up gives (1,1,0).
 */
using UnityEngine;
using System;

namespace VoxelToolbox{
	/// <summary>
	/// An integer position: a voxel in its chunk or actor, or a chunk in the world. Equal fields
	/// make equal keys.
	/// </summary>
	public struct Vector3i : IEquatable<Vector3i>{
		public int x;
		public int y;
		public int z;
		public static readonly Vector3i zero = new Vector3i(0, 0, 0);
		public static readonly Vector3i left = new Vector3i(-1, 0, 0);
		public static readonly Vector3i right = new Vector3i(1, 0, 0);
		public static readonly Vector3i up = new Vector3i(0, 1, 0);
		public static readonly Vector3i down = new Vector3i(0, -1, 0);
		public static readonly Vector3i forward = new Vector3i(0, 0, 1);
		public static readonly Vector3i back = new Vector3i(0, 0, -1);
		public Vector3i(int x, int y, int z){
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3i operator +(Vector3i a, Vector3i b){
			return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		public bool Equals(Vector3i other){
			return x == other.x && y == other.y && z == other.z;
		}
		public override bool Equals(object other){
			return other is Vector3i && Equals((Vector3i)other);
		}
		/// <summary>
		/// Must stay in step with Equals: a field used in one but not the other would make equal
		/// positions miss each other in Hash3DMap.
		/// </summary>
		public override int GetHashCode(){
			return HashCode.Combine(x, y, z);
		}
		public override string ToString(){
			return "(" + x + "," + y + "," + z + ")";
		}
	}
}
