/*
 * Builds Unity meshes from voxel geometry and reshapes existing meshes in place. The build methods
 * turn each voxel into a TVoxelGeometry, move and scale its vertices with TranslateVertices,
 * gather positions, normals, colors and UVs into lists, and write them to a mesh whose triangle
 * indices come from Voxelizzer.tools.face.GetIndices given only the vertex count. The altering
 * methods work on an actor's MeshFilter mesh: welding merges nearby vertices through a bucket
 * grid, smoothing runs hcFilter over a clone, ambient occlusion darkens vertex colors by
 * raycasting the actor's collider, and OffsetVertices and Align shift every vertex.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VoxelToolbox
{
	/// <summary>
	/// Voxel mesh tool.
	/// </summary>
	public class VoxelMeshTool
	{
		/// <summary>
		/// Scratch buffers for BuildMeshData, shared by every instance because they are static;
		/// each call clears them first, so two calls must not overlap, and the built mesh keeps
		/// nothing from them once ToArray has copied the data.
		/// </summary>
		private static List<Vector3> vertices = new List<Vector3> ();
		private static List<Vector3> normals = new List<Vector3> ();
		private static List<Color> colors = new List<Color> ();
		private static List<Vector2> uvs = new List<Vector2> ();
		private static List<int> indices = new List<int> ();

		#region Mesh Editing Methods
	
		/// <summary>
		/// Create the specified mesh and voxel.
		/// </summary>
		/// <param name="mesh">Mesh.</param>
		/// <param name="voxel">Voxel.</param>
		public Mesh Create (Mesh mesh, TVoxel voxel)
		{			
			List<Vector3> v = new List<Vector3> ();
			List<Vector3> n = new List<Vector3> ();
			List<Color> c = new List<Color> ();
			List<Vector2> u = new List<Vector2> ();

			// TranslateVertices moves the voxel's vertices to its grid position and scales them,
			// while normals, colors and UVs are taken from the geometry as they are, so all four
			// lists stay the same length.
			TVoxelGeometry geom = new TVoxelGeometry (voxel);
			v.AddRange (TranslateVertices (geom, voxel.localPosition, voxel.scale));
			n.AddRange (geom.Normals);
			c.AddRange (geom.Colors);
			u.AddRange (geom.UVs);
			
			// Clearing first drops the old triangles, so assigning a vertex array of another size
			// cannot leave indices past its end; everything the mesh held before is discarded,
			// unlike Merge.
			mesh.Clear ();
			mesh.vertices = v.ToArray ();
			mesh.normals = n.ToArray ();
			mesh.colors = c.ToArray ();
			mesh.uv = u.ToArray ();
			// Triangle indices depend only on the vertex count; none of the geometry's own face
			// data is passed on.
			mesh.SetTriangles (Voxelizzer.tools.face.GetIndices (v.Count).ToArray (), 0);
						
			// Normals are recomputed from the triangles and replace those copied from the
			// geometry; this and Optimize run on every call, whereas BuildMeshData makes both
			// depend on options.
			mesh.RecalculateNormals ();
			mesh.Optimize ();

			return mesh;
		}
		
		/// <summary>
		/// Merge the specified mesh and voxel.
		/// </summary>
		/// <param name="mesh">Mesh.</param>
		/// <param name="voxel">Voxel.</param>
		public Mesh Merge (Mesh mesh, TVoxel voxel)
		{				
			List<Vector3> v = new List<Vector3> ();
			List<Vector3> n = new List<Vector3> ();
			List<Color> c = new List<Color> ();
			List<Vector2> u = new List<Vector2> ();
			
			// Existing vertex data is kept as stored, already moved and scaled, and the new
			// voxel's data is appended after it, so the mesh's normals, colors and UVs must each
			// have one entry per vertex for the lists to line up.
			v.AddRange (mesh.vertices);
			n.AddRange (mesh.normals);
			c.AddRange (mesh.colors);
			u.AddRange (mesh.uv);
			
			TVoxelGeometry geom = new TVoxelGeometry (voxel);
			v.AddRange (TranslateVertices (geom, voxel.localPosition, voxel.scale));
			n.AddRange (geom.Normals);
			c.AddRange (geom.Colors);
			u.AddRange (geom.UVs);
			
			mesh.Clear ();
			mesh.vertices = v.ToArray ();
			mesh.normals = n.ToArray ();
			mesh.colors = c.ToArray ();
			mesh.uv = u.ToArray ();
			// The old triangle list is not kept: the indices for the whole mesh are regenerated
			// from the new total, e.g. 24 old vertices plus 24 new ones gives indices for 48.
			mesh.SetTriangles (Voxelizzer.tools.face.GetIndices (v.Count).ToArray (), 0);
			
			mesh.RecalculateNormals ();
			mesh.Optimize ();

			return mesh;
		}
		
		/// <summary>
		/// Builds the mesh.
		/// </summary>
		/// <returns>The mesh.</returns>
		/// <param name="voxels">Voxels.</param>
		public Mesh BuildMeshData (Hash3DMap<TVoxel> voxels)
		{
			// Voxels are added in the order GetValuesAsArray returns them, which fixes the vertex
			// order of the whole mesh.
			TVoxel[] vox = voxels.GetValuesAsArray();
			
			vertices.Clear ();
			normals.Clear ();
			colors.Clear ();
			uvs.Clear ();
			indices.Clear ();
			
			for (int i=0; i<vox.Length; i++) {				
				TVoxelGeometry geom = new TVoxelGeometry (vox [i]);

				// Each voxel is marked Updated while its geometry is gathered, before any mesh
				// exists.
				vox [i].state = VoxelEnums.VoxelState.Updated;

				vertices.AddRange (TranslateVertices (geom, vox [i].localPosition, vox [i].scale));
				normals.AddRange (geom.Normals);
				colors.AddRange (geom.Colors);
				uvs.AddRange (geom.UVs);
			}
			
			// A new Mesh is made on every call, so no earlier mesh is reused or changed here.
			Mesh mesh = new Mesh ();
			mesh.Clear ();
			mesh.vertices = vertices.ToArray ();
			mesh.normals = normals.ToArray ();
			mesh.colors = colors.ToArray ();
			mesh.uv = uvs.ToArray ();
			mesh.SetTriangles (Voxelizzer.tools.face.GetIndices (vertices.Count).ToArray (), 0);
			
			// Unlike Create and Merge, optimising and recomputing normals follow
			// Voxelizzer.options; with recalculateNormalsOnMesh off, the normals copied from the
			// geometry stay in the mesh.
			if (Voxelizzer.options.optimalizeMesh) {
				mesh.Optimize ();
			}

			if (Voxelizzer.options.recalculateNormalsOnMesh) {
				mesh.RecalculateNormals ();
			}

			return mesh;
		}

		#endregion

		#region Mesh Altering Methods

		/// <summary>
		/// Weld mesh's vertices.
		/// </summary>
		/// <param name="actor">Actor.</param>
		/// <param name="threshold">Threshold.</param>
		/// <param name="containerSize">Container size.</param>
		public void WeldMeshVertices (TVoxelActor actor, float threshold, float containerSize)
		{
			// Looks for the MeshFilter on the actor's own object only, whereas SmoothMeshEdges
			// also searches its children.
			WeldMeshVertices (actor.gameObject.GetComponent<MeshFilter> (), threshold, containerSize);
		}

		/// <summary>
		/// Weld mesh's vertices.
		/// </summary>
		/// <param name="mf">Mf.</param>
		/// <param name="threshold">Threshold.</param>
		/// <param name="containerSize">Container size.</param>
		public void WeldMeshVertices (MeshFilter mf, float threshold, float containerSize)
		{
			// Reading mf.mesh gives this filter its own mesh instance if it was shared, so the
			// weld affects only this object.
			Mesh m = mf.mesh;
			//remove vertices (welding)
			Vector3[] verts = m.vertices;
			Color[] partcol = m.colors;
			Vector3[] newverts = new Vector3[verts.Length];
			Color[] newpartcol = new Color[verts.Length];
			// reassign maps each old vertex index to its index among the kept vertices; newverts
			// and newpartcol are filled only up to newVertsCount.
			int[] reassign = new int[verts.Length];
			int newVertsCount = 0;
			// Bounding box of all vertices, used as the origin and extent of the bucket grid.
			Vector3 Min = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 Max = new Vector3 (float.MinValue, float.MinValue, float.MinValue);
			int i, j;

			for (i=0; i<verts.Length; i++) {
				if (verts [i].x < Min.x)
					Min.x = verts [i].x;
				if (verts [i].y < Min.y)
					Min.y = verts [i].y;
				if (verts [i].z < Min.z)
					Min.z = verts [i].z;
				if (verts [i].x > Max.x)
					Max.x = verts [i].x;
				if (verts [i].y > Max.y)
					Max.y = verts [i].y;
				if (verts [i].z > Max.z)
					Max.z = verts [i].z;
			}
			
			// One cell per containerSize step on each axis, plus one so the maximum fits: x from 0
			// to 2.5 with containerSize 1 gives FloorToInt(2.5) + 1 = 3 cells, and a vertex at 2.5
			// lands in cell 2.
			List<int>[,,] container = new List<int>[Mathf.FloorToInt ((Max.x - Min.x) / containerSize) + 1, Mathf.FloorToInt ((Max.y - Min.y) / containerSize) + 1, Mathf.FloorToInt ((Max.z - Min.z) / containerSize) + 1];
			for (i=0; i<verts.Length; i++) {
				int c1 = Mathf.FloorToInt ((verts [i].x - Min.x) / containerSize);
				int c2 = Mathf.FloorToInt ((verts [i].y - Min.y) / containerSize);
				int c3 = Mathf.FloorToInt ((verts [i].z - Min.z) / containerSize);
				if (container [c1, c2, c3] == null)
					container [c1, c2, c3] = new List<int> ();
				// A vertex is compared only with kept vertices in its own cell, so two close
				// vertices on either side of a cell border stay apart; the first kept match wins.
				bool merged = false;
				for (j=0; j<container[c1,c2,c3].Count; j++) {
					Vector3 diff = newverts [container [c1, c2, c3] [j]] - verts [i];
					// threshold is compared with the squared distance: 0.0001 merges vertices
					// closer than 0.01.
					if (Vector3.SqrMagnitude (diff) < threshold) {
						reassign [i] = container [c1, c2, c3] [j];
						merged = true;
						break;
					}
				}
				// An unmatched vertex is kept with its own color; vertices merged into it take the
				// color of the one kept first.
				if (!merged) {
					newverts [newVertsCount] = verts [i];
					newpartcol [newVertsCount] = partcol [i];
					container [c1, c2, c3].Add (newVertsCount);
					reassign [i] = newVertsCount;
					newVertsCount++;
				}
			}
			int[] tris = m.triangles;
			int[] newtris = new int[tris.Length];
			// Every triangle index is redirected through reassign; the triangle count stays the
			// same, and a triangle whose corners merged keeps repeated indices.
			for (i=0; i<tris.Length; i++) {
				newtris [i] = reassign [tris [i]];
			}
			
			// Copies only the kept prefix, so the mesh gets exactly newVertsCount vertices.
			Vector3[] trimVerts = new Vector3[newVertsCount];
			Color[] trimCol = new Color[newVertsCount];
			for (i=0; i<newVertsCount; i++) {
				trimVerts [i] = newverts [i];
				trimCol [i] = newpartcol [i];
			}
						
			// After Clear only positions, colors and triangles are set again; normals are then
			// recomputed, while UVs and other channels are not restored.
			m.Clear ();
			m.vertices = trimVerts;
			m.colors = trimCol;
			m.triangles = newtris;
			
			m.RecalculateNormals ();
			m.Optimize ();
		}
		
		/// <summary>
		/// Smooths the mesh edges.
		/// </summary>
		/// <param name="actor">Actor.</param>
		/// <param name="iterations">Iterations.</param>
		/// <param name="influences">Influences.</param>
		/// <param name="smoothAngle">Smooth angle.</param>
		public void SmoothMeshEdges (TVoxelActor actor, int iterations, float influences, float smoothAngle)
		{
			// Uses the first MeshFilter found on the actor or its children.
			SmoothMeshEdges (actor.gameObject.GetComponentInChildren<MeshFilter> (), iterations, influences, smoothAngle);
		}
		
		/// <summary>
		/// Smooths the mesh edges.
		/// </summary>
		/// <param name="meshfilter">Meshfilter.</param>
		/// <param name="iterations">Iterations.</param>
		/// <param name="influences">Influences.</param>
		/// <param name="smoothAngle">Smooth angle.</param>
		public void SmoothMeshEdges (MeshFilter meshfilter, int iterations, float influences, float smoothAngle)
		{
			// The source mesh is left unchanged and serves as the fixed original positions for
			// every pass; the filter is switched to the clone, which takes the smoothed positions,
			// even when iterations is 0.
			Mesh srcMesh = meshfilter.mesh;

			var tempMesh = CloneMesh (srcMesh);
			meshfilter.mesh = tempMesh;
			
			for (int i=0; i<iterations; i++) {
				// Each pass feeds its output back as the previous positions; influences becomes
				// hcFilter's alpha and smoothAngle its beta, both used as blend weights. Normals
				// are not recomputed here.
				tempMesh.vertices = hcFilter (srcMesh.vertices, tempMesh.vertices, tempMesh.triangles, influences, smoothAngle);
			}			
		}
		
		/// <summary>
		/// Calculates the vertex ambient occlusion.
		/// </summary>
		/// <param name="actor">Actor.</param>
		/// <param name="radius">Radius.</param>
		/// <param name="intensity">Intensity.</param>
		/// <param name="sampleCount">Sample count.</param>
		public void CalculateVertexAmbientOcclusion (TVoxelActor actor, float radius, float intensity, int sampleCount)
		{
			// Works on the actor's own MeshFilter and scales its current vertex colors, so each
			// call compounds with any earlier darkening.
			MeshFilter mf = actor.gameObject.GetComponent<MeshFilter> ();
			Mesh mesh = mf.mesh;
			
			var vertices = mesh.vertices;
			var normals0 = mesh.normals;
			var colors = mesh.colors;
			var meshBounds = actor.gameObject.renderer.bounds;
			meshBounds.Expand (radius);
								
			
			for (int i=0; i<vertices.Length; i++) {
				var v = vertices [i];
				// Vertex and normal are taken to world space, where the rays are cast; the normal
				// is the difference of two transformed points, renormalised, so it follows the
				// object's rotation and scale.
				var wv = actor.gameObject.transform.TransformPoint (v);
				
				var normal = normals0 [i];
				var nv = actor.gameObject.transform.TransformPoint (v + normal);
				var normalLocal = (nv - wv).normalized;
								
				float a = 0.0f;
				// Only the actor's own collider is tested, so occlusion comes from the object
				// itself and not from the rest of the scene.
				var collisions = new[] {actor.gameObject};
				
				for (int j=0; j<sampleCount; j++) {
					// Up is turned by a random rotation of up to 90 degrees about each axis and
					// then rotated so that up maps to the normal, so results differ from call to
					// call.
					var r1 = Quaternion.FromToRotation (Vector3.up, normalLocal) * Quaternion.Euler (
						(UnityEngine.Random.Range (-90.0f, 90.0f)),
                        (UnityEngine.Random.Range(-90.0f, 90.0f)),
                        (UnityEngine.Random.Range(-90.0f, 90.0f))
					) * Vector3.up;
					
					// The ray starts 0.1 units back from the surface point, along r1 mirrored
					// across the surface plane.
					var r2 = Vector3.Reflect (r1, normalLocal);
					
					// Ray normalises its direction, so this scaling leaves the cast unchanged; the
					// cast length is the radius passed to Raycast.
					r1 *= radius / r1.magnitude;
					var ray = new Ray (wv - r2 * 0.1f, r1);
					
					RaycastHit hit = new RaycastHit();
					hit.distance = Mathf.Infinity;
					bool hitCollider = false;
					
					foreach (var c in collisions) {
						RaycastHit newHit;
						if (c.collider.Raycast (ray, out newHit, radius) && newHit.distance < hit.distance) {
							hit = newHit;
							hitCollider = true;
						}
					}
					
					if (hitCollider) {
						// Closer hits occlude more: a hit at a quarter of radius adds 0.75, one at
						// radius adds 0.
						a += Mathf.Clamp01 ((1.0f - hit.distance / radius));
					}
				}
				// With 4 samples, two hits adding 0.5 each and intensity 1, a = 1 - 1 / 4 = 0.75,
				// so the color moves a quarter of the way toward black.
				a = Mathf.Clamp01 (1.0f - a * intensity / sampleCount);
				colors [i] = Color.Lerp (Color.black, colors [i], a);
			}
			// mesh.colors returns a copy, so the darkened array must be assigned back, once, after
			// all vertices.
			mesh.colors = colors;
		}
		
		/// <summary>
		/// Offsets the vertices.
		/// </summary>
		/// <param name="actor">Actor.</param>
		/// <param name="offset">Offset.</param>
		public void OffsetVertices (TVoxelActor actor, Vector3 offset)
		{
			// mesh.vertices returns a copy, so the shifted array must be assigned back for the
			// move to take effect; triangles and colors are untouched.
			Vector3[] v = actor.gameObject.GetComponent<MeshFilter> ().mesh.vertices;
			
			for (int i=0; i<v.Length; i++) {
				v [i] += offset;
			}			
			actor.gameObject.GetComponent<MeshFilter> ().mesh.vertices = v;
		}

		/// <summary>
		/// Align the specified axis and side.
		/// </summary>
		/// <param name="axis">Axis.</param>
		/// <param name="side">Side.</param>
		public void Align (TVoxelActor actor, VoxelEnums.AlignAxis axis, VoxelEnums.AlignSide side)
		{
			Bounds b = actor.gameObject.GetComponent<MeshFilter> ().mesh.bounds;
			
			var min = b.min;
			var max = b.max;
			var center = b.center;
			
			var newCenter = Vector3.zero;
			
			var s = Vector3.zero;
			
			// s is the chosen axis as a unit vector; any other axis value leaves s zero and the
			// offset zero.
			switch (axis) {
			case VoxelEnums.AlignAxis.AxisX:
				s = Vector3.right;
				break;
				
			case VoxelEnums.AlignAxis.AxisY:
				s = Vector3.up;
				break;
				
			case VoxelEnums.AlignAxis.AxisZ:
				s = Vector3.forward;
				break;
			}
			
			// Multiplying by -s zeroes the other two components and negates the chosen one, so the
			// chosen point ends at 0 on that axis: AxisY with Min and bounds min y 2 gives offset
			// (0, -2, 0), putting the bottom at local y 0.
			switch (side) {
			case VoxelEnums.AlignSide.Center:
				// max minus half the size equals the bounds centre.
				newCenter = b.max - (b.size * 0.5f);
				newCenter.x *= -s.x;
				newCenter.y *= -s.y;
				newCenter.z *= -s.z;
				break;
				
			case VoxelEnums.AlignSide.Max:
				newCenter = max;
				newCenter.x *= -s.x;
				newCenter.y *= -s.y;
				newCenter.z *= -s.z;
				break;
				
			case VoxelEnums.AlignSide.Min:
				newCenter = min;		
				newCenter.x *= -s.x;
				newCenter.y *= -s.y;
				newCenter.z *= -s.z;
				break;
			}
		
			OffsetVertices(actor, newCenter);
		}

		#endregion

		#region Utility Methods
		
		/// <summary>
		/// Translates the vertices.
		/// </summary>
		/// <returns>The vertices.</returns>
		/// <param name="geom">Geom.</param>
		/// <param name="pos">Position.</param>
		/// <param name="size">Size.</param>
		private Vector3[] TranslateVertices (TVoxelGeometry geom, Vector3i pos, float size)
		{
			// The voxel position, in voxel units, is added before scaling, so spacing and size
			// scale together: vertex x 0.5, pos.x 3 and size 0.25 give (0.5 + 3) * 0.25 = 0.875.
			var result = new Vector3[geom.Vertices.Length];
			for (int i=0; i<geom.Vertices.Length; i++) {
				result [i].x = (geom.Vertices [i].x + pos.x) * size;
				result [i].y = (geom.Vertices [i].y + pos.y) * size;
				result [i].z = (geom.Vertices [i].z + pos.z) * size;
			}
			return result;
		}
		
		/// <summary>
		/// Moves each vertex to the average of its distinct neighbour positions; neighbours are
		/// found by position, so every copy of a split vertex gets the same average.
		/// </summary>
		private Vector3[] laplacianFilter (Vector3[] sourceVertices, int[] triangleIndices)
		{
			Vector3[] filteredVertices = new Vector3[sourceVertices.Length];
			
			List<Vector3> adjacentVertices = new List<Vector3> ();
			float averageX;
			float averageY;
			float averageZ;
			
			for (int i=0; i<sourceVertices.Length; i++) {
				adjacentVertices = findAdjacentNeighbors (sourceVertices, triangleIndices, sourceVertices [i]);
				if (adjacentVertices.Count != 0) {
					averageX = 0;
					averageY = 0;
					averageZ = 0;
					for (int j=0; j<adjacentVertices.Count; j++) {
						averageX += adjacentVertices [j].x;
						averageY += adjacentVertices [j].y;
						averageZ += adjacentVertices [j].z;
					}
					filteredVertices [i].x = averageX / adjacentVertices.Count;
					filteredVertices [i].y = averageY / adjacentVertices.Count;
					filteredVertices [i].z = averageZ / adjacentVertices.Count;
				}
			}
			
			return filteredVertices;
		}
		
		/// <summary>
		/// Takes the Laplacian average of previousVertex, then pulls each result back by beta times
		/// its own bi plus (1 - beta) times the mean bi of its neighbours.
		/// </summary>
		private Vector3[] hcFilter (Vector3[] sourceVertex, Vector3[] previousVertex, int[] triangleIndices, float alpha, float beta)
		{
			Vector3[] filteredVerts = new Vector3[sourceVertex.Length];
			Vector3[] bi = new Vector3[sourceVertex.Length];
			
			// bi[i] is how far the Laplacian step of the previous positions moved vertex i from the
			// blend of its source and previous positions that alpha weights.
			filteredVerts = laplacianFilter (previousVertex, triangleIndices);
			
			for (int i=0; i<filteredVerts.Length; i++) {
				
				bi [i].x = filteredVerts [i].x - (alpha * sourceVertex [i].x + (1 - alpha) * previousVertex [i].x);
				bi [i].y = filteredVerts [i].y - (alpha * sourceVertex [i].y + (1 - alpha) * previousVertex [i].y);
				bi [i].z = filteredVerts [i].z - (alpha * sourceVertex [i].z + (1 - alpha) * previousVertex [i].z);
				
			}
			
			List<int> adjacetVertex = new List<int> ();
			float sumX = 0;
			float sumY = 0;
			float sumZ = 0;
			
			for (int i=0; i<bi.Length; i++) {
				adjacetVertex.Clear ();
				// Neighbours are indices into bi, one per distinct neighbour position, searched in
				// sourceVertex so the neighbourhood follows the original shape.
				adjacetVertex = findAdjacentNeighborIndexes (sourceVertex, triangleIndices, sourceVertex [i]);
				sumX = 0;
				sumY = 0;
				sumZ = 0;
				
				for (int j=0; j<adjacetVertex.Count; j++) {
					sumX += bi [adjacetVertex [j]].x;
					sumY += bi [adjacetVertex [j]].y;
					sumZ += bi [adjacetVertex [j]].z;
				}
				
				// With beta 0.5, a Laplacian x of 1, bi.x 1 and a neighbour mean of 0.2, x becomes
				// 1 - (0.5 * 1 + 0.5 * 0.2) = 0.4.
				filteredVerts [i].x -= beta * bi [i].x + (1 - beta) / adjacetVertex.Count * sumX;
				filteredVerts [i].y -= beta * bi [i].y + (1 - beta) / adjacetVertex.Count * sumY;
				filteredVerts [i].z -= beta * bi [i].z + (1 - beta) / adjacetVertex.Count * sumZ;
			}			
			
			return filteredVerts;
		}
		
		/// <summary>
		/// Every vertex lying approximately at the given position counts as the centre, so seams
		/// with duplicated vertices are joined; for each triangle holding one of them, the other
		/// two corners are added once per distinct position.
		/// </summary>
		private List<Vector3> findAdjacentNeighbors (Vector3[] sourceVertices, int[] triangleIndices, Vector3 vertex)
		{
			List<Vector3> adjacentVertices = new List<Vector3> ();
			List<int> triangleIndicesDone = new List<int> ();
			for (int i=0; i<sourceVertices.Length; i++) {
				if (Mathf.Approximately (vertex.x, sourceVertices [i].x) && Mathf.Approximately (vertex.y, sourceVertices [i].y) && Mathf.Approximately (vertex.z, sourceVertices [i].z)) {
					
					int firstAdjacentVertex = 0;
					int secondAdjacentVertex = 0;
					bool found = false;					
					for (int j=0; j<triangleIndices.Length; j+=3) {
						// triangleIndicesDone holds the start offsets of triangles already used,
						// so a triangle reached through two coinciding copies is counted once.
						if (!triangleIndicesDone.Contains (j)) {
							firstAdjacentVertex = 0;
							secondAdjacentVertex = 0;
							found = false;
							
							if (i == triangleIndices [j]) {
								firstAdjacentVertex = triangleIndices [j + 1];
								secondAdjacentVertex = triangleIndices [j + 2];
								found = true;
							}
							if (i == triangleIndices [j + 1]) {
								firstAdjacentVertex = triangleIndices [j];
								secondAdjacentVertex = triangleIndices [j + 2];
								found = true;
							}
							if (i == triangleIndices [j + 2]) {
								firstAdjacentVertex = triangleIndices [j];
								secondAdjacentVertex = triangleIndices [j + 1];
								found = true;
							}
							if (found) {								
								triangleIndicesDone.Add (j);
								
								if (!IsVertexFromList (adjacentVertices, sourceVertices [firstAdjacentVertex])) {
									adjacentVertices.Add (sourceVertices [firstAdjacentVertex]);
								}
								if (!IsVertexFromList (adjacentVertices, sourceVertices [secondAdjacentVertex])) {
									adjacentVertices.Add (sourceVertices [secondAdjacentVertex]);
								}
								found = false;
							}
						}
					}
				}
			}
			return adjacentVertices;
		}
		/// <summary>
		/// Same search as findAdjacentNeighbors, but returns, for each distinct neighbour position,
		/// the index of the first vertex met there; adjacentVerts serves only the duplicate check.
		/// </summary>
		private List<int> findAdjacentNeighborIndexes (Vector3[] sourceVertices, int[] triangleIndices, Vector3 vertex)
		{
			List<int> adjacentVertices = new List<int> ();
			List<Vector3> adjacentVerts = new List<Vector3> ();
			List<int> triangleIndicesDone = new List<int> ();
			
			for (int i=0; i<sourceVertices.Length; i++) {
				if (Mathf.Approximately (vertex.x, sourceVertices [i].x) && Mathf.Approximately (vertex.y, sourceVertices [i].y) && Mathf.Approximately (vertex.z, sourceVertices [i].z)) {
					
					int firstAdjacentVertex = 0;
					int secondAdjacentVertex = 0;
					bool found = false;
					
					for (int j=0; j<triangleIndices.Length; j+=3) {
						if (!triangleIndicesDone.Contains (j)) {
							firstAdjacentVertex = 0;
							secondAdjacentVertex = 0;
							found = false;
							
							if (i == triangleIndices [j]) {
								firstAdjacentVertex = triangleIndices [j + 1];
								secondAdjacentVertex = triangleIndices [j + 2];
								found = true;
							}
							if (i == triangleIndices [j + 1]) {
								firstAdjacentVertex = triangleIndices [j];
								secondAdjacentVertex = triangleIndices [j + 2];
								found = true;
							}	
							if (i == triangleIndices [j + 2]) {
								firstAdjacentVertex = triangleIndices [j];
								secondAdjacentVertex = triangleIndices [j + 1];
								found = true;
							}
							if (found) {								
								triangleIndicesDone.Add (j);
								
								if (!IsVertexFromList (adjacentVerts, sourceVertices [firstAdjacentVertex])) {
									adjacentVerts.Add (sourceVertices [firstAdjacentVertex]);
									adjacentVertices.Add (firstAdjacentVertex);
								}
								if (!IsVertexFromList (adjacentVerts, sourceVertices [secondAdjacentVertex])) {
									adjacentVerts.Add (sourceVertices [secondAdjacentVertex]);
									adjacentVertices.Add (secondAdjacentVertex);
								}
								found = false;
							}
						}
					}
					
				}
			}
			
			return adjacentVertices;
		}
		
		/// <summary>
		/// Linear search using Mathf.Approximately on each axis, so positions a tiny relative
		/// distance apart count as equal.
		/// </summary>
		private bool IsVertexFromList (List<Vector3> adjacentV, Vector3 v)
		{
			bool found = false;
			
			foreach (Vector3 vertex in adjacentV) {
				if (Mathf.Approximately (vertex.x, v.x) && Mathf.Approximately (vertex.y, v.y) && Mathf.Approximately (vertex.z, v.z)) {
					found = true;
					break;
				}
			}
			return found;
		}
		
		/// <summary>
		/// Initialiser assignments run in the order written, so vertices exist before the triangles
		/// that index them, and bounds is set after triangles, whose assignment recalculates
		/// bounds, so the clone keeps the source bounds.
		/// </summary>
		private Mesh CloneMesh (Mesh mesh)
		{
			var m = new Mesh {
				vertices = mesh.vertices,
				normals = mesh.normals,
				tangents = mesh.tangents,
				triangles = mesh.triangles,
				uv = mesh.uv,
				uv1 = mesh.uv1,
				uv2 = mesh.uv2,
				bindposes = mesh.bindposes,
				boneWeights = mesh.boneWeights,
				bounds = mesh.bounds,
				colors = mesh.colors,
				name = mesh.name
			};
			return m;
		}

		#endregion	
	}
}
