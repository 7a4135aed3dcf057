using System;
using System.Collections.Generic;
using UnityEngine;

// Interpolate (outside script, not in the project)
public static class Interpolate
{
    public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop) { throw null; }
}
