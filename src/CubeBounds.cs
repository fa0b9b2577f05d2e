/*
 * Keeps a box as Unity Bounds, expands it into eight corners, rotates and moves them into an
 * oriented box and splits its six faces into twelve triangles for segment hit tests, debug lines
 * and screen rectangles. UpdateBounds or SetBounds must run first, because GetScreenRect,
 * DrawBounds and LineIntersectBox read only the transformed corners and triangles, which start as
 * zero vectors. RotateAxes turns the stored local axes, and the next TransformOOBB applies the box
 * rotation to them to give up and forward.
 */
using UnityEngine;

public class CubeBounds  {	
	public float 	radius;
	public Bounds 	bounds;
	public Vector3	forward;
	public Vector3	up;
	public Vector3 	rotatedForward;
	public Vector3	rotatedUp;
	
	Vector3[]		aabb = new Vector3[8];
	Vector3[]		oobb = new Vector3[8];
	Vector3[,] 		oobbTris = new Vector3[3,12];
	
	public CubeBounds() {
		bounds 			= new Bounds();
		this.up 	= this.rotatedUp		= Vector3.up;
		this.forward = this.rotatedForward = Vector3.forward;
	}

	public CubeBounds (Bounds bounds) : this() {
		this.bounds = bounds;
	}

	/// <summary>
	/// Screen-space rectangle enclosing the box corners, with y measured from the top of the screen.
	/// </summary>
	/// <returns>The screen rect.</returns>
	public Rect GetScreenRect() { 
		float minx = float.MaxValue;
		float miny = float.MaxValue;
		float maxx = float.MinValue;
		float maxy = float.MinValue;
		
		for( int i = 0; i < 8; i++ ) {
			Vector3 pt = Camera.main.WorldToScreenPoint(oobb[i]);
			if( minx > pt.x ) minx = pt.x;
			if( maxx < pt.x ) maxx = pt.x;
			if( miny > pt.y ) miny = pt.y;
			if( maxy < pt.y ) maxy = pt.y;
		}
		// Screen y grows upward, so the top edge is Screen.height minus the highest corner.
		return new Rect(minx, Screen.height - maxy, maxx - minx, maxy - miny);
	}
	
	/// <summary>
	/// Shrinks each side to the fraction pc of its length about the same centre. For a side of 10
	/// and pc 0.8, each end moves in by 10*0.2/2 = 1, giving min -4 and max 4. A pc above 1 grows
	/// the box.
	/// </summary>
	public void Scale (float pc) {
		Vector3 scale = bounds.max - bounds.min;
		scale *= (1f-pc);
		scale /= 2f;
		bounds.max-=scale;
		bounds.min+=scale;
	}
	
	public void SetBounds (float size) {
		this.bounds.SetMinMax(new Vector3(-size/2,-size/2,-size/2), new Vector3(size/2,size/2,size/2));
		this.UpdateBounds(Vector3.zero, Quaternion.identity);
		this.TransformOOBB (Vector3.zero, Quaternion.identity);
	}
	
	public void UpdateBounds (Vector3 position, Quaternion rotation) {
		// Half the diagonal, so a sphere of this radius around the centre holds the box; a cube of
		// side 2 gives about 1.73.
		radius = (bounds.max - bounds.min).magnitude/2f;
		// Corners 0 to 3 lie on the min-z face and 4 to 7 repeat the same x,y pattern on the max-z
		// face, so corner i+4 sits opposite corner i.
		aabb[0].x = bounds.min.x; aabb[0].y = bounds.min.y; aabb[0].z = bounds.min.z;
		aabb[1].x = bounds.min.x; aabb[1].y = bounds.max.y; aabb[1].z = bounds.min.z;
		aabb[2].x = bounds.max.x; aabb[2].y = bounds.max.y; aabb[2].z = bounds.min.z;
		aabb[3].x = bounds.max.x; aabb[3].y = bounds.min.y; aabb[3].z = bounds.min.z;
		aabb[4].x = bounds.min.x; aabb[4].y = bounds.min.y; aabb[4].z = bounds.max.z;
		aabb[5].x = bounds.min.x; aabb[5].y = bounds.max.y; aabb[5].z = bounds.max.z;
		aabb[6].x = bounds.max.x; aabb[6].y = bounds.max.y; aabb[6].z = bounds.max.z;
		aabb[7].x = bounds.max.x; aabb[7].y = bounds.min.y; aabb[7].z = bounds.max.z;
		TransformOOBB(position, rotation);
	}	
	
	public void TransformOOBB(Vector3 position, Quaternion rotation) {
		for( int i = 0; i < 8; i++ ) 
			oobb[i] = rotation * aabb[i] + position;
		
		// Column i holds the three vertices of triangle i, two per face: min z, min x, max x, max
		// z, max y, then min y.
		oobbTris[0, 0] = oobb[0]; oobbTris[1, 0] = oobb[1]; oobbTris[2, 0] = oobb[2];
		oobbTris[0, 1] = oobb[0]; oobbTris[1, 1] = oobb[2]; oobbTris[2, 1] = oobb[3];
		oobbTris[0, 2] = oobb[4]; oobbTris[1, 2] = oobb[5]; oobbTris[2, 2] = oobb[1];
		oobbTris[0, 3] = oobb[4]; oobbTris[1, 3] = oobb[1]; oobbTris[2, 3] = oobb[0];
		oobbTris[0, 4] = oobb[3]; oobbTris[1, 4] = oobb[2]; oobbTris[2, 4] = oobb[6];
		oobbTris[0, 5] = oobb[3]; oobbTris[1, 5] = oobb[6]; oobbTris[2, 5] = oobb[7];
		oobbTris[0, 6] = oobb[7]; oobbTris[1, 6] = oobb[6]; oobbTris[2, 6] = oobb[5];
		oobbTris[0, 7] = oobb[7]; oobbTris[1, 7] = oobb[5]; oobbTris[2, 7] = oobb[4];
		oobbTris[0, 8] = oobb[1]; oobbTris[1, 8] = oobb[5]; oobbTris[2, 8] = oobb[6];
		oobbTris[0, 9] = oobb[1]; oobbTris[1, 9] = oobb[6]; oobbTris[2, 9] = oobb[2];
		oobbTris[0,10] = oobb[4]; oobbTris[1,10] = oobb[0]; oobbTris[2,10] = oobb[3];
		oobbTris[0,11] = oobb[4]; oobbTris[1,11] = oobb[3]; oobbTris[2,11] = oobb[7];

		// The stored local axes are rotated afresh each call, so rotations do not pile up.
		this.up 		= rotation * rotatedUp;
		this.forward 	= rotation * rotatedForward;
	}
	
	/// <summary>
	/// Changes only the local axes; up and forward follow at the next TransformOOBB.
	/// </summary>
	public  void RotateAxes (float angle, Vector3 axis) {
		Quaternion rot = Quaternion.AngleAxis(angle, axis);

		this.rotatedUp 		= rot * rotatedUp;
		this.rotatedForward = rot * rotatedForward;
	}
	
	public  void DrawBounds() {
		Color color = Color.blue;
		// Debug.DrawLine with no duration draws for a single frame, so this must be called every
		// frame to stay visible.
		Debug.DrawLine(oobb[0],oobb[1],color);//( 0, 1) 
		Debug.DrawLine(oobb[1],oobb[2],color);//( 1, 2) 
		Debug.DrawLine(oobb[2],oobb[3],color);//( 2, 3) 
		Debug.DrawLine(oobb[3],oobb[0],color);//( 3, 0) 
		Debug.DrawLine(oobb[0],oobb[4],color);//( 0, 4) 
		Debug.DrawLine(oobb[1],oobb[5],color);//( 1, 5)
		Debug.DrawLine(oobb[2],oobb[6],color);//( 2, 6) 
		Debug.DrawLine(oobb[3],oobb[7],color);//( 3, 7) 
		Debug.DrawLine(oobb[4],oobb[5],color);//( 4, 5) 
		Debug.DrawLine(oobb[5],oobb[6],color);//( 5, 6) 
		Debug.DrawLine(oobb[6],oobb[7],color);//( 6, 7) 
		Debug.DrawLine(oobb[7],oobb[4],color);//( 7, 4) 
	}
	
	/// <summary>
	/// Returns at the first triangle hit in index order, with that triangle's normal, not the hit
	/// nearest to start.
	/// </summary>
	public bool LineIntersectBox (Vector3 start, Vector3 end, out Vector3 normal) {
		for( int i = 0; i < 12; i++ ) {
			points[0] = oobbTris[0, i];
			points[1] = oobbTris[1, i];
			points[2] = oobbTris[2, i];
			if (LineIntersectsTri( ref start, ref end, points, out normal))
				return true;
		}
		normal = Vector3.zero;
		return false;
	}
	
	/// <summary>
	/// Scratch buffer reused by LineIntersectBox for each triangle.
	/// </summary>
	Vector3[] points = new Vector3[3];

	internal bool LineIntersectsTri(  ref Vector3 start, ref Vector3 end, Vector3[] points, out Vector3 normal) {
		Vector3 edge1 = points[2] - points[0];
		Vector3 edge2 = points[1] - points[0];
		
		Vector3 D= points[0];
		normal = Vector3.Cross( edge2, edge1 ).normalized;
		
		
		Vector3 GS = start-D;
		// k0 is the signed distance of start from the triangle's plane.
		float k0 = Vector3.Dot(GS,normal);
		
		Vector3 SG = start - end;
		float k1= Vector3.Dot(SG,normal);
		
		// k1 > 0 only when the segment moves against the normal, so a hit counts only from the
		// side the normal faces.
		if(k1>0){        
			// Fraction of the way from start to end where the plane is crossed; k0 = 2 and k1 = 4
			// give 0.5, the midpoint. Ends touching the plane are excluded.
			float lambda = k0/k1;
			if( lambda > 0 && lambda < 1) {                
				
				Vector3 GCp = SG*lambda; 
				Vector3 Cp = start-GCp; //the intsectionpoint of the half line on the plane            
				Vector3 TCp = Cp - D;
				
				float d00 = Vector3.Dot(edge2,edge2); 
				float d01 = Vector3.Dot(edge2,edge1);
				float d11 = Vector3.Dot(edge1,edge1); 
				
				float d20 = Vector3.Dot(edge2, TCp); 
				float d21 = Vector3.Dot(edge1, TCp);           
				
				float tmp = 1/(d00*d11-d01*d01);
				
				// r and t are barycentric weights along edge2 and edge1; strict comparisons reject
				// points exactly on an edge.
				float r = (d11*d20-d01*d21)*tmp;      
				float t = (d00*d21-d01*d20)*tmp;                  
				
				return r > 0 && t > 0 && r + t < 1;
			}
		} 					
		
		return false;
	}
	
	
	
	
}
