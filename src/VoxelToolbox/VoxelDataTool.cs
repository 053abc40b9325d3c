/*
 * Saves and loads voxel actors, actor meshes and whole voxel worlds through ComplexClassSerializer
 * under its data path, exports actors as OBJ text, and imports VOX files into a map from position
 * to color. Saving copies live objects into the serialized types. Loading reads them back and
 * writes into the shared Voxelizzer state. Face settings are restored and atlas UVs rebuilt before
 * actors or chunks are filled, so the geometry follows the saved face type. The VOX reader walks
 * the file chunk by chunk, collects voxels and an optional palette, and resolves colors only after
 * the whole file is read.
 */
using UnityEngine;
using VoxelToolbox;
using System.IO;
using System.Xml.Serialization;

namespace VoxelToolbox
{  
    public class VoxelDataTool
    {
        /// <summary>
        /// Holds one voxel record from an XYZI chunk: three one-byte coordinates, a one-byte color
        /// index, and that index's color from the built-in table. That color is the fallback until
        /// the palette is known.
        /// </summary>
        struct MagicaVoxelData
        {
            public int x;
            public int y;
            public int z;
            public int color;
            public Color colorRGB;

            /// <summary>
            /// Consumes exactly four bytes per call. The second byte goes to z and the third to y,
            /// so the file's second and third axes trade places. For bytes 3, 7, 1, 9 the voxel
            /// lands at x 3, y 1, z 7 with index 9.
            /// </summary>
            public MagicaVoxelData(BinaryReader stream, bool subsample)
            {
                x = stream.ReadByte();
                z = stream.ReadByte();
                y = stream.ReadByte();
                color = stream.ReadByte();
                // The index is one byte, so it always falls inside the 256-entry default table.
                // The 0 to 255 channels are scaled to 0 to 1, as the palette's are.
                colorRGB = new Color(
                    (voxColors[this.color] & 0x000000FF) / 255.0f,
                    ((voxColors[this.color] & 0x0000FF00) >> 8) / 255.0f,
                    ((voxColors[this.color] & 0x00FF0000) >> 16) / 255.0f);
            }
        }
       

        public VoxelDataTool()
        {

        }

        /// <summary>
        /// Built-in table with 256 entries, indexed by the one-byte color index. The struct
        /// constructor reads the lowest byte as red, the next as green and the third as blue, and
        /// does not use the top byte.
        /// </summary>
        private static uint[] voxColors = new uint[] {
    0x00000000, 0xffffffff, 0xffccffff, 0xff99ffff, 0xff66ffff, 0xff33ffff, 0xff00ffff, 0xffffccff, 0xffccccff, 0xff99ccff, 0xff66ccff, 0xff33ccff, 0xff00ccff, 0xffff99ff, 0xffcc99ff, 0xff9999ff,
    0xff6699ff, 0xff3399ff, 0xff0099ff, 0xffff66ff, 0xffcc66ff, 0xff9966ff, 0xff6666ff, 0xff3366ff, 0xff0066ff, 0xffff33ff, 0xffcc33ff, 0xff9933ff, 0xff6633ff, 0xff3333ff, 0xff0033ff, 0xffff00ff,
    0xffcc00ff, 0xff9900ff, 0xff6600ff, 0xff3300ff, 0xff0000ff, 0xffffffcc, 0xffccffcc, 0xff99ffcc, 0xff66ffcc, 0xff33ffcc, 0xff00ffcc, 0xffffcccc, 0xffcccccc, 0xff99cccc, 0xff66cccc, 0xff33cccc,
    0xff00cccc, 0xffff99cc, 0xffcc99cc, 0xff9999cc, 0xff6699cc, 0xff3399cc, 0xff0099cc, 0xffff66cc, 0xffcc66cc, 0xff9966cc, 0xff6666cc, 0xff3366cc, 0xff0066cc, 0xffff33cc, 0xffcc33cc, 0xff9933cc,
    0xff6633cc, 0xff3333cc, 0xff0033cc, 0xffff00cc, 0xffcc00cc, 0xff9900cc, 0xff6600cc, 0xff3300cc, 0xff0000cc, 0xffffff99, 0xffccff99, 0xff99ff99, 0xff66ff99, 0xff33ff99, 0xff00ff99, 0xffffcc99,
    0xffcccc99, 0xff99cc99, 0xff66cc99, 0xff33cc99, 0xff00cc99, 0xffff9999, 0xffcc9999, 0xff999999, 0xff669999, 0xff339999, 0xff009999, 0xffff6699, 0xffcc6699, 0xff996699, 0xff666699, 0xff336699,
    0xff006699, 0xffff3399, 0xffcc3399, 0xff993399, 0xff663399, 0xff333399, 0xff003399, 0xffff0099, 0xffcc0099, 0xff990099, 0xff660099, 0xff330099, 0xff000099, 0xffffff66, 0xffccff66, 0xff99ff66,
    0xff66ff66, 0xff33ff66, 0xff00ff66, 0xffffcc66, 0xffcccc66, 0xff99cc66, 0xff66cc66, 0xff33cc66, 0xff00cc66, 0xffff9966, 0xffcc9966, 0xff999966, 0xff669966, 0xff339966, 0xff009966, 0xffff6666,
    0xffcc6666, 0xff996666, 0xff666666, 0xff336666, 0xff006666, 0xffff3366, 0xffcc3366, 0xff993366, 0xff663366, 0xff333366, 0xff003366, 0xffff0066, 0xffcc0066, 0xff990066, 0xff660066, 0xff330066,
    0xff000066, 0xffffff33, 0xffccff33, 0xff99ff33, 0xff66ff33, 0xff33ff33, 0xff00ff33, 0xffffcc33, 0xffcccc33, 0xff99cc33, 0xff66cc33, 0xff33cc33, 0xff00cc33, 0xffff9933, 0xffcc9933, 0xff999933,
    0xff669933, 0xff339933, 0xff009933, 0xffff6633, 0xffcc6633, 0xff996633, 0xff666633, 0xff336633, 0xff006633, 0xffff3333, 0xffcc3333, 0xff993333, 0xff663333, 0xff333333, 0xff003333, 0xffff0033,
    0xffcc0033, 0xff990033, 0xff660033, 0xff330033, 0xff000033, 0xffffff00, 0xffccff00, 0xff99ff00, 0xff66ff00, 0xff33ff00, 0xff00ff00, 0xffffcc00, 0xffcccc00, 0xff99cc00, 0xff66cc00, 0xff33cc00,
    0xff00cc00, 0xffff9900, 0xffcc9900, 0xff999900, 0xff669900, 0xff339900, 0xff009900, 0xffff6600, 0xffcc6600, 0xff996600, 0xff666600, 0xff336600, 0xff006600, 0xffff3300, 0xffcc3300, 0xff993300,
    0xff663300, 0xff333300, 0xff003300, 0xffff0000, 0xffcc0000, 0xff990000, 0xff660000, 0xff330000, 0xff0000ee, 0xff0000dd, 0xff0000bb, 0xff0000aa, 0xff000088, 0xff000077, 0xff000055, 0xff000044,
    0xff000022, 0xff000011, 0xff00ee00, 0xff00dd00, 0xff00bb00, 0xff00aa00, 0xff008800, 0xff007700, 0xff005500, 0xff004400, 0xff002200, 0xff001100, 0xffee0000, 0xffdd0000, 0xffbb0000, 0xffaa0000,
    0xff880000, 0xff770000, 0xff550000, 0xff440000, 0xff220000, 0xff110000, 0xffeeeeee, 0xffdddddd, 0xffbbbbbb, 0xffaaaaaa, 0xff888888, 0xff777777, 0xff555555, 0xff444444, 0xff222222, 0xff111111 };

        /// <summary>
        /// Stores the global face type and cross offset with the actor's name, scale and flattened
        /// voxel array, so LoadVoxelActor can restore the face settings the voxels were built with.
        /// </summary>
        public void SaveVoxelActor(TVoxelActor actor, string filename)
        {
            TVoxelActorSerialized voxelActorSerialized = new TVoxelActorSerialized();
            voxelActorSerialized.centerCrossFaceOffset = Voxelizzer.tools.face.centerCrossFaceOffset;
            voxelActorSerialized.faceType = Voxelizzer.tools.face.type;
            voxelActorSerialized.name = actor.name;
            voxelActorSerialized.voxelScale = actor.voxelScale;
            voxelActorSerialized.voxels = actor.voxels.GetValuesAsArray();

            string path = ComplexClassSerializer.GetDataPath();
            ComplexClassSerializer.Save(path, filename, voxelActorSerialized);                                
        }

        /// <summary>
        /// Returns null, with no global state changed, when the file cannot be loaded.
        /// </summary>
        public TVoxelActor LoadVoxelActor(string filename, GameObject target = null)
        {
            TVoxelActorSerialized voxelActorSerialized = new TVoxelActorSerialized();
            string path = ComplexClassSerializer.GetDataPath();
            voxelActorSerialized = (TVoxelActorSerialized)ComplexClassSerializer.Load(path, filename, voxelActorSerialized);
            if (voxelActorSerialized == null)
                return null;

            // Face settings are written and atlas UVs rebuilt before TVoxelActor.Create, so the
            // new actor is built with the saved face type rather than the current one.
            Voxelizzer.tools.face.centerCrossFaceOffset = voxelActorSerialized.centerCrossFaceOffset;
            Voxelizzer.tools.face.type = voxelActorSerialized.faceType;
            Voxelizzer.atlas.RebuildUVs();

            Debug.Log(Voxelizzer.tools.face.type.ToString());

            TVoxelActor actor = TVoxelActor.Create(voxelActorSerialized.voxelScale, target, voxelActorSerialized.name);

            Debug.Log(Voxelizzer.tools.face.type.ToString());

            for (int i = 0; i < voxelActorSerialized.voxels.Length; i++)
            {
                Vector3i pos = voxelActorSerialized.voxels[i].localPosition;
                // The count goes up only when the cell was empty, so a position repeated in the
                // file adds one to voxelsCount and its last record wins.
                if (actor.voxels.IsNull(pos))
                    Voxelizzer.tools.info.voxelsCount++;
                actor.voxels[pos.x, pos.y, pos.z] = voxelActorSerialized.voxels[i];
            }
            return actor;
        }

        /// <summary>
        /// Copies the current vertices, normals, colors, UVs and triangle indices of the actor's
        /// MeshFilter mesh, so LoadActorMeshOnly can restore the shape without rebuilding it from
        /// voxels.
        /// </summary>
        public void SaveMeshFromVoxelActor(TVoxelActor actor, string filename)
        {
            TVoxelMeshSerialized voxelMeshSerialized = new TVoxelMeshSerialized();

            Mesh mesh = actor.gameObject.GetComponent<MeshFilter>().mesh;
            voxelMeshSerialized.vertices = mesh.vertices;
            voxelMeshSerialized.normals = mesh.normals;
            voxelMeshSerialized.colors = mesh.colors;
            voxelMeshSerialized.uvs = mesh.uv;
            voxelMeshSerialized.indices = mesh.triangles;

            string path = ComplexClassSerializer.GetDataPath();
            ComplexClassSerializer.Save(path, filename, voxelMeshSerialized);
        }

        /// <summary>
        /// Replaces the target's mesh arrays with the saved ones; if the load fails, the mesh is
        /// left as it was.
        /// </summary>
        public void LoadActorMeshOnly(string filename, GameObject target = null)
        {
            Mesh mesh = target.gameObject.GetComponent<MeshFilter>().mesh;
            TVoxelMeshSerialized meshData = new TVoxelMeshSerialized();
            string path = ComplexClassSerializer.GetDataPath();
            meshData = (TVoxelMeshSerialized)ComplexClassSerializer.Load(path, filename, meshData);
            if (meshData == null)
                return;

            // The mesh is cleared first, so its old triangles cannot reject a smaller vertex array;
            // vertices are assigned before triangles, so the indices are checked against them.
            mesh.Clear();
            mesh.vertices = meshData.vertices;
            mesh.normals = meshData.normals;
            mesh.colors = meshData.colors;
            mesh.uv = meshData.uvs;
            mesh.triangles = meshData.indices;
        }

        public void ExportToOBJ(TVoxelActor actor, string filename)
        {
            // For filename "tree" the text goes to the data path plus "/tree.obj", because the
            // extension is always appended.
            string path = ComplexClassSerializer.GetDataPath() +"/"+filename+".obj";
            string res = ObjExporter.MeshToString(actor);
            IOTools.WriteTextToFile(path, res);
        }

        public void SaveVoxelWorld(string filename)
        {
            TVoxelWorldSerialized voxelWorldSerialized = new TVoxelWorldSerialized();

            voxelWorldSerialized.name = Voxelizzer.world.name;
            // Chunks are written in the order GetAll returns them. Each keeps its chunk position,
            // which LoadVoxelWorld uses to place it again. Only the face type is stored with a
            // world, not the cross offset.
            TVoxelChunk[] chs = Voxelizzer.world.chunks.GetAll();
            voxelWorldSerialized.chunks = new TVoxelChunkSerialized[chs.Length];
            voxelWorldSerialized.faceType = Voxelizzer.tools.face.type;

            for (int i = 0; i < chs.Length; i++)
            {
                voxelWorldSerialized.chunks[i] = new TVoxelChunkSerialized();
                voxelWorldSerialized.chunks[i].worldCenterPosition = chs[i].worldCenterPosition;
                voxelWorldSerialized.chunks[i].worldOriginPosition = chs[i].worldOriginPosition;
                voxelWorldSerialized.chunks[i].chunkPosition = chs[i].chunkPosition;
                voxelWorldSerialized.chunks[i].voxels = chs[i].voxels.GetValuesAsArray();
            }          
            string path = ComplexClassSerializer.GetDataPath();
            ComplexClassSerializer.Save(path, filename, voxelWorldSerialized);
        }

        /// <summary>
        /// Restores the face type, atlas UVs and world name, then puts each chunk's voxels back
        /// into Voxelizzer.world, so its next render pass builds them.
        /// </summary>
        public void LoadVoxelWorld(string filename)
        {
            TVoxelWorldSerialized voxelWorldSerialized = new TVoxelWorldSerialized();
            string path = ComplexClassSerializer.GetDataPath();
            voxelWorldSerialized = (TVoxelWorldSerialized)ComplexClassSerializer.Load(path, filename, voxelWorldSerialized);
            if (voxelWorldSerialized == null)
                return;

            // The face type is set before RebuildUVs and before any chunk is filled, so the chunks
            // are rebuilt with the saved type.
            Voxelizzer.tools.face.type = voxelWorldSerialized.faceType;
            Voxelizzer.atlas.RebuildUVs();
            Voxelizzer.world.name = voxelWorldSerialized.name;

            for (int i = 0; i < voxelWorldSerialized.chunks.Length; i++)
            {
                // Prepare receives the saved chunk position. Only each voxel's local position,
                // scale and faces are passed back, so other TVoxel fields in the file are not
                // applied here.
                TVoxelChunk chunk = Voxelizzer.world.chunks.Prepare(voxelWorldSerialized.chunks[i].chunkPosition);
                TVoxel[] voxels = voxelWorldSerialized.chunks[i].voxels;
                for (int j = 0; j < voxels.Length; j++)
                {
                    chunk.SetVoxelPoint(voxels[j].localPosition, voxels[j].scale, voxels[j].faces);
                }
            }
        }

        public Hash3DMap<Color> ImportVOX(string voxFileName)
        {
            // File.Open throws if the file does not exist. The using block closes the reader and
            // the file even when parsing throws.
            using (BinaryReader stream = new BinaryReader(File.Open(voxFileName, FileMode.Open)))
            {
                return FromMagica(stream);
            }
        }

        private Hash3DMap<Color> FromMagica(BinaryReader stream)
        {
            Hash3DMap<Color> colors = new Hash3DMap<Color>();

            MagicaVoxelData[] mdata = null;
            Color[] palette = null;
            // The header is a four-character tag followed by an int version. Any tag other than
            // "VOX " skips parsing and returns an empty map, not null.
            string id = new string(stream.ReadChars(4));
            int version = stream.ReadInt32();

            if (id == "VOX ")
            {
                int n = 0;
                int x = 0;
                int y = 0;
                int z = 0;
                bool subsample = false;

                // Reads chunks until the stream ends. Each chunk starts with a 12-byte header: a
                // tag, a content size and a child size.
                while (stream.BaseStream.Position < stream.BaseStream.Length)
                {
                    char[] chunkId = stream.ReadChars(4);
                    int chunkSize = stream.ReadInt32();
                    int childChunks = stream.ReadInt32();
                    string chunkName = new string(chunkId);

                    if (chunkName == "SIZE")
                    {
                        x = stream.ReadInt32();
                        y = stream.ReadInt32();
                        z = stream.ReadInt32();
                    }
                    else if (chunkName == "XYZI")
                    {
                        n = stream.ReadInt32();
                        // Each voxel record takes 4 bytes, so the count cannot exceed the bytes
                        // left divided by 4. With 400 bytes left, at most 100 voxels are accepted.
                        // A negative or larger count throws instead of allocating a huge array. A
                        // later XYZI chunk replaces the voxels of an earlier one.
                        if (n < 0 || n > (stream.BaseStream.Length - stream.BaseStream.Position) / 4)
                        {
                            throw new InvalidDataException("Invalid voxel count in VOX file: " + n);
                        }
                        mdata = new MagicaVoxelData[n];

                        for (int i = 0; i < mdata.Length; i++)
                        {
                            mdata[i] = new MagicaVoxelData(stream, subsample);
                        }
                    }
                    else if (chunkName == "RGBA")
                    {
                        Debug.Log("User defined color");
                        // The palette has 256 entries of 4 bytes each. The alpha byte is read so
                        // the stream stays aligned, but it is not stored.
                        palette = new Color[256];
                        for (int i = 0; i < 256; i++)
                        {
                            byte r = stream.ReadByte();
                            byte g = stream.ReadByte();
                            byte b = stream.ReadByte();
                            byte a = stream.ReadByte();
                            palette[i] = new Color(r / 255.0f, g / 255.0f, b / 255.0f);
                        }
                    }
                    else
                    {
                        // Unknown chunks are skipped by their content size, capped at the bytes
                        // left. A truncated chunk therefore moves the position to the end and
                        // stops the loop.
                        long remaining = stream.BaseStream.Length - stream.BaseStream.Position;
                        stream.ReadBytes((int)System.Math.Min(chunkSize, remaining));
                    }
                }

                // A file with no XYZI chunk, or with zero voxels, returns null; a wrong header
                // returns an empty map instead.
                if (mdata == null || mdata.Length == 0)
                {
                    return null;
                }

                // Colors are resolved only here, after every chunk is read, so a palette that
                // comes after the voxel chunk still applies.
                for (int i = 0; i < mdata.Length; i++)
                {                  
                    Color c = mdata[i].colorRGB;

                    // Index 0, or no palette, keeps the built-in color. Otherwise the palette is
                    // read one entry lower: index 1 uses palette[0] and index 255 uses
                    // palette[254].
                    Color cp = (palette == null || mdata[i].color == 0) ? c: palette[mdata[i].color-1];

                    // The map is keyed by the swapped coordinates, and a repeated position keeps
                    // the last color.
                    colors[mdata[i].x, mdata[i].y, mdata[i].z] = cp;
                }
            }
            return colors;            
        }
    }
}
