/*
 * Tests for the voxel mesh tool and the shared helpers: SerializeUtility, ComponentExtensions,
 * XMLTransform, MyProfiler and Singleton. Every test first calls Fresh.Reset so that the
 * Voxelizzer globals start from their defaults. Tests that need a mesh build an actor through
 * Actor and read its mesh through MeshOf. Each test destroys the GameObjects it made, because
 * later tests search the scene for instances. The fixture namespace supplies components with a mix
 * of member kinds, so the reflection helpers can be checked for which members they pick.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelToolbox;
using Xunit;
using MeshToolsFixtures;
using static VoxelToolbox.VoxelEnums;
using static SerializeUtility;
using static ComponentExtensions;

namespace MeshToolsFixtures {
	public enum Mode { Off, On, Auto }
	/// <summary>
	/// Gun mixes const, static, private, string, array and public value fields, and methods with
	/// and without arguments or a return value. The serializer and method-listing tests then show
	/// which of these kinds are picked.
	/// </summary>
	public class Gun : MonoBehaviour {
		public const int Max = 5;
		public static int shared;
		public int ammo = 5;
		public float spread = 0.5f;
		public Mode mode = Mode.On;
		public Vector3 aim;
		public string label = "g";
		public int[] clips;
		int secret = 1;
		public void Fire () { }
		public void Aim (int a) { }
		public int Count () { return secret; }
	}
	public class Scope : MonoBehaviour { public void Zoom () { } }
	/// <summary>
	/// inits counts Init calls, so the singleton test can tell when and how often an instance was
	/// initialised.
	/// </summary>
	public class Manager : Singleton<Manager> { public int inits; protected override void Init () { inits++; } }
}

public class MeshToolsTests {
	static VoxelMeshTool Tool { get { return Voxelizzer.tools.mesh; } }

	/// <summary>
	/// p is read three values at a time as x, y, z, so Actor(0, 0, 0, 1, 0, 0) gives two white
	/// voxels side by side, built once.
	/// </summary>
	static TVoxelActor Actor (params int[] p) {
		TVoxelActor actor = TVoxelActor.Create(1f, null, "Actor");
		for (int i = 0; i < p.Length; i += 3)
			actor.DrawVoxelPoint(new Vector3i(p[i], p[i + 1], p[i + 2]), Voxelizzer.surface.WHITE);
		actor.Build();
		return actor;
	}

	static Mesh MeshOf (TVoxelActor actor) { return actor.gameObject.GetComponent<MeshFilter>().mesh; }

	[Fact]
	public void CreateAndMergeBuildAMeshFromSingleVoxels () {
		Fresh.Reset();
		Mesh mesh = new Mesh();
		Tool.Create(mesh, new TVoxel(new Vector3i(1, 0, 0), 2f, Voxelizzer.surface.RED));
		Tool.Merge(mesh, new TVoxel(new Vector3i(0, 3, 0), 1f, Voxelizzer.surface.BLUE));
		Vector3[] v = mesh.vertices;
		Assert.Equal(48, v.Length); // 6 faces x 4 corners, twice
		// 72 indices = 2 voxels x 6 faces x 2 triangles x 3 indices.
		Assert.Equal(72, mesh.triangles.Length);
		// Indices 36 to 41 are the first face of the merged voxel, so its vertex indices start
		// after the first voxel's 24 vertices.
		Assert.Equal(new[] { 26, 25, 24, 27, 26, 24 }, mesh.triangles.Skip(36).Take(6));
		Assert.Equal(new Vector3(2f, 0f, 2f), v[0]); // front corner (0,0,1) moved by x 1, then scaled by 2
		// v[24] is the blue voxel's front corner (0,0,1), moved by (0,3,0) at scale 1.
		Assert.Equal(new Vector3(0f, 3f, 1f), v[24]);
		// colors[23] is the last vertex of the red voxel and colors[24] the first of the blue one,
		// so colours stay aligned with the appended vertices.
		Assert.Equal(Color.red, mesh.colors[23]);
		Assert.Equal(Color.blue, mesh.colors[24]);
		// Create replaces the mesh instead of appending to it, and a voxel with a null surface
		// still gives a full cube.
		Tool.Create(mesh, new TVoxel(Vector3i.zero, 1f, null));
		Assert.Equal(24, mesh.vertices.Length);
		Assert.Equal(36, mesh.triangles.Length);
	}

	[Fact]
	public void ActorBuildFollowsTheNormalsSwitchAndMarksVoxelsUpdated () {
		Fresh.Reset();
		TVoxelActor actor = Actor(0, 0, 0, 1, 0, 0);
		// Build leaves each voxel it processed in the Updated state.
		Assert.Equal(VoxelState.Updated, actor.GetVoxel(1, 0, 0).state);
		// Cross faces raise a centre point, so a recalculated corner normal tilts
		Voxelizzer.tools.face.type = FaceType.Cross;
		Voxelizzer.options.recalculateNormalsOnMesh = false;
		actor.Build();
		// 50 = 10 visible cross faces (the shared pair is hidden) x 5 vertices each.
		Assert.Equal(50, MeshOf(actor).vertices.Length);
		// With recalculation off, corner 1 keeps its flat face normal.
		Assert.Equal(Vector3.forward, MeshOf(actor).normals[1]);
		Voxelizzer.options.recalculateNormalsOnMesh = true;
		actor.Build();
		Assert.Equal(new Vector3(-1f, -1f, 8f).normalized, MeshOf(actor).normals[1]);
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void WeldMergesSharedCornersWithinTheSquaredThresholdAndRemapsTriangles () {
		Fresh.Reset();
		TVoxelActor actor = Actor(0, 0, 0, 1, 0, 0);
		Tool.WeldMeshVertices(actor, 0.01f, 1f);
		Mesh mesh = MeshOf(actor);
		Vector3[] v = mesh.vertices;
		int[] t = mesh.triangles;
		// 12 = 3 x 2 x 2 grid corners of the box.
		Assert.Equal(12, v.Length); // corners of a 2x1x1 box
		Assert.Equal(12, mesh.colors.Length);
		// 60 indices = 10 faces x 6, kept after welding and remapped onto the 12 merged corners.
		Assert.Equal(60, t.Length);
		Assert.Equal(new[] { new Vector3(1, 1, 1), new Vector3(0, 1, 1), new Vector3(0, 0, 1) }, new[] { v[t[0]], v[t[1]], v[t[2]] });
		// 0.01 is a squared distance: 0.05 apart welds, 0.15 apart stays
		GameObject loose = new GameObject("Loose");
		MeshFilter mf = loose.AddComponent<MeshFilter>();
		mf.mesh.vertices = new[] { Vector3.zero, new Vector3(0.05f, 0, 0), new Vector3(0.15f, 0, 0) };
		mf.mesh.colors = new[] { Color.red, Color.green, Color.blue };
		mf.mesh.triangles = new[] { 0, 1, 2 };
		// Only vertices 0 and 1 merge. The merged vertex keeps the colour of the earlier one
		// (red), so green is dropped.
		Tool.WeldMeshVertices(mf, 0.01f, 1f);
		Assert.Equal(new[] { Color.red, Color.blue }, mf.mesh.colors);
		Assert.Equal(new[] { 0, 0, 1 }, mf.mesh.triangles);
		Object.Destroy(actor.gameObject);
		Object.Destroy(loose);
	}

	[Fact]
	public void SmoothMovesVerticesAndFollowsIterationsAndInfluence () {
		Fresh.Reset();
		// With the visibility check off, the face flags set below are kept as they are, so only
		// the top quad is meshed.
		Voxelizzer.options.applyVoxelVisibilityCheck = false;
		TVoxelActor actor = TVoxelActor.Create(1f, null, "Quad");
		TVoxelFace[] faces = new TVoxelFace[6];
		for (int i = 0; i < 6; i++)
			faces[i] = new TVoxelFace(i) { visible = i == TVoxelFace.TOP };
		actor.SetVoxelPoint(Vector3i.zero, faces);
		// one top quad; with beta 0.5 its corner (1,1,1) goes to x = z = 3/4 (1 pass), 11/16 (2, alpha 0.5), 59/80 (2, alpha 0.9)
		float[] expected = { 0.75f, 0.6875f, 0.7375f };
		float[][] runs = { new[] { 1f, 0.5f }, new[] { 2f, 0.5f }, new[] { 2f, 0.9f } };
		for (int r = 0; r < 3; r++) {
			// Rebuilding before each run makes every smoothing start from the flat quad, not from
			// the previous result.
			actor.Build();
			Tool.SmoothMeshEdges(actor, (int)runs[r][0], runs[r][1], 0.5f);
			Assert.Equal(new Vector3(expected[r], 1f, expected[r]), MeshOf(actor).vertices[1]);
		}
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void AmbientOcclusionDarkensTheInnerCornerOnly () {
		Fresh.Reset();
		// An L of three voxels: (0,0,0) with neighbours to the right and above, which leaves an
		// inner corner between (1,0,0) and (0,1,0).
		TVoxelActor actor = Actor(0, 0, 0, 1, 0, 0, 0, 1, 0);
		// Seeds Unity's random generator, so the occlusion result is the same on every run.
		Random.InitState(7);
		Tool.CalculateVertexAmbientOcclusion(actor, 0.5f, 1f, 32);
		Vector3[] v = MeshOf(actor).vertices;
		Color[] c = MeshOf(actor).colors;
		// 56 = 3 voxels x 6 faces, minus 4 hidden faces (two shared pairs), x 4 vertices.
		Assert.Equal(56, v.Length);
		int dark = 0;
		for (int i = 0; i < v.Length; i++) {
			// Unoccluded vertices keep the white surface's red channel of 1, so only darkened ones
			// are checked.
			if (c[i].r == 1f) continue;
			dark++;
			// the edge where the top of (1,0,0) meets the side of (0,1,0)
			Assert.True(v[i].x == 1f && v[i].y == 1f);
			Assert.InRange(c[i].r, 0.2f, 0.95f);
		}
		// Exactly four vertices are darkened: two on each of the faces that meet at that edge.
		Assert.Equal(4, dark);
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void OffsetAndAlignPutTheChosenSideOfTheMeshOnThePivot () {
		Fresh.Reset();
		TVoxelActor actor = Actor(1, 2, 3);
		MeshRenderer r = actor.gameObject.GetComponent<MeshRenderer>();
		// The voxel first spans (1,2,3) to (2,3,4), so shifting every vertex by one moves
		// bounds.min to (2,3,4).
		Tool.OffsetVertices(actor, Vector3.one);
		Assert.Equal(new Vector3(2, 3, 4), r.bounds.min);
		// Min puts the low x side on 0, Center puts the y middle on 0 (giving -0.5 to 0.5), and
		// Max puts the high z side on 0 (giving -1 to 0).
		Tool.Align(actor, AlignAxis.AxisX, AlignSide.Min);
		Tool.Align(actor, AlignAxis.AxisY, AlignSide.Center);
		Tool.Align(actor, AlignAxis.AxisZ, AlignSide.Max);
		Assert.Equal(new Vector3(0, -0.5f, -1), r.bounds.min);
		Assert.Equal(new Vector3(1, 0.5f, 0), r.bounds.max);
		// placed and scaled, the centre still lands on the actor's pivot
		actor.gameObject.transform.position = new Vector3(10, 0, 0);
		actor.gameObject.transform.localScale = new Vector3(2, 2, 2);
		Tool.Align(actor, AlignAxis.AxisX, AlignSide.Center);
		Assert.Equal(10f, r.bounds.center.x);
		Object.Destroy(actor.gameObject);
	}

	[Fact]
	public void SerializeUtilityConvertsCollections () {
		Fresh.Reset();
		// The returned list has a fixed size, so Add throws NotSupportedException.
		ArrayList list = ArrayToArrayList<int, string>(new[] { 1, 2 }, i => "n" + i);
		Assert.Equal(new object[] { "n1", "n2" }, list.ToArray());
		Assert.Throws<System.NotSupportedException>(() => list.Add("n3"));
		Assert.Equal(new[] { 2, 4 }, ArrayListToArray<int, int>(new ArrayList { 1, 2 }, i => i * 2));
		// A null list gives an empty array, while an element of the wrong type throws
		// InvalidCastException.
		Assert.Empty(ArrayListToArray<int, int>(null, i => i));
		Assert.Throws<System.InvalidCastException>(() => ArrayListToArray<int, int>(new ArrayList { "x" }, i => i));
		Hashtable table = DictonaryToHashtable<int, string>(new Dictionary<string, int> { { "a", 1 } }, i => "v" + i);
		Assert.Equal("v1", table["a"]);
		Dictionary<string, int> back = HashtableToDictonary<string, int>(new Hashtable { { 7, "4" }, { "b", "5" } }, int.Parse);
		Assert.Equal(new[] { 4, 5 }, new[] { back["7"], back["b"] }); // keys go through Convert.ToString
		// Values must be strings for the converter; the int 3 fails the cast and throws.
		Assert.Throws<System.InvalidCastException>(() => HashtableToDictonary<string, int>(new Hashtable { { "c", 3 } }, int.Parse));
	}

	[Fact]
	public void SerializeUtilityCopiesValueFieldsOfObjectsAndTransformTrees () {
		Fresh.Reset();
		GameObject root = new GameObject("Root"), arm = new GameObject("Arm");
		arm.transform.parent = root.transform;
		Gun g = root.AddComponent<Gun>(), h = arm.AddComponent<Gun>();
		h.ammo = 7;
		h.mode = Mode.Auto;
		Hashtable data = Serialize(root.transform);
		// Only public value-type fields plus child names become keys. Label (string), clips
		// (array), Max (const), shared (static) and secret (private) are all left out.
		Assert.Equal(new[] { "Arm", "aim", "ammo", "mode", "spread" }, data.Keys.Cast<string>().OrderBy(k => k, System.StringComparer.Ordinal));
		Hashtable armData = (Hashtable)data["Arm"];
		Assert.Equal(7, armData["ammo"]);
		Assert.Equal(2, armData["mode"]); // enums as int
		armData["ammo"] = 2.5; // ChangeType rounds to even: 2
		armData["mode"] = 0;
		// The int 2 is converted to the float field's type on the way back.
		data["spread"] = 2;
		// A missing key leaves its field untouched, so g.ammo keeps 9.
		data.Remove("ammo");
		g.ammo = 9;
		Deserialize(root.transform, data);
		Assert.Equal(2, h.ammo);
		Assert.Equal(Mode.Off, h.mode);
		Assert.Equal(2f, g.spread);
		Assert.Equal(9, g.ammo);
		Object.Destroy(root);
	}

	[Fact]
	public void ComponentExtensionsWalkParentsAndDirectChildren () {
		Fresh.Reset();
		GameObject root = new GameObject("Root"), a = new GameObject("A"), b = new GameObject("B"), leaf = new GameObject("Leaf");
		a.transform.parent = root.transform;
		b.transform.parent = root.transform;
		leaf.transform.parent = a.transform;
		Gun gun = root.AddComponent<Gun>();
		Scope scope = a.AddComponent<Scope>();
		// The search climbs past the direct parent: Scope is found on A, and Gun on Root two
		// levels up.
		Assert.Same(scope, leaf.GetComponentInParents<Scope>());
		Assert.Same(gun, leaf.GetComponentInParents<Gun>());
		Assert.Null(b.GetComponentInParents<Scope>());
		// Only direct children are returned, in sibling order, so Leaf is not in the result.
		Assert.Equal(new[] { a, b }, GetAllChildsAsArray(root));
		Assert.Equal(new List<GameObject> { leaf }, GetAllChildsAsList(a));
		Assert.Same(b, FindCHildGameObject(root, "B"));
		// The search by name also covers only direct children.
		Assert.Null(FindCHildGameObject(root, "Leaf"));
		SetAllChildsActive(root, false);
		// Only A and B are switched off; Root and Leaf keep their own activeSelf.
		Assert.Equal(new[] { true, false, false, true }, new[] { root, a, b, leaf }.Select(o => o.activeSelf));
		Object.Destroy(root);
	}

	[Fact]
	public void ComponentExtensionsListMethodsAndNames () {
		Fresh.Reset();
		GameObject go = new GameObject("Armed");
		go.AddComponent<Gun>();
		Scope scope = go.AddComponent<Scope>();
		List<ComponentEntry> list = GetMethods(go);
		// Only public, argument-free, void methods declared on the components are listed. Aim,
		// which takes an argument, Count, which returns a value, and inherited methods are left
		// out.
		Assert.Equal(new[] { "Fire", "Zoom" }, list.Select(e => e.method.Name));
		Assert.Same(scope, list[1].target);
		int i;
		// Entry 0 echoes the current choice, followed by "Type.Method" names; i = 2 is the
		// position of Scope.Zoom.
		Assert.Equal(new[] { "Zoom", "Gun.Fire", "Scope.Zoom" }, GetMethodNames(list, "Zoom", out i));
		Assert.Equal(2, i);
		// With no choice, the first entry is "<Choose>" and the index is 0.
		Assert.Equal("<Choose>", GetMethodNames(list, null, out i)[0]);
		Assert.Equal(0, i);
		// Entries from other components become null, so the index of Scope's Zoom is 1.
		Assert.Equal(new[] { null, "Zoom" }, GetFilterdMethodNames(list, "Zoom", "Scope", out i));
		Assert.Equal(1, i);
		// Component names are full type names, and i is the position of the chosen one.
		Assert.Equal(new[] { "MeshToolsFixtures.Gun", "MeshToolsFixtures.Scope" }, GetComponentNames(list, "MeshToolsFixtures.Scope", out i));
		Assert.Equal(1, i);
		Object.Destroy(go);
	}

	[Fact]
	public void XmlTransformEncodesAndProfilerTimes () {
		Fresh.Reset();
		GameObject parent = new GameObject("P"), child = new GameObject("C");
		parent.transform.localPosition = new Vector3(1, 2, 3);
		parent.transform.localRotation = Quaternion.Euler(0, 90, 0);
		parent.transform.localScale = new Vector3(3, 3, 3);
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.right;
		child.transform.localScale = new Vector3(2, 2, 2);
		child.transform.localRotation = Quaternion.Euler(0, 0, 30);
		XMLTransform x = new XMLTransform();
		x.Encode(child.transform);
		Assert.Equal(new Vector3(1, 2, 0), x.position); // 3 along the parent's x, which faces -z
		// Scale is the local 2, not the 6 it reaches through the parent's scale of 3. Rotation
		// combines the parent's y of 90 with the child's z of 30.
		Assert.Equal(new Vector3(2, 2, 2), x.scale);
		Assert.Equal(new Vector3(0, 90, 30), x.rotation);
		MyProfiler.Begin();
		System.Threading.Thread.Sleep(30);
		MyProfiler.End("sleep");
		// The measured time lands in userFloatVal1. The range assumes milliseconds, since the
		// sleep lasts 30 ms.
		Assert.InRange(Voxelizzer.tools.info.userFloatVal1, 30f, 3000f);
		Object.Destroy(parent);
	}

	[Fact]
	public void SingletonFindsTheSceneInstanceOrMakesATemporaryOneOnce () {
		Fresh.Reset();
		GameObject a = new GameObject("A"), b = new GameObject("B");
		Manager first = a.AddComponent<Manager>(), second = b.AddComponent<Manager>();
		// The first instance in the scene wins, and the second is not initialised while it is
		// unused.
		Assert.Same(first, Manager.instance);
		Assert.Equal(0, second.inits);
		Object.Destroy(a);
		// After the first is destroyed, the lookup moves to the second and runs its Init exactly
		// once.
		Assert.Same(second, Manager.instance);
		Assert.Equal(1, second.inits);
		Object.Destroy(b);
		// With no instance left, a named temporary one is created, and later lookups return that
		// same object.
		Manager temp = Manager.instance;
		Assert.Equal("Temp Instance of MeshToolsFixtures.Manager", temp.name);
		Assert.Same(temp, Manager.instance);
		Object.Destroy(temp.gameObject);
	}
}
