/*
 * Builds the geometry for one voxel face: vertex positions, normals, colors, UVs and triangle
 * indices, in one of two layouts chosen by the shared Voxelizzer.tools.face.type. Diagonal is a
 * flat quad of four vertices split into two triangles. Cross adds a fifth center vertex, pushed
 * outward by centerCrossFaceOffset, and fans four triangles around it. The public getters check
 * the face type on every call, so the arrays of one mesh line up only if the type stays the same
 * while that mesh is built. Any type other than these two yields null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VoxelToolbox
{
    public class VoxelFaceTool
    {
        /// <summary>
        /// VoxelDataTool saves and restores this value through Voxelizzer.tools.face.
        /// </summary>
        public VoxelEnums.FaceType type;
        /// <summary>
        /// Sets how far the Cross center vertex sits from the voxel center, as a multiple of the
        /// half size. With size 1, 0.5 × 1.25 = 0.625, so the center sticks out 0.125 beyond the
        /// face plane; a value of 1.0 would leave the face flat.
        /// </summary>
        public float centerCrossFaceOffset = 1.25f;

        /// <summary>
        /// Edge length of a face. Every corner sits at plus or minus size/2 before vertexOffset is
        /// added.
        /// </summary>
        private float size = 1.0f;
        /// <summary>
        /// With size 1, adding this moves the corners from -0.5..0.5 to 0..1, so a voxel covers the
        /// unit cell starting at its position.
        /// </summary>
        private Vector3 vertexOffset = new Vector3(0.5f, 0.5f, 0.5f); //For some reason vertices are shifted but uvs are not.

        public VoxelFaceTool()
        {
        }
        
        /// <summary>
        /// Each getter returns a fresh array per call: 4 entries per face for Diagonal and 5 for
        /// Cross.
        /// </summary>
        public Vector3[] GetVertices(int faceOrientation)
        {
            if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Diagonal)
                return GetVerticesDiagonal(faceOrientation);
            else if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross)
                return GetVerticesCross(faceOrientation);

            return null;
        }

        public Vector3[] GetNormals(int faceOrientation)
        {
            if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Diagonal)
                return GetNormalsDiagonal(faceOrientation);
            else if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross)
                return GetNormalsCross(faceOrientation);

            return null;
        }

        public Color[] GetColors(Color color)
        {
            if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Diagonal)
                return GetColorsDiagonal(color);
            else if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross)
                return GetColorsCross(color);

            return null;
        }

        public Vector2[] GetUVs(float x, float y, float w, float h)
        {
            if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Diagonal)
                return GetUVsDiagonal(x, y, w, h);
            else if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross)
                return GetUVsCross(x, y, w, h);

            return null;
        }

        /// <summary>
        /// vertexCount is the total number of vertices over all faces already appended; the
        /// generator for the current type turns it into triangle indices.
        /// </summary>
        public List<int> GetIndices(int vertexCount)
        {
            if (Voxelizzer.tools.face.type == VoxelEnums.FaceType.Diagonal)
                return GetIndicesDiagonal(vertexCount);
            else if(Voxelizzer.tools.face.type == VoxelEnums.FaceType.Cross)
                return GetIndicesCross(vertexCount);

            return null;
        }      

        /// <summary>
        /// Corners go in the winding that the UVs and GetIndicesDiagonal expect. Because * binds
        /// tighter than +, the 0.75 factor scales only the corner offset, not vertexOffset. With
        /// debugVoxelFace on, FRONT's first corner is (0.5, 0.5, 0.5) + (-0.375, -0.375, 0.375) =
        /// (0.125, 0.125, 0.875), so the face shrinks toward the cell center.
        /// </summary>
        private Vector3[] GetVerticesDiagonal(int faceOrientation)
        {
            if (faceOrientation == TVoxelFace.FRONT)
                return new Vector3[4] { vertexOffset + new Vector3( -size * 0.5f,  -size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f ,  size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,   size * 0.5f ,  size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,  -size * 0.5f ,  size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            else if (faceOrientation == TVoxelFace.BACK)
                return new Vector3[4] { vertexOffset +new Vector3( size * 0.5f,  -size * 0.5f ,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,   size * 0.5f ,  -size * 0.5f)  * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f ,  -size * 0.5f)  * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(-size * 0.5f,  -size * 0.5f ,  -size * 0.5f)  * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            else if (faceOrientation == TVoxelFace.RIGHT)
                return new Vector3[4] { vertexOffset +new Vector3( size * 0.5f,   -size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,    size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,    size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,   -size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            else if (faceOrientation == TVoxelFace.LEFT)
                return new Vector3[4] { vertexOffset +new Vector3( -size * 0.5f,  -size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f,   size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f,   size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f,  -size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            else if (faceOrientation == TVoxelFace.TOP)
                return new Vector3[4] { vertexOffset +new Vector3( size * 0.5f,   size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( size * 0.5f,   size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            else if (faceOrientation == TVoxelFace.DOWN)
                return new Vector3[4] { vertexOffset +new Vector3( -size * 0.5f, -size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f, -size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(  size * 0.5f, -size * 0.5f,   size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(  size * 0.5f, -size * 0.5f,  -size * 0.5f)   * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)};

            // Reached for an orientation that matches none of the six TVoxelFace values, so the
            // caller gets null.
            Debug.LogError("Wrong face type is defined for BLOCK");
            return null;
        }

        /// <summary>
        /// Vertex 0 is the face center, pushed out along the face axis by size/2 ×
        /// centerCrossFaceOffset. Vertices 1 to 4 are the Diagonal corners in the same order, so UV
        /// and index order carry over shifted by one. For FRONT with the default settings, the
        /// center sits at z 0.5 + 0.625 = 1.125 while the corners lie at z 1.0.
        /// </summary>
        private Vector3[] GetVerticesCross(int faceOrientation)
        {
            if (faceOrientation == TVoxelFace.FRONT)
                return new Vector3[5]
                {
                    vertexOffset +new Vector3(0.0f,   0.0f, size * 0.5f * centerCrossFaceOffset)* (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f, -size * 0.5f , size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f, size * 0.5f , size * 0.5f)          * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f, size * 0.5f , size * 0.5f)          * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f, -size * 0.5f , size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            else if (faceOrientation == TVoxelFace.BACK)
                return new Vector3[5]
                {
                    vertexOffset +new Vector3(  0.0f, 0.0f,  -size * 0.5f * centerCrossFaceOffset) * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f, -size * 0.5f ,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f, size * 0.5f ,  -size * 0.5f)          * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f, size * 0.5f ,  -size * 0.5f)          * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f, -size * 0.5f ,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            else if (faceOrientation == TVoxelFace.RIGHT)
                return new Vector3[5]
                {
                    vertexOffset +new Vector3( size * 0.5f * centerCrossFaceOffset,   0.0f,   0.0f)    * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,   -size * 0.5f,   size * 0.5f)        * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,    size * 0.5f,   size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,    size * 0.5f,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,   -size * 0.5f,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            else if (faceOrientation == TVoxelFace.LEFT)
                return new Vector3[5]
                {vertexOffset +new Vector3( -size * 0.5f * centerCrossFaceOffset,   0.0f,  0.0f)    * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( -size * 0.5f,  -size * 0.5f,  -size * 0.5f)        * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( -size * 0.5f,   size * 0.5f,  -size * 0.5f)        * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( -size * 0.5f,   size * 0.5f,   size * 0.5f)        * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( -size * 0.5f,  -size * 0.5f,   size * 0.5f)        * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            else if (faceOrientation == TVoxelFace.TOP)
                return new Vector3[5]
                {
                    vertexOffset +new Vector3( 0.0f,   size * 0.5f * centerCrossFaceOffset,  0.0f)     * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,   size * 0.5f,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3( size * 0.5f,   size * 0.5f,   size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f,   size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                    vertexOffset +new Vector3(-size * 0.5f,   size * 0.5f,  -size * 0.5f)         * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            else if (faceOrientation == TVoxelFace.DOWN)
                return new Vector3[5] { vertexOffset +new Vector3( 0.0f, -size * 0.5f *centerCrossFaceOffset, 0.0f)      * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f, -size * 0.5f,  -size * 0.5f)       * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3( -size * 0.5f, -size * 0.5f,   size * 0.5f)       * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(  size * 0.5f, -size * 0.5f,   size * 0.5f)       * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f),
                                                vertexOffset +new Vector3(  size * 0.5f, -size * 0.5f,  -size * 0.5f)       * (Voxelizzer.options.debugVoxelFace ? 0.75f : 1.0f)
                };

            Debug.LogError("Wrong face type is defined for BLOCK");
            return null;

        }
        

        /// <summary>
        /// All four vertices share the axis normal of their face, in the same orientation order as
        /// GetVerticesDiagonal.
        /// </summary>
        private Vector3[] GetNormalsDiagonal(int faceOrientation)
        {
            if (faceOrientation == TVoxelFace.FRONT)
                return new Vector3[4] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward };

            else if (faceOrientation == TVoxelFace.BACK)
                return new Vector3[4] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };

            else if (faceOrientation == TVoxelFace.RIGHT)
                return new Vector3[4] { Vector3.right, Vector3.right, Vector3.right, Vector3.right };

            else if (faceOrientation == TVoxelFace.LEFT)
                return new Vector3[4] { Vector3.left, Vector3.left, Vector3.left, Vector3.left };

            else if (faceOrientation == TVoxelFace.TOP)
                return new Vector3[4] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };

            else if (faceOrientation == TVoxelFace.DOWN)
                return new Vector3[4] { Vector3.down, Vector3.down, Vector3.down, Vector3.down };

            Debug.LogError("Wrong face type is defined for BLOCK");
            return null;
        }

        /// <summary>
        /// The center vertex gets the same axis normal as the corners, so a raised Cross face is
        /// shaded like a flat one rather than by its slanted triangles.
        /// </summary>
        private Vector3[] GetNormalsCross(int faceOrientation)
        {
            if (faceOrientation == TVoxelFace.FRONT)
                return new Vector3[5] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward };
            else if (faceOrientation == TVoxelFace.BACK)
                return new Vector3[5] { Vector3.back, Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            else if (faceOrientation == TVoxelFace.RIGHT)
                return new Vector3[5] { Vector3.right, Vector3.right, Vector3.right, Vector3.right, Vector3.right };
            else if (faceOrientation == TVoxelFace.LEFT)
                return new Vector3[5] { Vector3.left, Vector3.left, Vector3.left, Vector3.left, Vector3.left };
            else if (faceOrientation == TVoxelFace.TOP)
                return new Vector3[5] { Vector3.up, Vector3.up, Vector3.up, Vector3.up, Vector3.up };
            else if (faceOrientation == TVoxelFace.DOWN)
                return new Vector3[5] { Vector3.down, Vector3.down, Vector3.down, Vector3.down, Vector3.down };

            Debug.LogError("Wrong face type is defined for BLOCK");
            return null;
        }

        /// <summary>
        /// One copy of the color per vertex, matching the 4-vertex Diagonal face.
        /// </summary>
        private Color[] GetColorsDiagonal(Color color)
        {
            return new Color[4] { color, color, color, color };
        }

        private Color[] GetColorsCross(Color color)
        {
            return new Color[5] { color, color, color, color, color };
        }

        /// <summary>
        /// The UVs follow the vertex order of each Diagonal face: the first vertex gets (x+w, y),
        /// then (x+w, y+h), (x, y+h) and finally (x, y).
        /// </summary>
        private Vector2[] GetUVsDiagonal(float x, float y, float w, float h)
        {
            return new Vector2[4] { new Vector2(x + w, y), new Vector2(x + w, y + h), new Vector2(x, y + h), new Vector2(x, y) };
        }

        /// <summary>
        /// The center UV (x+w/2, y+h/2) comes first to pair with center vertex 0. For x 0, y 0, w
        /// 0.25, h 0.25 it is (0.125, 0.125). The remaining four follow the Diagonal order.
        /// </summary>
        private Vector2[] GetUVsCross(float x, float y, float w, float h)
        {
            return new Vector2[5] { new Vector2(x + w / 2, y + h / 2), new Vector2(x + w, y), new Vector2(x + w, y + h), new Vector2(x, y + h), new Vector2(x, y) };
        }

        /// <summary>
        /// Makes two triangles per quad, (2,1,0) and (3,2,0), which share the diagonal from vertex
        /// 0 to vertex 2. Faces must be packed four vertices each: vertexCount 8 gives 12 indices
        /// over vertices 0 to 7. If the count is not divisible by 4, the leftover vertices get no
        /// triangles.
        /// </summary>
        public List<int> GetIndicesDiagonal(int vertexCount)
        {
            List<int> ind = new List<int>();
            for (int i = 0; i < vertexCount / 4; i++)
            {
                ind.Add(i * 4 + 2);
                ind.Add(i * 4 + 1);
                ind.Add(i * 4);
                ind.Add(i * 4 + 3);
                ind.Add(i * 4 + 2);
                ind.Add(i * 4);
            }
            return ind;
        }

        /// <summary>
        /// Fans four triangles around center vertex 0 of each face: (2,1,0), (3,2,0), (4,3,0) and
        /// (1,4,0), the last closing back to corner 1. vertexCount 10 gives 24 indices, and a
        /// remainder below 5 is ignored.
        /// </summary>
        public List<int> GetIndicesCross(int vertexCount)
        {
            List<int> ind = new List<int>();
            for (int i = 0; i < vertexCount / 5; i++)
            {
                ind.Add(i * 5 + 2);
                ind.Add(i * 5 + 1);
                ind.Add(i * 5);

                ind.Add(i * 5 + 3);
                ind.Add(i * 5 + 2);
                ind.Add(i * 5);

                ind.Add(i * 5 + 4);
                ind.Add(i * 5 + 3);
                ind.Add(i * 5);

                ind.Add(i * 5 + 1);
                ind.Add(i * 5 + 4);
                ind.Add(i * 5);
            }
            return ind;
        }
    }
}
