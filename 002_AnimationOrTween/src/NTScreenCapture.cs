/*
 * Holds screenshot settings (a per-second Rate, a Location and a start flag) beside private timer,
 * frame and shot counters.
 */
using UnityEngine;

public class NTScreenCapture : MonoBehaviour
{
    const string k_extension = ".png";

    float? m_timer;
    int m_frame = 0;
    int m_shot = 0;
    bool m_started = false;
    float m_interval = 0f;

    // How many screenshots per second
    public int Rate = 2;
    public string Location;
    public bool StartOnAwake;
}
