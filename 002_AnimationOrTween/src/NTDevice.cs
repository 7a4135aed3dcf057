/// <summary>
/// The power profile of the device: this build runs on desktop hosts, which are High.
/// </summary>
public static class NTDevice
{
    public static PowerProfile PowerProfile
    {
        get { return PowerProfile.High; }
    }
}
