/// <summary>
/// Serializable list of input gestures: click, double click, held, released.
/// </summary>
[System.Serializable]
public enum InputType
{
    Click,
    DoubleClick,
    Held,
    HeldRelease
}
