/*
 * Tests for TVoxelWorld: voxels drawn into chunks (16 long by default), render passes that run
 * over several frames, chunk states, faces hidden across chunk borders, option switches,
 * coordinate conversions, per-axis chunk sizes, and save and load. Render starts a pass and then
 * pumps Host frames through Fresh.RunFramesUntil until the world reports Finished, or until 10000
 * frames have run. MeshOf and Shows look up a chunk by its chunk coordinate and then read its
 * shared mesh, or the visibility flag of one face of one voxel.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelToolbox;
using Xunit;
using static VoxelToolbox.VoxelEnums;

public class WorldTests {
	/// <summary>
	/// Adding the component makes it Voxelizzer.world, as the first test checks.
	/// </summary>
	static TVoxelWorld NewWorld (string name) {
		return new GameObject(name).AddComponent<TVoxelWorld>();
	}

	static void Render (TVoxelWorld world) {
		world.Render();
		// world.Render alone leaves the state InProgress; the chunks are built over the following
		// frames.
		Fresh.RunFramesUntil(() => world.state == WorldState.Finished);
	}

	static Mesh MeshOf (TVoxelWorld world, int x, int y, int z) {
		return world.chunks.GetChunkAt(new Vector3i(x, y, z)).gameObject.GetComponent<MeshFilter>().sharedMesh;
	}

	static bool Shows (TVoxelWorld world, int cx, int cy, int cz, int x, int y, int z, int face) {
		return world.chunks.GetChunkAt(new Vector3i(cx, cy, cz)).GetVoxel(x, y, z).faces[face].visible;
	}

	[Fact]
	public void RenderPassBuildsTheChangedChunksWithOnlyTheirOpenFaces () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		Assert.Same(world, Voxelizzer.world);
		// With 16-long chunks, x = -1 goes to chunk -1, x = 0 and x = 15 to chunk 0, and x = 16 to
		// chunk 1. The voxel (0,-1,5) goes to chunk (0,-1,0).
		foreach (int x in new[] { -1, 0, 15, 16 })
			world.DrawVoxel(new Vector3i(x, 0, 0), Voxelizzer.surface.RED);
		world.DrawVoxel(new Vector3i(0, -1, 5), Voxelizzer.surface.RED);
		// Prepare adds a chunk that holds no voxels, which makes 5 chunks in all.
		world.chunks.Prepare(new Vector3i(0, 0, 9));
		TVoxelChunk c0 = world.chunks.GetChunkAt(Vector3i.zero);
		// A drawn chunk is marked Changed and stays inactive until a pass renders it.
		Assert.Equal(ChunkState.Changed, c0.state);
		Assert.False(c0.gameObject.activeSelf);

		world.Render();
		Assert.Equal(WorldState.InProgress, world.state);
		Fresh.RunFramesUntil(() => world.state == WorldState.Finished);

		Assert.Equal(WorldState.Finished, world.state);
		VoxelInfoTool info = Voxelizzer.tools.info;
		// After the pass, the 4 chunks with voxels are Rendered, none is still Changed, and the
		// empty one is Inactive.
		Assert.Equal(new[] { 5, 0, 4, 1 }, new[] { info.chunksCount, info.changedChunks, info.renderedChunks, info.inactiveChunks });
		foreach (TVoxelChunk c in world.chunks.GetAll()) {
			bool empty = c.chunkPosition.Equals(new Vector3i(0, 0, 9));
			Assert.Equal(empty ? ChunkState.Inactive : ChunkState.Rendered, c.state);
			Assert.Equal(!empty, c.gameObject.activeSelf);
			// Each chunk is placed at chunkPosition x 16 at voxel scale 1.
			Assert.Equal(new Vector3(c.chunkPosition.x, c.chunkPosition.y, c.chunkPosition.z) * 16f, c.gameObject.transform.position);
		}
		// chunk 0 holds x = 0 and 15, each losing the face that meets chunk -1 or chunk 1
		Assert.Equal(40, MeshOf(world, 0, 0, 0).vertices.Length);
		// 60 = 10 faces x 2 triangles x 3 indices.
		Assert.Equal(60, MeshOf(world, 0, 0, 0).triangles.Length);
		Assert.Same(MeshOf(world, 0, 0, 0), c0.gameObject.GetComponent<MeshCollider>().sharedMesh);
		Assert.False(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.LEFT));
		Assert.False(Shows(world, 0, 0, 0, 15, 0, 0, TVoxelFace.RIGHT));
		// chunk (0,-1,0) is there but its cell under (0,0,0) is empty
		Assert.True(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.DOWN));
		// Each neighbour voxel also loses the one face that meets chunk 0, giving 5 faces x 4
		// vertices.
		Assert.Equal(20, MeshOf(world, 1, 0, 0).vertices.Length);
		Assert.Equal(20, MeshOf(world, -1, 0, 0).vertices.Length);
		Assert.DoesNotContain(Vector3.right, MeshOf(world, -1, 0, 0).normals);
		// The voxel at (0,-1,5) has no neighbours, so all 24 vertices stay.
		Assert.Equal(24, MeshOf(world, 0, -1, 0).vertices.Length);
		Bounds below = world.chunks.GetChunkAt(new Vector3i(0, -1, 0)).gameObject.GetComponent<MeshRenderer>().bounds;
		Assert.Equal(new Vector3(0, -1, 5), below.min);
		Assert.Equal(new Vector3(1, 0, 6), below.max);
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void OptionSwitchesSkipTheirStepsOfThePass () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		TVoxelOptions o = Voxelizzer.options;
		// Turns off both visibility checks, collider assignment and activation after build.
		o.applyVoxelVisibilityCheck = o.applyVoxelOnChunkSidesVisibilityCheck = o.assignMeshCollider = o.setChunkActiveAfterBuild = false;
		foreach (int x in new[] { -1, 0, 1 })
			world.DrawVoxel(new Vector3i(x, 0, 0), Voxelizzer.surface.RED);
		Render(world);
		TVoxelChunk c0 = world.chunks.GetChunkAt(Vector3i.zero);
		Mesh mesh = MeshOf(world, 0, 0, 0);
		Assert.Equal(48, mesh.vertices.Length); // 2 voxels x 6 faces x 4, none hidden
		// The collider is present but gets no mesh, and the chunk is Rendered yet stays inactive.
		Assert.Null(c0.gameObject.GetComponent<MeshCollider>().sharedMesh);
		Assert.False(c0.gameObject.activeSelf);
		Assert.Equal(ChunkState.Rendered, c0.state);

		o.applyVoxelVisibilityCheck = o.applyVoxelOnChunkSidesVisibilityCheck = o.assignMeshCollider = o.setChunkActiveAfterBuild = true;
		// With mesh building off, the next pass still runs the other steps but keeps the old
		// 48-vertex mesh.
		o.buildMesh = false;
		// Drawing at x = 2 marks chunk 0 Changed, so the pass processes it again.
		world.DrawVoxel(new Vector3i(2, 0, 0), Voxelizzer.surface.RED);
		Render(world);
		Assert.Same(mesh, MeshOf(world, 0, 0, 0));
		Assert.Equal(48, mesh.vertices.Length);
		Assert.Same(mesh, c0.gameObject.GetComponent<MeshCollider>().sharedMesh);
		Assert.True(c0.gameObject.activeSelf);
		// The faces are flagged hidden even though the mesh was not rebuilt.
		Assert.False(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.LEFT));
		Assert.False(Shows(world, 0, 0, 0, 1, 0, 0, TVoxelFace.RIGHT));
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void DeletingAndSettingVoxelsBringsBackTheFacesTheyHid () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		world.DrawVoxel(new Vector3i(0, 0, 0), Voxelizzer.surface.DEFAULT);
		world.DrawVoxel(new Vector3i(1, 0, 0), Voxelizzer.surface.DEFAULT);
		Render(world);
		Assert.False(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.RIGHT));

		world.DeleteVoxel(new Vector3i(1, 0, 0));
		TVoxelFace[] faces = Enumerable.Range(0, 6).Select(i => new TVoxelFace(i) { color = Color.red }).ToArray();
		world.SetVoxel(new Vector3i(0, 1, 0), faces);
		Render(world);

		Assert.True(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.RIGHT));
		Assert.False(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.TOP));
		Assert.False(Shows(world, 0, 0, 0, 0, 1, 0, TVoxelFace.DOWN));
		Mesh mesh = MeshOf(world, 0, 0, 0);
		// 40 = 2 voxels x 5 faces x 4: each loses only the face they now share.
		Assert.Equal(40, mesh.vertices.Length);
		// 20 = the 5 visible red faces of the voxel set at (0,1,0) x 4 vertices.
		Assert.Equal(20, mesh.colors.Count(c => c.Equals(Color.red)));
		Assert.Equal(new Vector3(1, 2, 1), mesh.bounds.max);
		Assert.Equal(2, Voxelizzer.tools.info.voxelsCount);
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void EditsBesideARenderedChunkRebuildItsSharedFace () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		world.DrawVoxel(new Vector3i(0, 0, 0), Voxelizzer.surface.DEFAULT);
		Render(world);
		Assert.Equal(24, MeshOf(world, 0, 0, 0).vertices.Length);
		// The new voxel sits in chunk -1, right against chunk 0's voxel.
		world.DrawVoxel(new Vector3i(-1, 0, 0), Voxelizzer.surface.DEFAULT);
		Render(world);
		// Chunk 0 is rebuilt even though the edit was in another chunk: its left face is gone,
		// leaving 20 vertices.
		Assert.Equal(20, MeshOf(world, 0, 0, 0).vertices.Length);
		world.DeleteVoxel(new Vector3i(-1, 0, 0));
		Render(world);
		Assert.True(Shows(world, 0, 0, 0, 0, 0, 0, TVoxelFace.LEFT));
		Assert.Equal(24, MeshOf(world, 0, 0, 0).vertices.Length);
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void ConversionsChunkCentresAndRangeFollowVoxelScaleAndNegatives () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		world.voxelScale = 0.5f; // chunks are 8 units long
		VoxelWorldTool tool = Voxelizzer.tools.world;
		// Positions are divided by 0.5 and floored: -0.25 becomes -0.5, which floors to -1.
		Assert.Equal(new Vector3i(-1, 2, -1), tool.WorldSpaceToVoxelWorldSpace(new Vector3(-0.5f, 1f, -0.25f)));
		// Chunks are 8 units long: -0.1 / 8 floors to -1, and 15.9 / 8 = 1.99 floors to 1.
		Assert.Equal(new Vector3i(-1, -1, 1), tool.WorldSpaceToChunkSpacePosition(new Vector3(-8f, -0.1f, 15.9f)));
		Assert.Equal(new Vector3i(-1, -1, 1), tool.VoxelWorldSpaceToChunkSpacePosition(new Vector3i(-16, -1, 16)));
		// Local coordinates wrap into 0 to 15: -16 gives 0, -1 gives 15, and 16 gives 0.
		Assert.Equal(new Vector3i(0, 15, 0), tool.VoxelSpaceToVoxelLocalChunkSpace(new Vector3i(-16, -1, 16)));
		Assert.Equal(new Vector3(-8f, 0f, 16f), tool.ChunkSpaceToWorldSpacePosition(new Vector3i(-1, 0, 2)));
		// Chunk -1 starts at x = -8, and local x 15 adds 15 x 0.5, giving -0.5.
		Assert.Equal(new Vector3(-0.5f, 0f, 0f), tool.VoxelLocalSpaceToWorldSpacePosition(new Vector3i(-1, 0, 0), new Vector3i(15, 0, 0)));
		TVoxelActor actor = TVoxelActor.Create(0.25f, null, "Actor");
		// Actor scale 0.25: -1 / 0.25 = -4, -0.25 / 0.25 = -1, and 0.5 / 0.25 = 2.
		Assert.Equal(new Vector3i(-4, -1, 2), tool.WorldToVoxelActorPosition(new Vector3(-1f, -0.25f, 0.5f), actor));

		world.DrawVoxel(new Vector3i(-1, 0, 0), Voxelizzer.surface.DEFAULT);
		world.DrawVoxel(new Vector3i(0, 0, 0), Voxelizzer.surface.DEFAULT);
		TVoxelChunk left = world.chunks.GetChunkAt(new Vector3i(-1, 0, 0));
		Assert.Equal(new Vector3(-8f, 0f, 0f), left.gameObject.transform.position);
		// The centre is the chunk origin (-8,0,0) plus half the 8-unit length on each axis.
		Assert.Equal(new Vector3(-4f, 4f, 4f), left.worldCenterPosition);
		GameObject pivot = new GameObject("Pivot");
		pivot.transform.position = new Vector3(-4f, 4f, 4f);
		// Chunk 0's centre is exactly 8 away, so a range of 7.9 leaves it out and a range of 8
		// takes it in.
		Assert.Equal(new[] { left }, world.chunks.GetInRange(pivot, 7.9f));
		Assert.Equal(2, world.chunks.GetInRange(pivot, 8f).Length); // chunk 0's centre is (4,4,4)
		// With a null pivot and a range of 0, both chunks come back.
		Assert.Equal(2, world.chunks.GetInRange(null, 0f).Length);
		Object.Destroy(pivot);
		Object.Destroy(actor.gameObject);
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void EachAxisUsesItsOwnChunkLengthForPlacesAndSharedFaces () {
		Fresh.Reset();
		TVoxelWorld world = NewWorld("World");
		// Chunk lengths are 2 in x, 3 in y and 4 in z.
		world.chunkSize = new Vector3i(2, 3, 4);
		// (1,2,3) is the top corner of chunk 0; each other voxel sits across one of its sides
		foreach (Vector3i p in new[] { new Vector3i(1, 2, 3), new Vector3i(2, 2, 3), new Vector3i(1, 3, 3), new Vector3i(1, 2, 4) })
			world.DrawVoxel(p, Voxelizzer.surface.DEFAULT);
		Render(world);
		// The other voxels land in chunks (1,0,0), (0,1,0) and (0,0,1), at local cells (0,2,3),
		// (1,0,3) and (1,2,0).
		Assert.Equal(4, Voxelizzer.tools.info.renderedChunks);
		Assert.Equal(12, MeshOf(world, 0, 0, 0).vertices.Length); // left, down and back stay
		Assert.False(Shows(world, 1, 0, 0, 0, 2, 3, TVoxelFace.LEFT));
		Assert.False(Shows(world, 0, 1, 0, 1, 0, 3, TVoxelFace.DOWN));
		Assert.False(Shows(world, 0, 0, 1, 1, 2, 0, TVoxelFace.BACK));
		// A face with no neighbour stays visible even in a chunk whose shared face is hidden.
		Assert.True(Shows(world, 0, 1, 0, 1, 0, 3, TVoxelFace.FRONT));
		// Chunk (0,1,0) starts at y = 1 x 3.
		Assert.Equal(new Vector3(0f, 3f, 0f), world.chunks.GetChunkAt(new Vector3i(0, 1, 0)).gameObject.transform.position);
		// Chunk (0,0,1) starts at z = 4; adding half of (2,3,4) gives (1,1.5,6).
		Assert.Equal(new Vector3(1f, 1.5f, 6f), world.chunks.GetChunkAt(new Vector3i(0, 0, 1)).worldCenterPosition);
		Object.Destroy(world.gameObject);
	}

	[Fact]
	public void SavedWorldLoadsIntoAFreshWorldWithItsChunksVoxelsAndFaceType () {
		Fresh.Reset();
		// The face type is saved with the world; the Reset at 530 sets it back to Diagonal, so the
		// check at 536 proves it was loaded.
		Voxelizzer.tools.face.type = FaceType.Cross;
		TVoxelWorld world = NewWorld("Saved world");
		world.DrawVoxel(new Vector3i(15, 0, 0), Voxelizzer.surface.BLUE);
		world.DrawVoxel(new Vector3i(16, 0, 0), Voxelizzer.surface.GREEN);
		world.DrawVoxel(new Vector3i(-1, -1, -1), Voxelizzer.surface.RED);
		Render(world);
		// Fresh.Reset chose XML in the assets path, so the file lands at dataPath/WorldTests.xml.
		Voxelizzer.tools.data.SaveVoxelWorld("WorldTests");
		Object.Destroy(world.gameObject);

		Fresh.Reset();
		TVoxelWorld loaded = NewWorld("Empty");
		Voxelizzer.tools.data.LoadVoxelWorld("WorldTests");
		Render(loaded);
		File.Delete(Path.Combine(Application.dataPath, "WorldTests.xml"));

		Assert.Equal(FaceType.Cross, Voxelizzer.tools.face.type);
		// The saved name replaces the name the empty world was created with.
		Assert.Equal("Saved world", loaded.name);
		Assert.Equal(3, Voxelizzer.tools.info.voxelsCount);
		Assert.Equal(3, Voxelizzer.tools.info.renderedChunks);
		Assert.Equal(Color.blue, loaded.chunks.GetChunkAt(Vector3i.zero).GetVoxel(15, 0, 0).faces[TVoxelFace.TOP].color);
		Mesh right = MeshOf(loaded, 1, 0, 0);
		Assert.Equal(25, right.vertices.Length); // 5 cross faces of 5 vertices: the left one meets chunk 0
		// 60 = 5 cross faces x 4 triangles x 3 indices.
		Assert.Equal(60, right.triangles.Length);
		Assert.All(right.colors, c => Assert.Equal(Color.green, c));
		// The lone voxel keeps all 6 cross faces: 6 x 5 = 30 vertices.
		Assert.Equal(30, MeshOf(loaded, -1, -1, -1).vertices.Length);
		// Chunk -1 on each axis starts at -16, at voxel scale 1.
		Assert.Equal(new Vector3(-16f, -16f, -16f), loaded.chunks.GetChunkAt(new Vector3i(-1, -1, -1)).gameObject.transform.position);
		Object.Destroy(loaded.gameObject);
	}
}
