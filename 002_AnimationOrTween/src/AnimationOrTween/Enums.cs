// Tracking Libraries
public enum OutputType
{
    /// <summary>
    /// Values are fixed explicitly at 0, 1 and 2, so stored or cast integers keep their meaning if
    /// members move.
    /// </summary>
    Info = 0,
    Warning = 1,
    Error = 2
}

public enum GamePadInputType
{
    /// <summary>
    /// Only A is numbered; the rest count up from it (B is 1, RightAnalog is 15), so inserting a
    /// member shifts every later value.
    /// </summary>
    A = 0,
    B,
    X,
    Y,
    Back,
    Start,
    RightTrigger,
    LeftTrigger,
    RightShoulder,
    LeftShoulder,
    DPadRight,
    DPadLeft,
    DPadUp,
    DPadDown,
    LeftAnalog,
    RightAnalog,
};

public enum GamePadType
{
    None,
    Unknown,
    XBox360,
    PS3,
    MotionJoy,
    Broadcom,
    Nyko,
};

public enum PowerProfile
{
    Undefined,
    Low,
    Medium,
    High,
};

namespace AnimationOrTween
{
    public enum Direction
    {
        /// <summary>
        /// Signed values: casting Forward or Reverse to int gives +1 or -1, the sign of the
        /// direction, with Toggle as 0.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay,
    }
    public enum DisableCondition
    {
        /// <summary>
        /// These values match Direction's: -1 for reverse and 1 for forward, so the two enums
        /// compare equal as ints.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}

public enum CaptureMethod{
    AppCapture_Asynch,
    AppCapture_Synch,
    ReadPixels_Asynch,
    ReadPixels_Synch,
    RenderToTex_Asynch,
    RenderToTex_Synch,
}

namespace SimpleJSON
{
    public enum JSONBinaryTag
    {
         /// <summary>
         /// Numbering starts at 1, so a default (zero) value matches no tag.
         /// </summary>
         Array         = 1,
         Class         = 2,
         Value         = 3,
         IntValue      = 4,
         DoubleValue   = 5,
         BoolValue     = 6,
         FloatValue    = 7,
    }
}
