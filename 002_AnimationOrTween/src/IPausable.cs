using UnityEngine;

public interface IPausable
{
    /// <summary>
    /// Pause and Slow are separate calls. This interface does not say whether Resume clears a slow.
    /// </summary>
    void Pause(); // Totally pauses
    void Resume(); // Resumes from pause
    void Slow(float factor); // Slows update by a factor
}
