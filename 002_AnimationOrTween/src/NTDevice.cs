using System;
using System.Collections.Generic;
using UnityEngine;

public static class NTDevice
{
    public static PowerProfile PowerProfile { get { throw null; } }
}
