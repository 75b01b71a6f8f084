/*
 * Builds a spatial index over the track mesh and finds the track surface under a point. Init
 * copies the mesh vertices into world space and grows the root TrackBB's XZ rectangle over them.
 * It then splits that root into a quadtree bspDepth levels deep, where each box lists the indices
 * of the vertices inside it. TrackBB can return the deepest box containing a point and the nearest
 * vertex. GetTrackPosition raycasts down onto the Track layer for the surface point and normal,
 * falling back to the last hit. An index-based overload estimates height from four vertices chosen
 * by pairing indices from opposite ends of the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Enumerable = System.Linq.Enumerable;

public class Track : MonoBehaviour
{
	/// <summary>
	/// World-space vertex positions in mesh order; every TrackBB index points into this list.
	/// </summary>
	public List<Vector3> trMeshVertices = new List<Vector3> ();
	internal TrackBB trackBB = new TrackBB ();
	public int bspDepth = 4;
	public GUIStyle labelStyle;
	internal Mesh mesh;
	internal MeshCollider meshCollider;
	private int currentNearIndex = -1;
	public GameObject trackMesh;
	public GameObject trackCeelingMesh;
	TrackBB ftbb;

	void Init ()
	{
		mesh = trackMesh.GetComponent<MeshFilter> ().mesh;
		meshCollider = trackMesh.GetComponent<MeshCollider> ();
		trackBB.meshTransform = transform;
		trackBB.track = this;

		// The root box receives every index in order, so its indices list is 0..n-1.
		int vi = 0;
		foreach (Vector3 v  in mesh.vertices) {
			Vector3 vert = transform.TransformPoint (v);
			trMeshVertices.Add (vert);
			Vector2 vert2 = new Vector2 (vert.x, vert.z);
			// Only x and z go into the bounds; the quadtree ignores height.
			trackBB.UpdateBounds (vert2, vi);
			vi++;
		}

		// Children are built only after all vertices are added, because the split uses the final
		// root rectangle.
		trackBB.UpdateChildren (bspDepth);
	}

	void OnGUI ()
	{
	}

	void Start ()
	{
		Init ();
	}

	void Update ()
	{
	}
	
}

internal class TrackBB
{
	public Track track;
	/// <summary>
	/// Starts as a zero-size rectangle at the origin, so the root bounds always include (0, 0) in
	/// XZ.
	/// </summary>
	public Rect rect = new Rect ();
	public List<int> indices = new List<int> ();
	public List<float> distances = new List<float> ();
	public Transform meshTransform;
	public bool hasCh;
	public TrackBB cbbTopLeft;
	public TrackBB cbbTopRight;
	public TrackBB cbbBottLeft;
	public TrackBB cbbBottRight;
	public int depth;
	public TrackBB parentBB;

	/// <summary>
	/// Stays straight up until the first raycast hit, then holds the normal of the last hit.
	/// </summary>
	internal Vector3 trackNormal = new Vector3 (0f, 1f, 0f); 
	/// <summary>
	/// Last raycast hit point, returned when a later raycast misses; zero before any hit.
	/// </summary>
	private Vector3 trackPos = new Vector3 ();

	public void Draw (Color col)
	{
	}

	public void UpdateBounds (Vector2 p, int index)
	{
		// Grows the rectangle to include p, keeping the opposite edge in place; rect x 0 width 4
		// with p.x -2 becomes x -2 width 6. The index is always added.
		if (p.x < rect.x) {
			rect.width += rect.x - p.x;
			rect.x = p.x;
		}
		if (p.x > rect.xMax) {
			rect.width = p.x - rect.x;
		}
		if (p.y < rect.y) {
			rect.height += rect.y - p.y;
			rect.y = p.y;
		}
		if (p.y > rect.yMax) {
			rect.height = p.y - rect.y;
		}
		indices.Add (index);
	}

	public TrackBB Find (Vector3 p, bool requireVertice)
	{
		return Find (new Vector2 (p.x, p.z), requireVertice);
	}

	/// <summary>
	/// Returns the first child containing p, searched depth-first in top-left, top-right,
	/// bottom-left, bottom-right order, or else this box. Returns null when p lies outside, or when
	/// requireVertice is set and the box has no vertices.
	/// </summary>
	public TrackBB Find (Vector2 p, bool requireVertice)
	{
		TrackBB obj = null;
		bool indOk = true;
		if (requireVertice)
			indOk = indices.Count > 0;
		if (indOk && Contains (p)) {
			obj = this;
			if (hasCh) {
				obj = cbbTopLeft.Find (p, requireVertice);
				if (obj == null)
					obj = cbbTopRight.Find (p, requireVertice);
				if (obj == null)
					obj = cbbBottLeft.Find (p, requireVertice);
				if (obj == null)
					obj = cbbBottRight.Find (p, requireVertice);
				
			}
			// Reached when every child returned null, e.g. all children hold no vertices while
			// requireVertice is set.
			if (obj == null)
				obj = this;
			
		
		}
		return obj;
	}

	public bool Contains (Vector3 p)
	{
		Vector2 pos = new Vector2 (p.x, p.z);
		return rect.Contains (pos);
	}

	public bool Contains (Vector2 p)
	{	
		return rect.Contains (p);
	}

	/// <summary>
	/// Adds the index only when the vertex's XZ lies in this rectangle. Rect.Contains excludes the
	/// max edges, so a vertex on a shared edge goes to one child only.
	/// </summary>
	public void UpdateVertice (Vector3 pos, int index)
	{
		if (Contains (pos)) {
			indices.Add (index);
		}
	}

	public void UpdateChildren (int totalDepth)
	{	
		UpdateChildren (totalDepth, 0);
	}

	void UpdateChildren (int totalDepth, int curDepth)
	{	
		depth = curDepth;
		// Splits into four equal quarters; the "top" children cover the lower-y (lower world z)
		// half of the rectangle.
		if (totalDepth > curDepth) {
			cbbTopLeft = new TrackBB ();
			cbbTopLeft.track = track;
			cbbTopLeft.meshTransform = meshTransform;
			cbbTopLeft.depth = curDepth + 1;
			cbbTopLeft.parentBB = this;
			cbbTopLeft.rect = new Rect (rect.x, rect.y, rect.width * 0.5f, rect.height * 0.5f);
			cbbTopRight = new TrackBB ();
			cbbTopRight.track = track;
			cbbTopRight.meshTransform = meshTransform;
			cbbTopRight.depth = cbbTopLeft.depth;
			cbbTopRight.parentBB = this;
			cbbTopRight.rect = new Rect (rect.x + rect.width * 0.5f, rect.y, rect.width * 0.5f, rect.height * 0.5f);
			cbbBottLeft = new TrackBB ();
			cbbBottLeft.track = track;
			cbbBottLeft.meshTransform = meshTransform;
			cbbBottLeft.depth = cbbTopLeft.depth;
			cbbBottLeft.parentBB = this;
			cbbBottLeft.rect = new Rect (rect.x, rect.y + rect.height * 0.5f, rect.width * 0.5f, rect.height * 0.5f);
			cbbBottRight = new TrackBB ();
			cbbBottRight.track = track;
			cbbBottRight.meshTransform = meshTransform;
			cbbBottRight.parentBB = this;
			cbbBottRight.depth = cbbTopLeft.depth;
			cbbBottRight.rect = new Rect (rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, rect.width * 0.5f, rect.height * 0.5f);
			
			// Each child scans the full vertex list rather than the parent's indices, so the build
			// work grows with vertices times boxes.
			int vi = 0;
			foreach (Vector3 vertice  in track.trMeshVertices) {
				
				cbbTopLeft.UpdateVertice (vertice, vi);
				cbbTopRight.UpdateVertice (vertice, vi);
				cbbBottLeft.UpdateVertice (vertice, vi);
				cbbBottRight.UpdateVertice (vertice, vi);
				
				vi++;
			}
	
			// Set before recursing; boxes at totalDepth keep hasCh false and are leaves.
			hasCh = true;
	
			int nd = curDepth + 1;
			cbbTopLeft.UpdateChildren (totalDepth, nd);
			cbbTopRight.UpdateChildren (totalDepth, nd);
			cbbBottLeft.UpdateChildren (totalDepth, nd);
			cbbBottRight.UpdateChildren (totalDepth, nd);
	
	
		}
		
	}

	public int FindNearIndex (Vector3 pos)
	{
		return FindNearIndex (new Vector2 (pos.x, pos.z));
	}

	int FindNearIndex (Vector2 pos)
	{	
		return FindNearIndex (pos, this);
	}
	
	/// <summary>
	/// With trbb null, the search starts from the deepest box that holds a vertex; otherwise only
	/// trbb's own indices are scanned. Returns -1 when there is no box or no index.
	/// </summary>
	int FindNearIndex (Vector2 pos, TrackBB trbb)
	{
		int ind = -1;
		// Vertices a million units or more away are never chosen.
		float mind = 1000000f;
		TrackBB tbb = trbb;
		if (trbb == null) {
			tbb = Find (pos, true);
		}
		if (tbb != null) {
			foreach (int i  in tbb.indices) {	
				Vector3 vertice = tbb.track.trMeshVertices [i];
				Vector2 vert = new Vector2 (vertice.x, vertice.z);
				float d = Vector2.Distance (pos, vert);
				
				if (d < mind) {
					mind = d;
					ind = i;
				}
			
			}
		
			// The nearest vertex may lie just across the box edge, so the parent's own list is
			// checked too. This goes up only one level, because the parent is scanned with trbb
			// set.
			if (trbb == null && tbb.parentBB != null) {
				
				int pind = tbb.parentBB.FindNearIndex (pos, tbb.parentBB);
				Vector3 vv = tbb.track.trMeshVertices [pind];
				Vector2 v2 = new Vector2 (vv.x, vv.z);
				float d = Vector2.Distance (pos, v2);
				if (d < mind) {
					ind = pind;
				}
			}
		
		}
		return ind;
	}

	internal struct FSInd
	{
		public int i1;
		public int i2;
		
		public FSInd (int ti1, int ti2)
		{
			i1 = ti1;
			i2 = ti2;
		}
		
	}
	
	/// <summary>
	/// Pairs an index with its mirror across this box's list. With Count 10 (center 5), tind 2
	/// gives (2, 6) and tind 7 gives (1, 7). A result that hits the center or -1, e.g. tind 5 or 9,
	/// becomes (4, 5).
	/// </summary>
	internal FSInd GetFSIndex (int tind)
	{
		int center = indices.Count / 2;
		int ind1 = tind;
		int ind2;
		if (tind > center) {
			ind1 = indices.Count - tind - 2;
			ind2 = tind;
		} else {
		
			ind2 = indices.Count - tind - 2;
		}
		if (ind1 == center) {
			ind1 = center - 1;
			ind2 = center;
		}
		if (ind1 == -1) {
			ind1 = center + ind1;
			ind2 = center;
		}
		return new FSInd (ind1, ind2);
	}
	
	/// <summary>
	/// Estimates height at pos from four corners. Each weight is 2 minus the corner's XZ distance
	/// to pos divided by its distance to the midpoint of p0 and p2. The weighted heights are then
	/// divided by 4, so at the midpoint of a square every weight is 1 and y is the plain average.
	/// </summary>
	public Vector3 GetPolyPosition (
	                               Vector3 p0,
		                           Vector3 p1,
		                           Vector3 p2,
		                           Vector3 p3, 
		                           Vector3 pos)
	                               
	{
		Vector2 p = new Vector2 (pos.x, pos.z);
		Vector2 pp0 = new Vector2 (p0.x, p0.z);
		Vector2 pp1 = new Vector2 (p1.x, p1.z);
		Vector2 pp2 = new Vector2 (p2.x, p2.z);
		Vector2 pp3 = new Vector2 (p3.x, p3.z);
		
		Vector2 center = Misc.Interpolate (pp0, pp2, 0.5f);
		
		
		float dc0 = Vector2.Distance (pp0, center);
		float dc1 = Vector2.Distance (pp1, center);
		float dc2 = Vector2.Distance (pp2, center);
		float dc3 = Vector2.Distance (pp3, center);
		
		float d0 = Vector2.Distance(p, pp0);
		float d1 = Vector2.Distance(p, pp1);
		float d2 = Vector2.Distance(p, pp2);
		float d3 = Vector2.Distance(p, pp3);
		
		float r0 = 2f - d0 / dc0;
		float r1 = 2f - d1 / dc1;
		float r2 = 2f - d2 / dc2;
		float r3 = 2f - d3 / dc3;
 		
		float y = p0.y * r0 + p1.y * r1 + p2.y * r2 + p3.y * r3;
		y = y / 4f;
		
		Vector3 pr = new Vector3 (pos.x, y, pos.z);
		
		return pr;
	}

	public Vector3 GetTrackPosition (Vector3 pos)
	{
		Vector3 p0 = pos;
		// The ray starts at height 100 and looks down 2000 units, hitting only the layer named
		// Track; surfaces above 100 are not found.
		p0.y = 100f;
		Ray ray = new Ray (p0, new Vector3 (0f, -1f, 0f));
		RaycastHit rh;
		
		Vector3 retval = pos;
		if (Physics.Raycast (ray, out rh, 2000f, 1 << LayerMask.NameToLayer ("Track"))) {
			trackNormal = rh.normal;
			trackPos = rh.point;
			retval = rh.point;
		} else {
			
			// On a miss the last hit point is returned, so its x and z can differ from pos, and
			// trackNormal keeps its last value.
			retval = trackPos;
			
		}
		return retval;
	}

	public Vector3 GetTrackPosition (Vector3 pos, int tind)
	{
		FSInd fsInd = GetFSIndex (tind);
		
		int polyInd1 = fsInd.i1;
		int polyInd2 = fsInd.i2;
		
		Vector3 f1 = track.trMeshVertices [polyInd1];
		Vector3 f2 = track.trMeshVertices [polyInd2];
		
		
		Vector2 pf1 = new Vector2 (f1.x, f1.z);
		Vector2 pf2 = new Vector2 (f2.x, f2.z);
		
		Vector2 evpos = new Vector2 (pos.x, pos.z);
		
		// The sign of this angle difference says which side of the pair f1, f2 pos lies on. It
		// decides whether the neighbouring pair is taken before or after it.
		float ang2 = Mathf.Atan2 (evpos.y - pf2.y, evpos.x - pf2.x) - Mathf.Atan2 (evpos.y - pf1.y, evpos.x - pf1.x);
		
		int pind0;
		int pind3;
		int pind2;
		int pind1;
		
		if (ang2 > 0f) {
			pind2 = polyInd1;
			pind3 = polyInd2;
			
			FSInd fss = GetFSIndex(polyInd1 - 1);
			pind1 = fss.i1;
			pind0 = fss.i2;
		} else {
			pind0 = polyInd1;
			pind1 = polyInd2;
			
			// At the center pair, the following pair wraps around to index 0.
			if (pind1 == indices.Count / 2) {
				FSInd fss = GetFSIndex(0);
				pind2 = fss.i1;
				pind3 = fss.i2;
			} else {
				FSInd fss = GetFSIndex(polyInd1 + 1);
				pind2 = fss.i1;
				pind3 = fss.i2;
			}
		}
		
		// Corners are passed as pind0, pind1, pind3, pind2, so GetPolyPosition's midpoint lies
		// between pind0 and pind3.
		return GetPolyPosition (track.trMeshVertices [pind0],
								track.trMeshVertices [pind1],
								track.trMeshVertices [pind3],
								track.trMeshVertices [pind2], 
								pos);

		
	}
}
