/// <summary>
/// Day or night setting for the time of day.
/// </summary>
public enum TimeOfDayState 
{
    Day,
    Night
}
