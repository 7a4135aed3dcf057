using UnityEngine;
using System.Collections.Generic;
public static class NTPolyMath
{
    /// <summary>
    /// Even-odd crossing test on the XZ plane; Y is ignored.
    /// </summary>
    public static bool PointInPolygon(Vector3 p, List<Vector3> poly)
    {
		Vector3 p1, p2;
        bool inside = false;
        // Fewer than three points cannot enclose an area, so the result is false.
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
			// Coordinates are truncated to long, so the test works on whole units; fractional
			// positions near an edge may flip.
			if ((newPoint.x < p.x) == (p.x <= oldPoint.x) && ((long)p.z - (long)p1.z) * (long)(p2.x - p1.x) 
				< ((long)p2.z - (long)p1.z) * (long)(p.x - p1.x)) 
			{
				inside = !inside; 
			} 
			oldPoint = newPoint; 
		} 
		return inside;
    }
}
