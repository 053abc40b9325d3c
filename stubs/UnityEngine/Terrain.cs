// A stand-in for the Unity engine, not the engine: a height-field terrain with splat layers, and
// line casts against terrains and mesh colliders.
using System;

namespace UnityEngine {
	public class SplatPrototype {
		public Texture2D texture;
		public Vector2 tileSize;
	}

	/// <summary>Heights are 0..1 of size.y on a heightmapResolution square grid; alphamaps are [z, x, layer]. Callers set the size and both resolutions.</summary>
	public class TerrainData : Object {
		public Vector3 size;
		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
		public int alphamapResolution;
		int resolution;
		float[,] heights;
		float[,,] alphamaps;

		public int heightmapResolution {
			get { return resolution; }
			set { resolution = value; heights = new float[value, value]; }
		}
		public int alphamapWidth { get { return alphamapResolution; } }
		public int alphamapHeight { get { return alphamapResolution; } }

		/// <summary>Input: heights[z, x] from the grid point (xBase, yBase) on.</summary>
		public void SetHeights (int xBase, int yBase, float[,] values) {
			for (int z = 0; z < values.GetLength(0); z++)
				for (int x = 0; x < values.GetLength(1); x++)
					heights[yBase + z, xBase + x] = values[z, x];
		}

		/// <summary>Input: weights[z, x, layer] from the cell (x, y) on.</summary>
		public void SetAlphamaps (int x, int y, float[,,] map) {
			EnsureAlphamaps(map.GetLength(2));
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
					for (int l = 0; l < map.GetLength(2); l++)
						alphamaps[y + j, x + i, l] = map[j, i, l];
		}

		public float[,,] GetAlphamaps (int x, int y, int width, int height) {
			EnsureAlphamaps(splatPrototypes.Length);
			int layers = alphamaps.GetLength(2);
			float[,,] map = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++)
						map[j, i, l] = alphamaps[Math.Clamp(y + j, 0, alphamapResolution - 1), Math.Clamp(x + i, 0, alphamapResolution - 1), l];
			return map;
		}

		void EnsureAlphamaps (int layers) {
			if (alphamaps == null || alphamaps.GetLength(2) < layers)
				alphamaps = new float[alphamapResolution, alphamapResolution, Math.Max(layers, 1)];
		}

		/// <summary>Bilinear height in world units at a place across the terrain, each 0..1.</summary>
		internal float Height (float u, float v) {
			float gx = Math.Clamp(u, 0f, 1f) * (resolution - 1), gz = Math.Clamp(v, 0f, 1f) * (resolution - 1);
			int x0 = Math.Min((int)gx, resolution - 2), z0 = Math.Min((int)gz, resolution - 2);
			float fx = gx - x0, fz = gz - z0;
			float h0 = heights[z0, x0] + (heights[z0, x0 + 1] - heights[z0, x0]) * fx;
			float h1 = heights[z0 + 1, x0] + (heights[z0 + 1, x0 + 1] - heights[z0 + 1, x0]) * fx;
			return (h0 + (h1 - h0) * fz) * size.y;
		}
	}

	public class Terrain : Component {
		public TerrainData terrainData;

		/// <summary>The height of the terrain above its own y at a world position.</summary>
		public float SampleHeight (Vector3 worldPosition) {
			Vector3 p = worldPosition - transform.position;
			return terrainData.Height(p.x / terrainData.size.x, p.z / terrainData.size.z);
		}

		internal Vector3 Place (Vector3 p) {
			Vector3 local = p - transform.position;
			return new Vector3(local.x / terrainData.size.x, 0f, local.z / terrainData.size.z);
		}
	}

	public static class Physics {
		/// <summary>The nearest hit on the segment among live mesh colliders and terrains.</summary>
		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			float length = (end - start).magnitude;
			Ray ray = new Ray(start, end - start);
			bool hit = false;
			foreach (GameObject go in GameObject.scene.ToArray()) {
				if (!go.activeInHierarchy) continue;
				RaycastHit h = new RaycastHit();
				MeshCollider mc = go.GetComponent<MeshCollider>();
				Terrain t = go.GetComponent<Terrain>();
				bool found = mc != null && mc.Raycast(ray, out h, length);
				if (!found && t != null) found = TerrainCast(t, start, end, out h);
				if (found && (!hit || h.distance < hitInfo.distance)) {
					hitInfo = h;
					hit = true;
				}
			}
			return hit;
		}

		/// <summary>Marches along the segment until it passes below the surface, then bisects.</summary>
		static bool TerrainCast (Terrain t, Vector3 start, Vector3 end, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			Func<float, float> above = s => {
				Vector3 p = start + (end - start) * s;
				return p.y - t.transform.position.y - t.SampleHeight(p);
			};
			if (above(0f) < 0f) return false;
			const int steps = 64;
			for (int i = 1; i <= steps; i++) {
				float s1 = (float)i / steps;
				if (above(s1) > 0f) continue;
				float lo = (float)(i - 1) / steps, hi = s1;
				for (int k = 0; k < 24; k++) {
					float mid = (lo + hi) * 0.5f;
					if (above(mid) > 0f) lo = mid; else hi = mid;
				}
				Vector3 p = start + (end - start) * hi;
				Vector3 place = t.Place(p);
				hitInfo.point = p;
				hitInfo.distance = (p - start).magnitude;
				hitInfo.textureCoord = new Vector2(place.x, place.z);
				return true;
			}
			return false;
		}
	}
}
