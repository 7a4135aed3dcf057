using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NTCurveMath
{
	/// <summary>
	/// Appends Catmull-Rom points for each segment, treating the list as closed so neighbours wrap
	/// around.
	/// </summary>
	public static void GetCurvePoints(List<Vector3> points, int? startIndex, int? endIndex, float segment, ref List<Vector3> rCurvedPoints)
	{
		int nStartIndex = (startIndex.HasValue) ? startIndex.Value : 0;
		// Stops before the last point, so the closing segment is skipped by default.
		int nEndIndex = (endIndex.HasValue) ? endIndex.Value : points.Count - 1;
		Vector3[] newArray = new Vector3[4];

		for (int i = nStartIndex; i < nEndIndex; ++i)
		{
			newArray[0] = points[i - 1 < 0 ? points.Count - 1 : i - 1];
			newArray[1] = points[i];
			newArray[2] = points[(i + 1) % points.Count];
			newArray[3] = points[(i + 2) % points.Count];
			
			float distance = Vector3.Distance(newArray[1], newArray[2]) / 100f;
			// Segment count scales with length: with segment 10 and a 250-unit span, 10*2.5 gives
			// 25 steps; at least 1.
			int segments = (int)(segment * distance);
			if (segments <= 0)
				segments = 1;
			
			// Interpolate runs through all four nodes: only the span from newArray[1] to newArray[2] is
			// kept, its start point on the first span alone.
			int skipStart = (i == nStartIndex) ? 0 : 1;
			var newPoints = Interpolate.NewCatmullRom(newArray, segments, false).Skip(segments + skipStart).Take(segments + 1 - skipStart);
			foreach(Vector3 newPoint in newPoints)
			{
				rCurvedPoints.Add(newPoint);
			}
		}
	}
}
