using System;
using System.Collections.Generic;
using UnityEngine;

public static class NTMessageBox
{
    public static void Show(string message) { }
}
