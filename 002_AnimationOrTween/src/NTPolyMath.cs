/*
 * Even-odd ray test in the XZ plane: each edge that spans p's x coordinate and lies on one side of
 * p toggles inside, and y is ignored. Polygons with fewer than three points count as outside.
 */
using UnityEngine;
using System.Collections.Generic;
public static class NTPolyMath
{
    public static bool PointInPolygon(Vector3 p, List<Vector3> poly)
    {
		Vector3 p1, p2;
        bool inside = false;
        if (poly.Count < 3)
        {
            return inside;
        }
        
		Vector3 oldPoint = poly[poly.Count-1];
		for (int i = 0 ; i < poly.Count ; i++) 
		{
			Vector3 newPoint = poly[i];
			if (newPoint.x > oldPoint.x)
			{
				p1 = oldPoint;
				p2 = newPoint;
			}
			else 
			{
				p1 = newPoint;
				p2 = oldPoint; 
			}
			if ((newPoint.x < p.x) == (p.x <= oldPoint.x) && (p.z - p1.z) * (p2.x - p1.x) 
				< (p2.z - p1.z) * (p.x - p1.x)) 
			{
				inside = !inside; 
			} 
			oldPoint = newPoint; 
		} 
		return inside;
    }
}
