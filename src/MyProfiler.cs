/*
 * Measures milliseconds between Begin and End, stores them in endTime and Voxelizzer, and logs
 * them.
 */
using UnityEngine;
using VoxelToolbox;

public static class MyProfiler
{
	public static float endTime;
	private static float startTime;

	public static void Begin()
	{
		startTime= Time.realtimeSinceStartup;
	}

	public static void End(string name)
	{
		endTime = (Time.realtimeSinceStartup - startTime)*1000;
		Voxelizzer.tools.info.userFloatVal1 = endTime;
		Debug.Log(name+": " + Voxelizzer.tools.info.userFloatVal1.ToString() + " ms");
	}
}
