/*
 * Describes one side of a voxel: whether it is drawn, its color, its atlas tile and its direction,
 * numbered by the static constants.
 */
using UnityEngine;

namespace VoxelToolbox {
	public class TVoxelFace {
		
		public int orientation;
		
		public bool visible;
		
		public Color color;
		public int atlasTextureID;
		
		/// <summary>
		/// Leaves visible false and color all zeros, unlike the other constructor.
		/// </summary>
		public TVoxelFace (){
			
		}
		
		public TVoxelFace (int faceOrientation){
			visible = true;
			orientation = faceOrientation;
			color = Color.white;
			atlasTextureID = 0;
		}
		
		public static int FRONT = 0;
		public static int RIGHT = 1;
		public static int BACK = 2;
		public static int LEFT = 3;
		public static int TOP = 4;
		public static int DOWN = 5;
	}
}
