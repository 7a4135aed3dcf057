// Stand-in for the outside "Interpolate" script: Catmull-Rom spline points through a row of nodes.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
    /// The first node, then `slices` points along each segment up to and including its end node.
    /// Open curves repeat their end nodes as the outer control points; a loop wraps round and closes on the first node.
    public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
    {
        int count = nodes.Length;
        if (count == 0)
        {
            yield break;
        }
        yield return nodes[0];
        int segments = loop ? count : count - 1;
        for (int i = 0; i < segments; i++)
        {
            Vector3 before = nodes[loop ? (i + count - 1) % count : System.Math.Max(i - 1, 0)];
            Vector3 start = nodes[i];
            Vector3 end = nodes[(i + 1) % count];
            Vector3 after = nodes[loop ? (i + 2) % count : System.Math.Min(i + 2, count - 1)];
            for (int step = 1; step <= slices; step++)
            {
                yield return CatmullRom(before, start, end, after, (float)step / slices);
            }
        }
    }

    static Vector3 CatmullRom(Vector3 before, Vector3 start, Vector3 end, Vector3 after, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2f * start + (end - before) * t + (2f * before - 5f * start + 4f * end - after) * t2
            + (3f * start - before - 3f * end + after) * t3);
    }
}
