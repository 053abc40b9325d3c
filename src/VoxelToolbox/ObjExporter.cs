/*
 * Builds the text of one Wavefront OBJ group from the mesh on an actor's game object. It writes
 * world-space vertices and normals, then the raw UVs, then a usemtl block of faces for each
 * submesh. Positions and normals have x negated, which mirrors them, and each face lists its
 * second index first; reversing the winding this way keeps the mirrored triangles facing the same
 * way.
 */
using UnityEngine;
using System.Text;
using System.Globalization;

namespace VoxelToolbox {
	public class ObjExporter {
		
		public static string MeshToString (TVoxelActor actor) {
			Material[] materials = actor.gameObject.GetComponent<MeshRenderer>().materials;
			MeshFilter mf = actor.gameObject.GetComponent<MeshFilter>();
			
			Mesh mesh = mf.mesh;
			
			int offsetV = 0;
			int offsetN = 0;
			int offsetUV = 0;
			
			
			StringBuilder sb = new StringBuilder();
			
			
			
			sb.Append("g ").Append(mf.name).Append("\n");
			foreach(Vector3 v in mesh.vertices) 
			{
				Vector3 v2 = mf.transform.TransformPoint(v);
				// Invariant culture keeps the decimal separator a dot whatever the machine's
				// locale.
				sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n",-v2.x,v2.y,v2.z));
			}
			sb.Append("\n");
			
			foreach(Vector3 v in mesh.normals)
			{
				// TransformDirection applies only rotation, so scale does not stretch the normals.
				Vector3 v2 = mf.transform.TransformDirection(v);
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n",-v2.x,v2.y,v2.z));
			}
			sb.Append("\n");
			
			foreach(Vector3 v in mesh.uv)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n",v.x,v.y));
			}
			
			for (int m = 0; m < mesh.subMeshCount; m++)
			{
				sb.Append("\n");
				
				// Materials are matched to submeshes by position, so the renderer needs at least
				// subMeshCount materials.
				sb.Append("usemtl ").Append( materials[m].name).Append("\n");
				sb.Append("usemap ").Append(materials[m].name).Append("\n");
				int[] triangles = mesh.GetTriangles(m);
				
				for (int i = 0; i < triangles.Length; i+=3)
				{
					// OBJ indices start at 1, so triangle indices 0, 1, 2 become "f 2/2/2 1/1/1
					// 3/3/3", with one number serving as vertex, UV and normal index.
					sb.Append(string.Format("f {1}/{1}/{1} {0}/{0}/{0} {2}/{2}/{2}\n", 
						triangles[i]+1 + offsetV, triangles[i+1]+ 1 + offsetN, triangles[i+2]+1 + offsetUV));
				}
			}
			
			offsetV += mesh.vertices.Length;
			offsetN += mesh.normals.Length;
			offsetUV += mesh.uv.Length;
			
			return sb.ToString();
		}
	}
}
