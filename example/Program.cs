using System;
using System.Linq;
using UnityEngine;
using VoxelToolbox;
using static VoxelToolbox.VoxelEnums;

/// <summary>
/// Does the engine's part for a short try of the toolbox: makes the objects, lets Awake run and
/// runs frames, then prints what the actor and the world built.
/// </summary>
public static class Program {

	public static void Main () {
		// An atlas of 8x8 tiles, 8 pixels each, every tile a shade of its own.
		Texture2D atlasTexture = new Texture2D(64, 64);
		for (int y = 0; y < 64; y++)
			for (int x = 0; x < 64; x++)
				atlasTexture.SetPixel(x, y, new Color(x / 8 / 8f, y / 8 / 8f, 0.5f));
		atlasTexture.Apply();

		// The component's fields are set while its object is inactive; setting it active wakes it.
		GameObject holder = new GameObject("Voxels");
		holder.SetActive(false);
		VoxelsComponent component = holder.AddComponent<VoxelsComponent>();
		component.atlasTexture = atlasTexture;
		component.tileSizeX = 8;
		component.tileSizeY = 8;
		component.voxelSize = 0.5f;
		component.name = "Example actor";
		holder.SetActive(true);

		TVoxelActor actor = component.actor;
		actor.DrawVoxelPoint(new Vector3i(0, 0, 0), Voxelizzer.surface.SetColor(new Color(200, 120, 40)));
		actor.DrawVoxelPoint(new Vector3i(1, 0, 0), Voxelizzer.surface.GRASS);
		actor.DrawVoxelPoint(new Vector3i(1, 1, 0), Voxelizzer.surface.GRASS);
		actor.Build();
		Mesh mesh = holder.GetComponent<MeshFilter>().mesh;
		Console.WriteLine("Actor '" + actor.name + "': " + actor.voxels.GetValuesAsArray().Length + " voxels, "
			+ mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles");

		// A row of voxels across the border of chunk 0 and below zero, and a render pass.
		TVoxelWorld world = new GameObject("World").AddComponent<TVoxelWorld>();
		for (int x = -2; x < 18; x++)
			world.DrawVoxel(new Vector3i(x, 0, 0), Voxelizzer.surface.ROCK);
		world.DrawVoxel(new Vector3i(-1, -1, -1), Voxelizzer.surface.CLAY);
		world.Render();
		while (world.state != WorldState.Finished)
			Host.RunFrame();
		Console.WriteLine("World: " + Voxelizzer.tools.info.chunksCount + " chunks, "
			+ Voxelizzer.tools.info.renderedChunks + " rendered, "
			+ world.chunks.GetAll().Sum(chunk => chunk.voxels.GetValuesAsArray().Length) + " voxels, in "
			+ Time.frameCount + " frames");
	}
}
