/*
 * Tests file input and output: ComplexClassSerializer's formats and paths, missing files, unsaved
 * formats and bad XML, voxel actors and meshes saved and loaded, OBJ export, .vox import, the XML
 * image list, and the image and terrain rasterizers. The .vox files are built byte by byte: Ints
 * writes 32-bit ints in the machine's byte order, Chunk adds a four-letter id, the content size
 * and a zero child size, Xyzi prefixes records with their count, and Vox wraps chunks in a header
 * and a MAIN chunk, writes them to a new temporary directory and imports the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using UnityEngine;
using VoxelToolbox;
using Xunit;
using static VoxelToolbox.VoxelEnums;
using Zip = Ionic.Zlib.GZipStream;
using Object = UnityEngine.Object;

public class FilesTests {
	public class Note : DataForSerialize { public string text; public int[] values; }

	/// <summary>
	/// Each call makes a new directory named by a fresh GUID under the system temp path, so files
	/// from different calls never meet.
	/// </summary>
	static string Temp () { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName; }
	static byte[] Ints (params int[] v) { return v.SelectMany(BitConverter.GetBytes).ToArray(); }
	static byte[] Chunk (string id, byte[] content) { return Encoding.ASCII.GetBytes(id).Concat(Ints(content.Length, 0)).Concat(content).ToArray(); }
	/// <summary>
	/// A record is four bytes, x, y, z and colour index, so the count is the byte length divided by
	/// 4; Xyzi() gives count 0.
	/// </summary>
	static byte[] Xyzi (params byte[] records) { return Chunk("XYZI", Ints(records.Length / 4).Concat(records).ToArray()); }

	// magic, version 150, then a MAIN chunk holding the chunks
	static Hash3DMap<Color> Vox (string magic, params byte[][] chunks) {
		byte[] body = chunks.SelectMany(c => c).ToArray();
		string path = Path.Combine(Temp(), "m.vox");
		// The magic is padded with spaces and cut to four bytes; MAIN declares no content of its
		// own and every chunk as its children.
		File.WriteAllBytes(path, Encoding.ASCII.GetBytes(magic + "    ").Take(4).Concat(Ints(150)).Concat(Encoding.ASCII.GetBytes("MAIN")).Concat(Ints(0, body.Length)).Concat(body).ToArray());
		return Voxelizzer.tools.data.ImportVOX(path);
	}

	[Fact]
	public void EachFormatIsWrittenAsItSaysAndLoadsBack () {
		Fresh.Reset();
		string[] ext = { ".xml", ".zxml", ".b64", ".zb64" };
		// i follows the formats in the order of ext: odd i are gzip files, starting 0x1f 0x8b,
		// saved under the persistent path; i of 2 and up hold base64 text; plain XML begins with
		// the UTF-8 byte-order mark; "héllo" checks that a non-ASCII letter survives each form.
		for (int i = 0; i < 4; i++) {
			ComplexClassSerializer.format = (DataFileFormat)i;
			ComplexClassSerializer.dataPath = i % 2 == 0 ? DataDestinationPath.ASSETS : DataDestinationPath.PERSISTENT;
			string dir = ComplexClassSerializer.GetDataPath();
			Assert.Equal((i % 2 == 0 ? Application.dataPath : Application.persistentDataPath) + "/", dir);
			Assert.Equal(ext[i], ComplexClassSerializer.GetFileExtension());
			ComplexClassSerializer.Save(dir, "note", new Note { text = "héllo", values = new[] { 3, -1 } });
			byte[] file = File.ReadAllBytes(dir + "/note" + ext[i]);
			if (i % 2 == 1) {
				Assert.Equal(new byte[] { 0x1f, 0x8b }, file.Take(2));
				file = Zip.UncompressBuffer(file);
			}
			if (i >= 2)
				file = Convert.FromBase64String(Encoding.ASCII.GetString(file));
			else
				Assert.Equal(new byte[] { 0xef, 0xbb, 0xbf, (byte)'<' }, file.Take(4));
			Assert.Contains("<text>héllo</text>", Encoding.UTF8.GetString(file));
			Note back = (Note)ComplexClassSerializer.Load(dir, "note", new Note());
			Assert.Equal("héllo", back.text);
			Assert.Equal(new[] { 3, -1 }, back.values);
		}
	}

	[Fact]
	public void MissingFilesUnwrittenFormatsAndTextInputs () {
		Fresh.Reset();
		string dir = Temp();
		foreach (DataFileFormat f in Enum.GetValues(typeof(DataFileFormat))) {
			ComplexClassSerializer.format = f;
			Assert.Null(ComplexClassSerializer.Load(dir, "none", new Note()));
			ComplexClassSerializer.Save(dir, "n", new Note());
		}
		// JSON and BSON have no save branch: only the four others wrote a file
		Assert.Equal(new[] { ".b64", ".xml", ".zb64", ".zxml" }, Directory.GetFiles(dir).Select(Path.GetExtension).OrderBy(e => e, StringComparer.Ordinal));

		// Text without an XML declaration still deserializes; a root element other than Note
		// throws.
		Note n = (Note)ComplexClassSerializer.DeserializeFromString("<Note><text>a</text></Note>", new Note());
		Assert.Equal("a", n.text);
		ComplexClassSerializer.format = DataFileFormat.XML;
		ComplexClassSerializer.Save(dir, "b", new Note { text = "ß" });
		// the saved bytes, byte-order mark included
		Assert.Equal("ß", ((Note)ComplexClassSerializer.DeserializeFromBytes(File.ReadAllBytes(dir + "/b.xml"), new Note())).text);
		Assert.ThrowsAny<InvalidOperationException>(() => ComplexClassSerializer.DeserializeFromString("<Other/>", new Note()));

		// a missing file is reported and the loads change nothing
		GameObject target = new GameObject("Target");
		target.AddComponent<MeshFilter>();
		Voxelizzer.tools.data.LoadActorMeshOnly("none", target);
		Voxelizzer.tools.data.LoadVoxelWorld("none");
		Assert.Null(Voxelizzer.tools.data.LoadVoxelActor("none"));
		Assert.Empty(target.GetComponent<MeshFilter>().mesh.vertices);
		Assert.Equal(FaceType.Diagonal, Voxelizzer.tools.face.type);
		Object.Destroy(target);
	}

	[Fact]
	public void SavedActorLoadsWithItsVoxelsNameScaleAndFaceSettings () {
		// Runs with an atlas texture and without one; before loading, Fresh.Reset() runs again and
		// the same atlas is made, so the voxels come only from the file.
		foreach (bool textured in new[] { true, false }) {
			Fresh.Reset();
			Texture2D atlas = textured ? new Texture2D(64, 64) : null;
			Voxelizzer.atlas.Create(atlas, 8, 8);
			TVoxelActor actor = TVoxelActor.Create(0.5f, null, "Robot");
			actor.DrawVoxelPoint(new Vector3i(1, 2, 3), Voxelizzer.surface.RED);
			actor.DrawVoxelPoint(new Vector3i(-1, 0, 0), Voxelizzer.surface.GRASS);
			Voxelizzer.tools.face.type = FaceType.Cross;
			Voxelizzer.tools.face.centerCrossFaceOffset = 1.5f;
			Voxelizzer.tools.data.SaveVoxelActor(actor, "robot");

			Fresh.Reset();
			Voxelizzer.atlas.Create(atlas, 8, 8);
			TVoxelActor back = Voxelizzer.tools.data.LoadVoxelActor("robot");
			Assert.Equal(2, Voxelizzer.tools.info.voxelsCount);
			Assert.Equal(FaceType.Cross, Voxelizzer.tools.face.type);
			Assert.Equal(1.5f, Voxelizzer.tools.face.centerCrossFaceOffset);
			Assert.Equal("Robot", back.gameObject.name);
			Assert.Same(back, Voxelizzer.actors.Find("Robot"));
			Assert.Equal(0.5f, back.voxelScale);
			Assert.Equal(2, back.voxels.GetValuesAsArray().Length);
			Assert.Equal(Color.red, back.GetVoxel(1, 2, 3).faces[TVoxelFace.LEFT].color);
			Assert.Equal(0.5f, back.GetVoxel(1, 2, 3).scale);
			// The grass voxel's tile IDs come back as 9 on faces 0 to 3 and 10 and 8 on faces 4
			// and 5, with or without a texture.
			Assert.Equal(new[] { 9, 9, 9, 9, 10, 8 }, back.GetVoxel(-1, 0, 0).faces.Select(f => f.atlasTextureID));
			Object.Destroy(actor.gameObject);
			Object.Destroy(back.gameObject);
		}
	}

	[Fact]
	public void MeshFileMovesTheMeshAndObjListsIt () {
		Fresh.Reset();
		TVoxelActor actor = TVoxelActor.Create(1f, null, "Cube");
		actor.DrawVoxelPoint(new Vector3i(0, 0, 0), Voxelizzer.surface.BLUE);
		actor.Build();
		// The object moves after the build; the loaded mesh still equals the actor's mesh, while
		// the OBJ shows the move.
		actor.gameObject.transform.position = new Vector3(10.5f, 0f, 0f);
		Voxelizzer.tools.data.SaveMeshFromVoxelActor(actor, "cube");
		GameObject other = new GameObject("Other");
		// the target's own mesh has more vertices than the loaded one
		Mesh old = other.AddComponent<MeshFilter>().mesh;
		// The target starts with 30 vertices and a triangle using vertex 29; after the load it
		// holds just one cube's 24 vertices and 36 indices.
		old.vertices = new Vector3[30];
		old.triangles = new[] { 0, 1, 29 };
		Voxelizzer.tools.data.LoadActorMeshOnly("cube", other);
		Mesh a = actor.gameObject.GetComponent<MeshFilter>().mesh, b = other.GetComponent<MeshFilter>().mesh;
		Assert.Equal(24, b.vertices.Length);
		Assert.Equal(a.vertices, b.vertices);
		Assert.Equal(a.normals, b.normals);
		Assert.Equal(a.uv, b.uv);
		Assert.Equal(Enumerable.Repeat(Color.blue, 24), b.colors);
		Assert.Equal(36, b.triangles.Length);
		Assert.Equal(a.triangles, b.triangles);

		// a locale that writes decimal commas
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		// The export runs under the comma culture, which is set back before reading, so the "v
		// -10.5 0 1" line shows decimals written with a point.
		CultureInfo.CurrentCulture = comma;
		Voxelizzer.tools.data.ExportToOBJ(actor, "cube");
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string[] lines = File.ReadAllLines(Application.dataPath + "/cube.obj");
		Func<string, string[]> starting = p => lines.Where(l => l.StartsWith(p)).ToArray();
		// One cube: 24 positions, normals and UVs, and 12 triangle lines, two per face.
		Assert.Equal(new[] { 24, 24, 24, 12 }, new[] { "v ", "vn ", "vt ", "f " }.Select(p => starting(p).Length));
		Assert.Equal(new[] { "usemtl Voxelizzer/Vertex Colored Diffuse Light" }, starting("usemtl"));
		// world space with x negated: the first front vertex (0,0,1) of an object at x = 10.5
		Assert.Equal("v -10.5 0 1", starting("v ")[0]);
		// the first triangle 2,1,0 is written 1-based as its second, first and third vertex
		Assert.Equal("f 2/2/2 3/3/3 1/1/1", starting("f ")[0]);
		Object.Destroy(actor.gameObject);
		Object.Destroy(other);
	}

	[Fact]
	public void VoxImportSwapsYAndZAndColoursFromTableOrPalette () {
		Fresh.Reset();
		byte[] size = Chunk("SIZE", Ints(4, 4, 4));
		// Records (1, 2, 3) with colour index 1 and (0, 0, 0) with index 3; the map keeps (1, 2,
		// 3) at [1, 3, 2], y and z swapped, and without an RGBA chunk entry 1 of the table is
		// white.
		byte[] voxels = Xyzi(1, 2, 3, 1, 0, 0, 0, 3);
		Hash3DMap<Color> map = Vox("VOX ", size, voxels);
		Assert.Equal(2, map.GetValuesAsArray().Length);
		Assert.Equal(new Color(1f, 1f, 1f), map[1, 3, 2]);
		// table entry 3 is 0xff99ffff: red is its lowest byte, and 153 / 255 is 0.6
		Assert.Equal(new Color(1f, 1f, 0.6f), map[0, 0, 0]);

		byte[] palette = new byte[1024];
		// Colour index i reads palette entry i - 1: index 1 takes bytes 0..3 (10, 20, 30), index 3
		// bytes 8..11 (40, 50, 60).
		new byte[] { 10, 20, 30, 255, 0, 0, 0, 255, 40, 50, 60, 255 }.CopyTo(palette, 0);
		map = Vox("VOX ", size, voxels, Chunk("RGBA", palette));
		Assert.Equal(new Color(10 / 255f, 20 / 255f, 30 / 255f), map[1, 3, 2]);
		Assert.Equal(new Color(40 / 255f, 50 / 255f, 60 / 255f), map[0, 0, 0]);
	}

	[Fact]
	public void VoxChunksAreSkippedReplacedOrRejected () {
		Fresh.Reset();
		// an unknown chunk is skipped by its size; the last XYZI wins, and in it the later of two voxels at one place
		Hash3DMap<Color> map = Vox("VOX ", Xyzi(9, 9, 9, 1), Chunk("PACK", Ints(1)), Xyzi(0, 0, 0, 0, 5, 6, 7, 1, 5, 6, 7, 3), Chunk("RGBA", Enumerable.Repeat((byte)51, 1024).ToArray()));
		// Only the last XYZI's two places remain; with every palette byte 51, each channel is 51 /
		// 255 = 0.2.
		Assert.Equal(2, map.GetValuesAsArray().Length);
		Assert.False(map.IsNotNull(9, 9, 9));
		Assert.Equal(new Color(0.2f, 0.2f, 0.2f), map[5, 7, 6]);
		// index 0 takes the table's entry 0, not palette[-1]
		Assert.Equal(new Color(0, 0, 0), map[0, 0, 0]);
		Assert.True(map.IsNotNull(0, 0, 0));

		// A count of 3 with only 8 record bytes, two records, and a negative count both throw
		// InvalidDataException.
		Assert.Throws<InvalidDataException>(() => Vox("VOX ", Chunk("XYZI", Ints(3, 0, 0))));
		Assert.Throws<InvalidDataException>(() => Vox("VOX ", Chunk("XYZI", Ints(-1))));
		// A wrong magic gives a map rather than null, with column max -1; a SIZE chunk alone or an
		// empty XYZI gives null.
		Assert.Equal(-1, Vox("RIFF", Xyzi(1, 1, 1, 1)).range.column.max);
		Assert.Null(Vox("VOX ", Chunk("SIZE", Ints(1, 1, 1))));
		Assert.Null(Vox("VOX ", Xyzi()));
		// a chunk claiming more bytes than are left ends the file without a huge read
		Assert.Null(Vox("VOX ", Encoding.ASCII.GetBytes("nTRN").Concat(Ints(int.MaxValue, 0, 5)).ToArray()));
	}

	[Fact]
	public void ImageListKeepsTexturesCubeFacesAndSettingsThroughFiles () {
		Fresh.Reset();
		Texture2D wood = new Texture2D(2, 2) { name = "Wood", wrapMode = TextureWrapMode.Clamp, anisoLevel = 4, mipMapBias = 0.5f };
		wood.SetPixels(new Color[] { new Color32(1, 2, 3, 255), new Color32(40, 50, 60, 128), new Color32(200, 0, 9, 255), new Color32(7, 8, 9, 0) });
		Cubemap sky = new Cubemap(2, TextureFormat.RGB24, false) { name = "Sky" };
		foreach (CubemapFace f in Enum.GetValues(typeof(CubemapFace)))
			sky.SetPixels(Enumerable.Repeat((Color)new Color32((byte)(40 * (int)f), 10, 200, 255), 4).ToArray(), f);
		// a 3x1 grey ramp as a height field
		Texture2D bump = new Texture2D(3, 1) { name = "Bump" };
		bump.SetPixels(new[] { Color.black, new Color(0.5f, 0.5f, 0.5f), Color.white });
		XMLImageList list = new XMLImageList();
		// A cubemap adds one entry per face named "Sky." plus the face, ordered +X, +Y, +Z, -X,
		// -Y, -Z rather than as the enum; adding bump again adds nothing, and it keeps type 3.
		list.AddImage(wood, 0);
		list.AddImage(sky, 1);
		list.AddImage(bump, 3);
		list.AddImage(bump, 0);
		string[] faces = { "PositiveX", "PositiveY", "PositiveZ", "NegativeX", "NegativeY", "NegativeZ" };
		Assert.Equal(new[] { "Wood" }.Concat(faces.Select(f => "Sky." + f)).Append("Bump"), list.images.Select(i => i.name));
		Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 1, 3 }, list.images.Select(i => i.type));

		ComplexClassSerializer.Save(Application.dataPath, "images", list);
		XMLImageList back = (XMLImageList)ComplexClassSerializer.Load(Application.dataPath, "images", new XMLImageList());
		Assert.True(back.Exist("Sky.NegativeY"));
		Assert.False(back.Exist("Sky"));
		// Before Deserialize the entries hold only data: GetTexture gives null, and GetImageData
		// gives "" for a name not listed, such as the cubemap's own.
		Assert.Null(back.GetTexture("Wood"));
		Assert.Equal(list.images[1].data, back.GetImageData("Sky.PositiveX"));
		Assert.Equal("", back.GetImageData("Sky"));
		back.Deserialize();
		Assert.Equal(wood.GetPixels32(), back.GetTexture("Wood").GetPixels32());
		foreach (string f in faces)
			Assert.Equal(sky.GetPixels(Enum.Parse<CubemapFace>(f)).Select(c => (Color32)c), back.GetTexture("Sky." + f).GetPixels32());
		XMLTexture d = back.images[0].textureDefinition;
		// The definition keeps the wrap mode by name and texelSize as 1 / 2 for a 2-pixel square.
		Assert.Equal((2, 2, "Clamp", 4, 0.5f, new Vector2(0.5f, 0.5f)), (d.width, d.height, d.wrapMode, d.anisoLevel, d.mipMapBias, d.texelSize));
		Assert.Equal((4, 0.5f), (back.GetTexture("Wood").anisoLevel, back.GetTexture("Wood").mipMapBias));
		// slope 2.5 over the middle (strength 5 times half of 1 - 0): n = (-2.5, 0, 1) / 2.693
		Color n = back.GetTexture("Bump").GetPixels()[1];
		// Each component maps -1..1 to 0..1: r = 0.5 - 0.5 × 2.5 / 2.693 ≈ 0.0358, g = 0.5, b =
		// 0.5 + 0.5 / 2.693 ≈ 0.6857.
		Assert.Equal(0.0358f, n.r, 3);
		Assert.Equal(0.5f, n.g, 3);
		Assert.Equal(0.6857f, n.b, 3);

		XMLImageList copy = back.Copy();
		// Copy makes new entries that share the same texture objects.
		Assert.NotSame(back.images[2], copy.images[2]);
		Assert.Same(back.images[2].texture, copy.images[2].texture);
		string dir = Temp();
		copy.SaveExtracted(dir, DataFileFormat.zBase64);
		// SaveExtracted writes each of the eight entries to its own file named by the entry.
		Assert.Equal(8, Directory.GetFiles(dir, "*.zb64").Length);
		Assert.Equal(list.images[6].data, ((XMLImage)ComplexClassSerializer.Load(dir, "Sky.NegativeZ", new XMLImage())).data);
	}

	[Fact]
	public void RasterizersMapImagePixelsAndTerrainColumns () {
		Fresh.Reset();
		Texture2D image = new Texture2D(2, 3);
		// Each pixel holds its own x and y in red and green; then (1, 2) becomes magenta with
		// alpha 7 and (0, 2) a red of 254.
		for (int y = 0; y < 3; y++)
			for (int x = 0; x < 2; x++)
				image.SetPixel(x, y, new Color32((byte)x, (byte)y, 0, 255));
		image.SetPixel(1, 2, new Color32(255, 0, 255, 7));
		image.SetPixel(0, 2, new Color32(254, 0, 255, 255));
		Hash2DMap<Color32> all = Voxelizzer.tools.rasterizer.RasterizeImage(image);
		Hash2DMap<Color32> masked = Voxelizzer.tools.rasterizer.RasterizeMaskedImage(image);
		Assert.Equal(new Color32(1, 1, 0, 255), all[1, 1]);
		Assert.Equal(new Color32(255, 0, 255, 7), all[1, 2]);
		// The range ends at the last column and row, one less than width 2 and height 3.
		Assert.Equal((1, 2), (all.range.column.max, all.range.row.max));
		// magenta at any alpha is masked; a near-magenta is kept
		Assert.False(masked.IsNotNull(1, 2));
		Assert.Equal(new Color32(254, 0, 255, 255), masked[0, 2]);
		Assert.Equal(new Color32(1, 0, 0, 255), masked[1, 0]);

		GameObject world = new GameObject("World");
		world.AddComponent<TVoxelWorld>();
		GameObject ground = new GameObject("Ground");
		// 10 x 10 x 10 on an 11-point grid: height 0.25 + x / 2
		TerrainData data = new TerrainData { size = new Vector3(10f, 10f, 10f), heightmapResolution = 11, alphamapResolution = 16 };
		float[,] h = new float[11, 11];
		for (int z = 0; z < 11; z++)
			for (int x = 0; x < 11; x++)
				h[z, x] = 0.025f + 0.05f * x;
		// The surface stands 10 × (0.025 + 0.05 x) = 0.25 + 0.5 x world units high, one grid step
		// per unit.
		data.SetHeights(0, 0, h);
		Func<Color, SplatPrototype> layer = c => { Texture2D t = new Texture2D(1, 1); t.SetPixel(0, 0, c); return new SplatPrototype { texture = t }; };
		data.splatPrototypes = new[] { layer(Color.red), layer(Color.blue) };
		// Every cell weights red 0.25 and blue 0.75, the colour each voxel is expected to get.
		float[,,] weights = new float[16, 16, 2];
		for (int z = 0; z < 16; z++)
			for (int x = 0; x < 16; x++) {
				weights[z, x, 0] = 0.25f;
				weights[z, x, 1] = 0.75f;
			}
		data.SetAlphamaps(0, 0, weights);
		ground.AddComponent<Terrain>().terrainData = data;

		// box x 0..5, z 0..1, y 0..1: columns x 4, 5 stand at y 2, above the box
		Hash3DMap<Color> map = Voxelizzer.tools.rasterizer.RasterizeUnityTerrain(ground.GetComponent<Terrain>(), Vector3.zero, new Vector3(6f, 2f, 2f), 1f);
		// 4 columns by 2 rows of z: at x 0..3 the surface is 0.25, 0.75, 1.25, 1.75, so each
		// voxel's y is x / 2.
		Assert.Equal(8, map.GetValuesAsArray().Length);
		for (int x = 0; x < 4; x++)
			for (int z = 0; z < 2; z++)
				Assert.Equal(new Color(0.25f, 0f, 0.75f), map[x, x / 2, z]);
		// the same terrain raised to y 10 gives the same columns, raised with it
		ground.transform.position = new Vector3(0f, 10f, 0f);
		// TerrainCast measures height above the terrain's own y, so raising terrain and box
		// together gives the same hits 10 higher.
		map = Voxelizzer.tools.rasterizer.RasterizeUnityTerrain(ground.GetComponent<Terrain>(), new Vector3(0f, 10f, 0f), new Vector3(6f, 2f, 2f), 1f);
		Assert.Equal(8, map.GetValuesAsArray().Length);
		for (int x = 0; x < 4; x++)
			for (int z = 0; z < 2; z++)
				Assert.Equal(new Color(0.25f, 0f, 0.75f), map[x, 10 + x / 2, z]);
		// with no terrain in the scene every line cast misses, and a miss gives no voxel
		ground.SetActive(false);
		// Linecast skips inactive objects, so even a box 30 high finds nothing.
		Assert.Empty(Voxelizzer.tools.rasterizer.RasterizeUnityTerrain(ground.GetComponent<Terrain>(), Vector3.zero, new Vector3(6f, 30f, 2f), 1f).GetValuesAsArray());
		Object.Destroy(world);
		Object.Destroy(ground);
	}
}
