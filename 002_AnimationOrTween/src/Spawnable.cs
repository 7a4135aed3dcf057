/*
 * Base for objects a wave places at a point. Subclasses implement Spawn and raise OnSpawned and
 * OnFinishedRoaming, while StopNavigating only sets a flag that subclasses read.
 */
using UnityEngine;

public abstract class Spawnable : MonoBehaviour {
    protected bool      m_stopNavigation;

    [System.NonSerialized]
    public int          SpawnIndex;

    public System.Action<Spawnable, Vector3> OnSpawned;
    public System.Action<Spawnable> OnFinishedRoaming;

    public abstract void Spawn(Vector3 point);

    public virtual void StopNavigating() {
        m_stopNavigation = true;
    }

    public virtual void ReturnToDepot() {}
}
