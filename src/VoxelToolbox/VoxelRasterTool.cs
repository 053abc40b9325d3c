/*
 * Turns textures and terrain into sparse color maps keyed by coordinates. The two image methods
 * walk the GetPixels32 array in row order, the masked one leaving out pixels whose RGB equals
 * maskColor. The terrain method samples a grid over a rectangle, finds the surface point with a
 * short linecast, blends the splat textures there by the weights GetTextureMix reads from the
 * alphamap, and stores the color at the hit's voxel coordinates.
 */
using UnityEngine;

namespace VoxelToolbox
{
    /// <summary>
    /// Voxel raster tool.
    /// </summary>
    public class VoxelRasterTool
    {
        /// <summary>
        /// RasterizeMaskedImage leaves out pixels whose red, green and blue all equal this; alpha
        /// is not compared.
        /// </summary>
        public Color32 maskColor = new Color32(0xFF, 0x00, 0xFF, 0xFF);

        public VoxelRasterTool()
        {

        }

        /// <summary>
        /// Rasterizes the image.
        /// </summary>
        /// <returns>The image.</returns>
        public Hash2DMap<Color32> RasterizeImage(Texture2D image)
        {
            Hash2DMap<Color32> pixels = new Hash2DMap<Color32>();
            // GetPixels32 lays pixels out left to right, bottom row first, so idx equals y * w + x
            // and y 0 is the bottom row; the texture must be readable.
            Color32[] colors = image.GetPixels32();
            int w = image.width;
            int h = image.height;
            int idx = 0;

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    pixels[x, y] = colors[idx];
                    idx++;
                }
            }
            return pixels;
        }

        /// <summary>
        /// Rasterizes the masked image.
        /// </summary>
        /// <returns>The masked image.</returns>
        /// <param name="image">Image.</param>
        public Hash2DMap<Color32> RasterizeMaskedImage(Texture2D image)
        {
            Hash2DMap<Color32> pixels = new Hash2DMap<Color32>();
            Color32[] colors = image.GetPixels32();
            int w = image.width;
            int h = image.height;
            int idx = 0;

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // A masked pixel is skipped, not stored, so its coordinates are absent from
                    // the map.
                    if (!(colors[idx].r == maskColor.r 
                        && colors[idx].g == maskColor.g 
                        && colors[idx].b == maskColor.b))
                    {
                        pixels[x, y] = colors[idx];
                    }
                    idx++;
                }
            }
            return pixels;
        }

        /// <summary>
        /// Rasterizes unity terrain.
        /// </summary>
        /// <returns>The unity terrain.</returns>
        /// <param name="terrain">Terrain.</param>
        /// <param name="origin">Origin.</param>
        /// <param name="size">Size.</param>
        /// <param name="voxelSize">Voxel size.</param>
        public Hash3DMap<Color> RasterizeUnityTerrain(Terrain terrain, Vector3 origin, Vector3 size, float voxelSize)
        {
            Hash3DMap<Color> colorMap = new Hash3DMap<Color>();
            float px = origin.x;
            float pz = origin.z;
            float cx = size.x;
            float cz = size.z;
            SplatPrototype[] prot = terrain.terrainData.splatPrototypes;
            // x and z grow by adding voxelSize to a float, so rounding can add or drop a column at
            // the far edge; the far edges themselves are excluded.
            for (float x = px; x < px + cx; x += voxelSize)
            {
                for (float z = pz; z < pz + cz; z += voxelSize)
                {
                    RaycastHit hitInfo;
                    // SampleHeight reads only x and z and gives height relative to the terrain, so
                    // the terrain's y is added and the 5 has no effect.
                    float height = terrain.SampleHeight(new Vector3(x, 5, z)) + terrain.transform.position.y;
                    Vector3 from = new Vector3(x, height + 2, z);
                    Vector3 to = new Vector3(x, height - 2, z);
                    // The linecast runs from 2 units above to 2 below the sampled height and can
                    // hit any collider there; points with no hit are skipped.
                    if (!Physics.Linecast(from, to, out hitInfo))
                        continue;

                    Vector2 textureCoord = hitInfo.textureCoord;
                    Vector3 worldPos = hitInfo.point;

                    // Several grid points can fall into one voxel; the last one written wins.
                    Vector3i vpos = Voxelizzer.tools.world.WorldSpaceToVoxelWorldSpace(worldPos);

                    float[] mix = GetTextureMix(terrain, worldPos);

                    Color[] texColor = new Color[prot.Length];
                    // Alpha starts at 1 from the three-argument constructor and is never blended;
                    // red, green and blue become the weighted sum of each layer's texel.
                    Color outputColor = new Color(0, 0, 0);

                    for (int i = 0; i < prot.Length; i++)
                    {
                        // GetPixel clamps or repeats out-of-range coordinates by the texture's
                        // wrap mode, and each splat texture must be readable.
                        int numX = Mathf.FloorToInt(textureCoord.x * prot[i].texture.width * prot[i].tileSize.x / 0.44f);
                        int numZ = Mathf.FloorToInt(textureCoord.y * prot[i].texture.height * prot[i].tileSize.y / 0.44f);
                        texColor[i] = prot[i].texture.GetPixel(numX, numZ);
                        outputColor.r += texColor[i].r * mix[i];
                        outputColor.g += texColor[i].g * mix[i];
                        outputColor.b += texColor[i].b * mix[i];
                    }
                    // Only keeps voxels inside the vertical range, its top excluded. With origin.y 0,
                    // size.y 10 and voxelSize 0.5, y runs from 0 to 19.
                    if (vpos.y >= origin.y / voxelSize && vpos.y < (origin.y + size.y) / voxelSize)
                    {
                        colorMap[vpos.x, vpos.y, vpos.z] = outputColor;
                    }
                }
            }
            return colorMap;
        }

        /// <summary>
        /// Gets the texture mix.
        /// </summary>
        /// <returns>The texture mix.</returns>
        /// <param name="terrain">Terrain.</param>
        /// <param name="WorldPos">World position.</param>
        private float[] GetTextureMix(Terrain terrain, Vector3 WorldPos)
        {
            TerrainData terrainData = terrain.terrainData;
            Vector3 terrainPos = terrain.transform.position;

            // The alphamap cell follows the point's fraction across the terrain: terrain at x 0,
            // 100 wide, alphamap width 512 and world x 25 give mapX 128.
            int mapX = (int)(((WorldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
            int mapZ = (int)(((WorldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

            // A single cell is read; its third dimension holds one weight per layer, copied into
            // cellMix in layer order.
            float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

            float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

            for (int n = 0; n < cellMix.Length; ++n)
            {
                cellMix[n] = splatmapData[0, 0, n];
            }
            return cellMix;
        }
    }
}
