using UnityEngine;

/// <summary>
/// A native alert cannot be shown here, so the message is logged.
/// </summary>
public static class NTMessageBox
{
    public static void Show(string message)
    {
        Debug.Log(message);
    }
}
