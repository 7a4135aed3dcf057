using UnityEngine;

/// <summary>
/// This is the interface each killable wave enemy and tower must implement to be removable
/// </summary>
public interface IKillable
{
    /// <summary>
    /// Removal has two steps: StartDying, then Kill, each given a deathId.
    /// </summary>
    void StartDying(string deathId);
    bool Kill(string deathId);
    void Influence(Vector3 influence);
}
