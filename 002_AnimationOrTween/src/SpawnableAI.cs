/*
 * Moves a spawned object over the navmesh with its NavMeshAgent. Spawn places it, raises OnSpawned
 * and calls Roam, which sends the agent to the subclass's GetDestination at the speed read in
 * Awake. While roaming, Update picks a new destination whenever the path is not complete or the
 * object is near the current one, until StopNavigating or a pause. ReturnToDepot marks it
 * NotSpawned, stops it, moves it back to where it stood at Start and raises OnFinishedRoaming.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(NavMeshAgent))]
[NTExposedClassRequirements("Collider", "RigidBody", "NavMeshAgent")]
[NTExposedClass("Spawnable AI")]
public abstract class SpawnableAI : Spawnable, IPausable {

    public enum SpawnableStatus {
        NotSpawned,
        Roaming,
        NotRoaming
    }
    public  SpawnableStatus     SpawnStatus { get; protected set; }

    protected const          string k_obstacleTag   = "obstacle";
    protected const          string k_untaggedTag   = "Untagged";

    protected NavMeshAgent      m_navmeshagent;
    protected Animation         m_animation;
    protected Vector3           m_originalPosition;
    protected float             m_originalSpeed;
    protected bool              m_paused;

    protected virtual void Awake() {
        m_animation     = GetComponentInChildren<Animation>();
        m_navmeshagent  = GetComponent<NavMeshAgent>();
        // Roam restores this speed each time, undoing any change made while roaming.
        m_originalSpeed = m_navmeshagent.speed;
    }

    protected virtual void Start() {
        m_originalPosition = this.transform.position;
    }

    protected virtual void OnDestory() {

    }

    protected virtual void Update() {

        if (m_paused)
            return;

        switch (SpawnStatus) {

            case SpawnableAI.SpawnableStatus.Roaming:
                if (!m_stopNavigation) {
                    // With a stopping distance of 0.5, a new destination is chosen once within 1.5
                    // units, or at once if the path is partial or invalid.
                    if (m_navmeshagent.pathStatus != NavMeshPathStatus.PathComplete ||
                      Vector3.Distance(transform.position, m_navmeshagent.destination) < (m_navmeshagent.stoppingDistance + 1.0f)) {
                        m_navmeshagent.SetDestination(GetDestination().position);
                    }
                }
                break;
        }
    }

    protected abstract Transform GetDestination();

    public override void Spawn(Vector3 point) {
        transform.position = point;

        if (this.OnSpawned != null)
            this.OnSpawned(this, point);

        Roam();
    }

    public virtual void Roam() {
        m_paused         = false;
        this.SpawnStatus = SpawnableAI.SpawnableStatus.Roaming;
        // The agent is enabled before SetDestination is called, and m_stopNavigation is cleared so
        // Update resumes picking destinations.
        m_navmeshagent.enabled = true;
        m_navmeshagent.SetDestination(GetDestination().position);
        m_navmeshagent.speed   = m_originalSpeed;
        m_stopNavigation       = false;
    }

    public virtual void Pause() {
        m_paused = true;

        if (this.SpawnStatus != SpawnableAI.SpawnableStatus.NotSpawned && m_navmeshagent.hasPath)
            m_navmeshagent.Stop();
    }

    public virtual void Resume() {
        m_paused = false;

        if (this.SpawnStatus != SpawnableAI.SpawnableStatus.NotSpawned && m_navmeshagent.hasPath)
            m_navmeshagent.Resume();
    }

    public void Slow(float factor) {}

    protected bool HitAtScreenCoord(Vector2 point) {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(point.x, point.y, 0));
        // The test uses the collider's axis-aligned world bounds, so a hit can land on empty space
        // inside that box.
        return collider.bounds.IntersectRay(ray);
    }

    public override void StopNavigating() {
        base.StopNavigating();

        if (m_navmeshagent.enabled)
            m_navmeshagent.Stop();
    }

    public override void ReturnToDepot() {
        this.SpawnStatus = SpawnableAI.SpawnableStatus.NotSpawned;
        StopNavigating();
        this.transform.position = m_originalPosition;

        // Raised after the status and position are reset; SpawnWave's handler unsubscribes itself
        // and counts the return.
        if (this.OnFinishedRoaming != null)
            this.OnFinishedRoaming(this);
    }

    protected void PlayAnimation(string animclip, bool randomOffset = true) {
        if (m_animation && !string.IsNullOrEmpty(animclip)) {
            // A clip that is already playing is not restarted; otherwise it may start at a random
            // time between 0 and 1 second, so copies need not animate in step.
            if (!m_animation.IsPlaying(animclip)) {
                if (randomOffset) {
                    m_animation[animclip].time = Random.Range(0.0f, 1.0f);
                }

                m_animation.Play(animclip);
            }
        }
    }
}
