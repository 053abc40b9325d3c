/*
 * Tests voxel actors from end to end: components that create and size their actor when their
 * object is activated, the shared atlas that turns tile IDs into UV squares, mesh builds that drop
 * faces between neighbours, the build option switches, the voxel count, frame animations stepped
 * by Host.RunFrame, and the actors manager. Each test calls Fresh.Reset() first, works through the
 * static Voxelizzer members, and destroys the game objects it made. The helpers give expected UV
 * quads, find a built quad by its centre, read which mesh an animation shows over time, and
 * capture console output.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelToolbox;
using Xunit;
using static VoxelToolbox.VoxelEnums;
using Object = UnityEngine.Object;

public class ActorTests {
	/// <summary>
	/// Sets a flag from OnDestroy, so the manager test can tell whether RemoveAndDestroy destroyed
	/// the actor's object or only took it off the list.
	/// </summary>
	public class Probe : MonoBehaviour {
		public bool destroyed;
		void OnDestroy () { destroyed = true; }
	}

	/// <summary>
	/// Corners run bottom-right, top-right, top-left, bottom-left, so element [3] is the lower-left
	/// corner; Tile(0.25f, 0.5f, 0.25f) gives (0.5, 0.5), (0.5, 0.75), (0.25, 0.75), (0.25, 0.5).
	/// </summary>
	static Vector2[] Tile (float x, float y, float w) {
		return new[] { new Vector2(x + w, y), new Vector2(x + w, y + w), new Vector2(x, y + w), new Vector2(x, y) };
	}

	/// <summary>First vertex of the quad centred there, or -1.</summary>
	static int Face (Mesh mesh, Vector3 centre) {
		// Reads the mesh as runs of four vertices per quad and compares each average with exact
		// float equality, so the centres passed in must be exactly representable, as the halves
		// and quarters used here are.
		Vector3[] v = mesh.vertices;
		for (int i = 0; i + 3 < v.Length; i += 4)
			if ((v[i] + v[i + 1] + v[i + 2] + v[i + 3]) / 4f == centre) return i;
		return -1;
	}

	/// <summary>Which frame the object shows, sampled every `each` engine frames.</summary>
	static string Shown (Mesh[] frames, string actor, int samples, int each = 5) {
		string s = "";
		for (int i = 0; i < samples; i++) {
			// The actor is looked up by name on each sample, and its mesh's index in frames is
			// appended before the engine frames run, so the first digit is what shows at once; a
			// mesh outside frames would add "-1".
			s += Array.IndexOf(frames, Voxelizzer.actors.Find(actor).gameObject.GetComponent<MeshFilter>().mesh);
			for (int f = 0; f < each; f++) Host.RunFrame();
		}
		return s;
	}

	/// <summary>
	/// Output is put back in the finally block even if the action throws; line breaks become "|" so
	/// several error lines compare as one string.
	/// </summary>
	static string Log (Action act) {
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { act(); } finally { Console.SetOut(console); }
		return log.ToString().Replace(Environment.NewLine, "|");
	}

	[Fact]
	public void EachStartRebuildsTheSharedAtlasAndSizesItsOwnActor () {
		Fresh.Reset();
		GameObject first = new GameObject("First"), second = new GameObject("Second");
		// Both objects stay inactive while their fields are set; activating them then starts each
		// component with its own settings, and the later start's 32-pixel, 4 by 2 atlas replaces
		// the first.
		first.SetActive(false);
		second.SetActive(false);
		VoxelsComponent one = first.AddComponent<VoxelsComponent>(), two = second.AddComponent<VoxelsComponent>();
		one.atlasTexture = new Texture2D(64, 64);
		two.atlasTexture = new Texture2D(32, 32);
		two.tileSizeX = 4;
		two.tileSizeY = 2;
		two.voxelSize = 0.25f;
		two.name = "Small";
		first.SetActive(true);
		second.SetActive(true);

		// 4 columns by 2 rows now: ID 5 is column 1 of row 1
		Assert.Equal(Tile(0.25f, 0.5f, 0.25f)[3], Voxelizzer.atlas.GetMaterialUV(5)[3]);
		Assert.Same(two.atlasTexture, Voxelizzer.atlas.material.mainTexture);
		Assert.Same(one.actor, Voxelizzer.actors.Find("VoxelActor"));
		Assert.Same(two.actor, Voxelizzer.actors.Get(1));
		Assert.NotNull(second.GetComponent<MeshCollider>());
		two.actor.DrawVoxelPoint(new Vector3i(3, 0, 0), Voxelizzer.surface.DEFAULT);
		two.actor.Build();
		// (3 + 1) * 0.25
		Assert.Equal(new Vector3(1f, 0.25f, 0.25f), second.GetComponent<MeshFilter>().mesh.bounds.max);
		Object.Destroy(first);
		Object.Destroy(second);
	}

	[Fact]
	public void BuildHidesSharedFacesAndGivesEachFaceItsColourAndTile () {
		Fresh.Reset();
		GameObject holder = new GameObject("Holder");
		holder.SetActive(false);
		VoxelsComponent component = holder.AddComponent<VoxelsComponent>();
		component.atlasTexture = new Texture2D(64, 64);
		component.voxelSize = 0.5f;
		holder.SetActive(true);
		TVoxelActor actor = component.actor;
		// Voxel 0 is drawn red and then given the white surface, so its faces read white; voxel
		// (1, 0, 0) takes a colour given in 0..255 steps, with grass on top of it and rock beside
		// it.
		actor.DrawVoxelPoint(new Vector3i(0, 0, 0), Voxelizzer.surface.RED);
		actor.GetVoxel(0, 0, 0).SetSurface(Voxelizzer.surface.WHITE);
		actor.DrawVoxelPoint(new Vector3i(1, 0, 0), Voxelizzer.surface.SetColor(new Color(200, 120, 40)));
		actor.DrawVoxelPoint(new Vector3i(1, 1, 0), Voxelizzer.surface.GRASS);
		actor.DrawVoxelPoint(new Vector3i(2, 0, 0), Voxelizzer.surface.ROCK);
		actor.Build();
		// 5 + 3 + 5 + 5 faces
		Assert.Equal(72, holder.GetComponent<MeshFilter>().mesh.vertices.Length);

		// Deleting the rock shows voxel (1, 0, 0)'s right face again: 14 faces give 56 vertices
		// and, at six indices a quad, 84 triangle indices.
		actor.DeleteVoxelPoint(new Vector3i(2, 0, 0));
		actor.Build();
		Mesh mesh = holder.GetComponent<MeshFilter>().mesh;
		Assert.Equal(3, Voxelizzer.tools.info.voxelsCount);
		// 5 + 4 + 5 faces
		Assert.Equal(56, mesh.vertices.Length);
		Assert.Equal(84, mesh.triangles.Length);
		Assert.Same(mesh, holder.GetComponent<MeshCollider>().sharedMesh);
		// At voxel size 0.5, (0.5, 0.25, 0.25) lies between voxels 0 and 1 and (0.75, 0.5, 0.25)
		// between voxel 1 and the grass above; both faces are gone.
		Assert.Equal(-1, Face(mesh, new Vector3(0.5f, 0.25f, 0.25f)));
		Assert.Equal(-1, Face(mesh, new Vector3(0.75f, 0.5f, 0.25f)));
		int shownAgain = Face(mesh, new Vector3(1f, 0.25f, 0.25f));
		Assert.Equal(new Color(200 / 255f, 120 / 255f, 40 / 255f), mesh.colors[shownAgain]);
		int plain = Face(mesh, new Vector3(0f, 0.25f, 0.25f));
		Assert.Equal(Color.white, mesh.colors[plain]);
		Assert.Equal(Tile(0f, 0f, 0.125f), mesh.uv[plain..(plain + 4)]);
		// The grass top uses tile 10 (column 2 of row 1, at (0.25, 0.125)) and its face at z 0.5
		// tile 9 (column 1 of row 1).
		int top = Face(mesh, new Vector3(0.75f, 1f, 0.25f)), side = Face(mesh, new Vector3(0.75f, 0.75f, 0.5f));
		Assert.Equal(Tile(0.25f, 0.125f, 0.125f), mesh.uv[top..(top + 4)]);
		Assert.Equal(Tile(0.125f, 0.125f, 0.125f), mesh.uv[side..(side + 4)]);

		Voxelizzer.tools.face.type = FaceType.Cross;
		Voxelizzer.atlas.RebuildUVs();
		actor.Build();
		mesh = holder.GetComponent<MeshFilter>().mesh;
		Assert.Equal(70, mesh.vertices.Length);
		Assert.Equal(168, mesh.triangles.Length);
		// the grass top's centre, 0.125 above the face, takes the middle of tile 10
		int centre = Array.IndexOf(mesh.vertices, new Vector3(0.75f, 1.0625f, 0.25f));
		// Tile 10 starts at (0.25, 0.125) and is 0.125 wide, so its middle is (0.3125, 0.1875).
		Assert.Equal(new Vector2(0.3125f, 0.1875f), mesh.uv[centre]);
		Object.Destroy(holder);
	}

	[Fact]
	public void AtlasNumbersTilesRowByRowOrGivesTheFullSquareUntextured () {
		Fresh.Reset();
		Voxelizzer.atlas.Create(new Texture2D(64, 64), 8, 8);
		// With 8 columns, ID 9 is 1 × 8 + 1: column 1 of row 1.
		Assert.Equal(Tile(0.125f, 0.125f, 0.125f), Voxelizzer.atlas.GetMaterialUV(9));
		// ID 10 is column 2 of row 1, ID 63 the top right tile
		Assert.Equal(Tile(0.25f, 0.125f, 0.125f), Voxelizzer.atlas.GetMaterialUV(10));
		Assert.Equal(Tile(0.875f, 0.875f, 0.125f), Voxelizzer.atlas.GetMaterialUV(63));

		// 12 columns: ID 13 is column 1 of row 1, ID 143 the top right tile
		Voxelizzer.atlas.Create(new Texture2D(96, 96), 12, 12);
		Voxelizzer.atlas.RebuildUVs();
		Assert.Equal(new Vector2(1f / 12, 1f / 12), Voxelizzer.atlas.GetMaterialUV(13)[3]);
		Assert.Equal(new Vector2(11f / 12, 11f / 12), Voxelizzer.atlas.GetMaterialUV(143)[3]);

		// With no texture every ID, even 1000, far beyond the 64 tiles, maps to the whole 0..1
		// square.
		Voxelizzer.atlas.Create(null, 8, 8);
		Assert.Equal(Tile(0f, 0f, 1f), Voxelizzer.atlas.GetMaterialUV(9));
		Assert.Equal(Tile(0f, 0f, 1f), Voxelizzer.atlas.GetMaterialUV(1000));
	}

	[Fact]
	public void BuildFollowsTheOptionSwitches () {
		Fresh.Reset();
		TVoxelActor actor = TVoxelActor.Create(1f, null, "Switches");
		MeshFilter filter = actor.gameObject.GetComponent<MeshFilter>();
		MeshCollider collider = actor.gameObject.GetComponent<MeshCollider>();
		actor.DrawVoxelPoint(Vector3i.zero, null);
		actor.DrawVoxelPoint(Vector3i.right, null);
		Voxelizzer.options.applyVoxelVisibilityCheck = false;
		Voxelizzer.options.assignMeshCollider = false;
		actor.Build();
		// no check: all 12 faces
		Assert.Equal(48, filter.mesh.vertices.Length);
		Assert.Null(collider.sharedMesh);

		// With buildMesh off the next Build still runs the visibility check, but the filter keeps
		// this mesh, and the collider now gets it too.
		Mesh built = filter.mesh;
		Voxelizzer.options.applyVoxelVisibilityCheck = true;
		Voxelizzer.options.assignMeshCollider = true;
		Voxelizzer.options.buildMesh = false;
		actor.DrawVoxelPoint(Vector3i.up, null);
		actor.Build();
		Assert.False(actor.GetVoxel(0, 1, 0).faces[TVoxelFace.DOWN].visible);
		Assert.Same(built, filter.mesh);
		Assert.Same(built, collider.sharedMesh);
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void VoxelsCountFollowsTheCellsHeldThroughEveryDoor () {
		Fresh.Reset();
		TVoxelActor actor = TVoxelActor.Create(2f, null, "Count");
		TVoxelFace[] faces = new TVoxelFace[6];
		for (int i = 0; i < 6; i++) faces[i] = new TVoxelFace(i) { color = Color.blue };
		// Drawing or setting one cell twice counts it once; the second delete of an emptied cell
		// leaves the count at 1.
		actor.DrawVoxelPoint(Vector3i.zero, Voxelizzer.surface.RED);
		actor.DrawVoxelPoint(Vector3i.zero, Voxelizzer.surface.WHITE);
		actor.SetVoxelPoint(Vector3i.up, faces);
		actor.SetVoxelPoint(Vector3i.up, faces);
		Assert.Equal(2, Voxelizzer.tools.info.voxelsCount);
		actor.DeleteVoxelPoint(Vector3i.zero);
		actor.DeleteVoxelPoint(Vector3i.zero);
		Assert.Equal(1, Voxelizzer.tools.info.voxelsCount);

		actor.Build();
		Mesh mesh = actor.gameObject.GetComponent<MeshFilter>().mesh;
		Assert.Equal(24, mesh.vertices.Length);
		Assert.All(mesh.colors, c => Assert.Equal(Color.blue, c));
		// cell y 1 at scale 2
		Assert.Equal(new Vector3(1f, 3f, 1f), mesh.bounds.center);
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void AnimationStepsOnEngineTimeAndPausesStopsAndResets () {
		Fresh.Reset();
		TVoxelActor a = TVoxelActor.Create(1f, null, "A"), b = TVoxelActor.Create(1f, null, "B");
		a.DrawVoxelPoint(Vector3i.zero, Voxelizzer.surface.RED);
		a.Build();
		b.DrawVoxelPoint(Vector3i.up, Voxelizzer.surface.GREEN);
		b.Build();
		Mesh[] frames = { a.gameObject.GetComponent<MeshFilter>().mesh, b.gameObject.GetComponent<MeshFilter>().mesh, new Mesh() };
		// Frames are a's mesh, b's mesh and an empty mesh, and Shown reports each by its place in
		// that array.
		TVoxelActorAnimation anim = new TVoxelActorAnimation("Walk", 0.1f, AnimLoopMode.Loop);
		anim.AddFrame(a);
		anim.AddFrame(b);
		anim.AddFrame(frames[2]);
		Assert.Equal(3, anim.endFrame);

		anim.Play();
		// 0.1 s is 5 frames of 0.02 s
		Assert.Equal("000001", Shown(frames, "Walk", 6, 1));
		// Sampling once per 5-frame wait, the loop runs 1, 2, then back to 0.
		Assert.Equal("12012", Shown(frames, "Walk", 5));
		// The first Pause holds the frame shown; the second resumes from it.
		anim.Pause();
		Assert.Equal("000", Shown(frames, "Walk", 3));
		anim.Pause();
		Assert.Equal("012", Shown(frames, "Walk", 3));
		// After Stop frame 0 stays shown while currentFrame reads 1; Reset then sets currentFrame
		// to startFrame.
		anim.Stop();
		Assert.Equal("000", Shown(frames, "Walk", 3));
		Assert.Equal(1, anim.currentFrame);
		anim.startFrame = 2;
		anim.Reset();
		Assert.Equal(2, anim.currentFrame);
		// Stop and Play within one wait: frame 2, then frame 0 at once, then one step a wait
		anim.Play();
		anim.Stop();
		anim.Play();
		Assert.Equal("0120", Shown(frames, "Walk", 4));
		Object.Destroy(a.gameObject);
		Object.Destroy(b.gameObject);
		Object.Destroy(Voxelizzer.actors.Find("Walk").gameObject);
		Object.Destroy(CoroutineExecutor.instance.gameObject);
	}

	[Fact]
	public void NoneEndsAtZeroAndPingPongTurnsAtBothEnds () {
		Fresh.Reset();
		Mesh[] frames = { new Mesh(), new Mesh(), new Mesh() };
		TVoxelActorAnimation once = new TVoxelActorAnimation("Once", 0.1f, AnimLoopMode.None);
		TVoxelActorAnimation bounce = new TVoxelActorAnimation("Bounce", 0.1f, AnimLoopMode.PingPong);
		foreach (Mesh m in frames) {
			once.AddFrame(m);
			bounce.AddFrame(m);
		}
		once.Play();
		// With no loop the frames run 0, 1, 2 and stay on 2, while currentFrame afterwards reads
		// 0.
		Assert.Equal("01222", Shown(frames, "Once", 5));
		Assert.Equal(0, once.currentFrame);

		bounce.Play();
		// frame 0 shows twice at the low end as frame 2 does at the high end
		Assert.Equal("012210012", Shown(frames, "Bounce", 9));
		bounce.Stop();
		foreach (string name in new[] { "Once", "Bounce" })
			Object.Destroy(Voxelizzer.actors.Find(name).gameObject);
		Object.Destroy(CoroutineExecutor.instance.gameObject);
	}

	[Fact]
	public void ManagerFindsAndRemovesActorsByNameAndId () {
		Fresh.Reset();
		// A separate manager: Add returns each actor's index, and Get of a removed index gives
		// null.
		TVoxelActorsManager own = new TVoxelActorsManager();
		TVoxelActor a = TVoxelActor.Create(1f, null, "Tree"), b = TVoxelActor.Create(1f, null, "Rock");
		GameObject cObject = new GameObject("C"), dObject = new GameObject("D");
		Probe c = cObject.AddComponent<Probe>(), d = dObject.AddComponent<Probe>();
		TVoxelActor third = TVoxelActor.Create(1f, cObject, "Tree"), fourth = TVoxelActor.Create(1f, dObject, "Cloud");
		Assert.Equal(0, own.Add(b));
		Assert.Equal(1, own.Add(a));
		Assert.Same(a, own.Get(1));
		own.Remove(1);
		Assert.Null(own.Get(1));

		// The shared manager holds a, b, third and fourth in creation order: Tree, Rock, Tree,
		// Cloud; Find gives the first match.
		TVoxelActorsManager actors = Voxelizzer.actors;
		Assert.Same(a, actors.Find("Tree"));
		Assert.Equal(new[] { a, third }, actors.FindAll("Tree"));
		Assert.Equal(1, actors.FindIndex("Rock"));
		Assert.Null(actors.Find("Sky"));
		Assert.Null(actors.Get(actors.FindIndex("Sky")));
		// Index 4 is one past the last of four entries; each bad call prints the error line and
		// leaves the list as it was, so fourth stays at 3.
		string errors = Log(() => { actors.Remove(4); actors.RemoveAndDestroy(9); actors.Remove(-1); actors.RemoveAndDestroy(-1); });
		Assert.Equal(string.Concat(Enumerable.Repeat("Error: Actor index out of list range|", 4)), errors);
		Assert.Same(fourth, actors.Get(3));

		// Remove only takes an actor off the list, while RemoveAndDestroy also destroys its
		// object, as the Probe flags show.
		actors.Remove("Rock");
		actors.Remove(0);
		Assert.Same(third, actors.Find("Tree"));
		actors.RemoveAndDestroy("Tree");
		Assert.True(c.destroyed);
		Assert.Equal(0, actors.FindIndex("Cloud"));
		actors.RemoveAndDestroy(0);
		Assert.True(d.destroyed);
		Assert.Null(actors.Get(0));
		// a and b were only removed, so their objects are destroyed here.
		Object.Destroy(a.gameObject);
		Object.Destroy(b.gameObject);
	}
}
