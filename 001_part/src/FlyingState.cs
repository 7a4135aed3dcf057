/// <summary>
/// Flight states, from flying and take-off through landing to crashed.
/// </summary>
public enum FlyingState
{
    Flying,
    TakingOff,
    Landing,
    Landed,
    Crashing, 
    Crashed
}
