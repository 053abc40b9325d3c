/*
 * A static hub holding the shared tools, atlas, surface, options, actor manager and world, plus
 * logging helpers that tag each message with the toolbox prefix.
 */
using UnityEngine;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public static class Voxelizzer{
		//DEFAULT DECLARATIONS
		public static TVoxelTools tools = new TVoxelTools();
		public static TVoxelAtlas atlas = new TVoxelAtlas();
		public static TVoxelSurface surface = new TVoxelSurface();
		public static TVoxelOptions options = new TVoxelOptions();
		public static TVoxelActorsManager actors = new TVoxelActorsManager();
		/// <summary>
		/// World starts null and must be assigned before any chunk or coordinate code that reads
		/// Voxelizzer.world runs.
		/// </summary>
		public static TVoxelWorld world = null;
		//PUBLIC METHODS
		public static void LogError(string text){
			Debug.LogError("VOXELIZZER TOOLBOX ERROR: " + text);
		}
		public static void LogWarning(string text){
			Debug.LogWarning("VOXELIZZER TOOLBOX WARNING: " + text);
		}
		public static void Log(string text){
			Debug.Log("VOXELIZZER TOOLBOX LOG: " + text);
		}
	}
}
