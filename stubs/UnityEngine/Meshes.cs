// A stand-in for the Unity engine, not the engine: mesh data, the components that hold it, and
// materials. Nothing is drawn; bounds, normals and ray hits are computed from the data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Array getters give copies, as in Unity; setting vertices recalculates the bounds, and, as in
	/// Unity, fewer vertices than the triangles use are refused.
	/// </summary>
	public class Mesh : Object {
		Vector3[] meshVertices = new Vector3[0];
		Vector3[] meshNormals = new Vector3[0];
		Color[] meshColors = new Color[0];
		Vector2[] meshUv = new Vector2[0], meshUv1 = new Vector2[0], meshUv2 = new Vector2[0];
		Vector4[] meshTangents = new Vector4[0];
		Matrix4x4[] meshBindposes = new Matrix4x4[0];
		BoneWeight[] meshBoneWeights = new BoneWeight[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Bounds bounds;

		static T[] Copy<T> (T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices {
			get { return Copy(meshVertices); }
			set {
				int count = value == null ? 0 : value.Length;
				if (subMeshes.Any(t => t.Any(i => i >= count))) { Debug.LogError("Mesh.vertices is too small for the triangles."); return; }
				meshVertices = Copy(value);
				RecalculateBounds();
			}
		}
		public Vector3[] normals { get { return Copy(meshNormals); } set { meshNormals = Copy(value); } }
		public Color[] colors { get { return Copy(meshColors); } set { meshColors = Copy(value); } }
		public Vector2[] uv { get { return Copy(meshUv); } set { meshUv = Copy(value); } }
		public Vector2[] uv1 { get { return Copy(meshUv1); } set { meshUv1 = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(meshUv2); } set { meshUv2 = Copy(value); } }
		public Vector4[] tangents { get { return Copy(meshTangents); } set { meshTangents = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(meshBindposes); } set { meshBindposes = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(meshBoneWeights); } set { meshBoneWeights = Copy(value); } }

		/// <summary>All submeshes' triangles; setting them makes one submesh.</summary>
		public int[] triangles {
			get { return subMeshes.SelectMany(t => t).ToArray(); }
			set { subMeshes = new List<int[]> { Copy(value) }; }
		}

		public int subMeshCount { get { return subMeshes.Count; } }

		public void SetTriangles (int[] triangles, int submesh) {
			while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
			subMeshes[submesh] = Copy(triangles);
		}

		public int[] GetTriangles (int submesh) { return Copy(subMeshes[submesh]); }

		public void Clear () {
			meshVertices = new Vector3[0];
			meshNormals = new Vector3[0];
			meshColors = new Color[0];
			meshUv = new Vector2[0];
			meshUv1 = new Vector2[0];
			meshUv2 = new Vector2[0];
			meshTangents = new Vector4[0];
			meshBindposes = new Matrix4x4[0];
			meshBoneWeights = new BoneWeight[0];
			subMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		/// <summary>Each vertex gets the normalised sum of the normals of the triangles that use it.</summary>
		public void RecalculateNormals () {
			Vector3[] n = new Vector3[meshVertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 a = meshVertices[t[i]];
				Vector3 face = Vector3.Cross(meshVertices[t[i + 1]] - a, meshVertices[t[i + 2]] - a).normalized;
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			meshNormals = n.Select(v => v.normalized).ToArray();
		}

		public void RecalculateBounds () { bounds = Bounds.FromPoints(meshVertices); }

		/// <summary>Leaves the data as it is.</summary>
		public void Optimize () { }
	}

	/// <summary>mesh and sharedMesh are the same mesh here; mesh makes an empty one when there is none.</summary>
	public class MeshFilter : Component {
		Mesh filterMesh;

		public Mesh sharedMesh { get { return filterMesh; } set { filterMesh = value; } }
		public Mesh mesh {
			get { if (filterMesh == null) filterMesh = new Mesh(); return filterMesh; }
			set { filterMesh = value; }
		}
	}

	public class Renderer : Component {
		public Material material;

		public Material[] materials { get { return new Material[] { material }; } }

		/// <summary>The world box of the object's mesh.</summary>
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds b = mf.sharedMesh.bounds;
				List<Vector3> corners = new List<Vector3>();
				for (int i = 0; i < 8; i++) {
					Vector3 c = new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z);
					corners.Add(transform.TransformPoint(c));
				}
				return Bounds.FromPoints(corners.ToArray());
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component {
		public virtual bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	/// <summary>Rays meet the mesh's triangles in world space; the nearest hit within the distance counts.</summary>
	public class MeshCollider : Collider {
		public Mesh sharedMesh;

		public override bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			if (sharedMesh == null) return false;
			Vector3[] v = sharedMesh.vertices.Select(p => transform.TransformPoint(p)).ToArray();
			int[] t = sharedMesh.triangles;
			bool hit = false;
			float nearest = maxDistance;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-8f) continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(ray.direction, q) / det;
				float d = Vector3.Dot(e2, q) / det;
				if (u < 0f || w < 0f || u + w > 1f || d < 0f || d > nearest) continue;
				nearest = d;
				hit = true;
				hitInfo.point = ray.origin + ray.direction * d;
				hitInfo.distance = d;
			}
			return hit;
		}
	}

	public class Shader : Object {
		/// <summary>A shader carrying that name; nothing is compiled.</summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Texture mainTexture;

		public Material (Shader shader) {
			name = shader == null ? string.Empty : shader.name;
		}
	}
}
