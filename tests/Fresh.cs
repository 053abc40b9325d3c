using UnityEngine;
using VoxelToolbox;
using Xunit;
using static VoxelToolbox.VoxelEnums;

// The code keeps global state (Voxelizzer, the serializer's format, the stand-in's scene and clock).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Puts the toolbox's global state back as a new program starts it.</summary>
public static class Fresh {
	// Each run starts without the files that an earlier run saved.
	static Fresh () {
		System.IO.Directory.Delete(Application.dataPath, true);
		System.IO.Directory.Delete(Application.persistentDataPath, true);
	}

	public static void Reset () {
		Voxelizzer.tools = new TVoxelTools();
		Voxelizzer.atlas = new TVoxelAtlas();
		Voxelizzer.surface = new TVoxelSurface();
		Voxelizzer.options = new TVoxelOptions();
		Voxelizzer.actors = new TVoxelActorsManager();
		Voxelizzer.world = null;
		Voxelizzer.tools.face.type = FaceType.Diagonal;
		ComplexClassSerializer.format = DataFileFormat.XML;
		ComplexClassSerializer.dataPath = DataDestinationPath.ASSETS;
	}

	/// <summary>Runs frames until done says so, at most limit of them.</summary>
	public static void RunFramesUntil (System.Func<bool> done, int limit = 10000) {
		for (int i = 0; i < limit && !done(); i++)
			Host.RunFrame();
	}
}
