/*
 * Times the spawning of a wave. StartWave sets a start time WaveDelay seconds ahead. Update then
 * calls the subclass's Spawn on the first frame past it and again after each SpawnDelay, until
 * EndWave clears the start time. Spawnables report back through OnFinishedRoaming, which counts
 * returns.
 */
using UnityEngine;

[NTExposedClass("Spawn Wave")]
[AddComponentMenu("ElnoTec/Spawning/Spawn Wave")]
public abstract class SpawnWave : MonoBehaviour, IPausable {
    public SpawnController SpawnController  { get; set; }
    public int AmountReturned               { get; protected set; }

    public float PercentageReturned {
        get {
            // 2 of 4 returned gives 0.5; with no spawnables, the float division 0/0 gives NaN.
            return (float)AmountReturned / (float)GetAmountOfSpawnables();
        }
    }

    [NTExposedProperty("Time between spawns (this is just to avoid starting collisions)")]
    public float SpawnDelay   = 0.5f;

    [NTExposedProperty("Time before start")]
    public float WaveDelay = 0.0f;

    public System.Action<SpawnWave> OnFinshedWave;
    public System.Action<SpawnWave> OnSpawnableReturned;

    private bool m_paused;
    private float? m_startTime;
    private float m_timeTillSpawn;

    protected virtual void Start() {}

    protected virtual void Update() {
    
        if (m_paused) {

            // Each paused frame pushes the start time forward, so only unpaused time counts toward
            // WaveDelay. A 2 s delay with 1 s of pause starts 3 s after StartWave.
            if (m_startTime.HasValue)
                m_startTime += Time.deltaTime;

            return;
        }

        if (!m_startTime.HasValue || Time.time < m_startTime)
            return;

        if (Time.time > m_timeTillSpawn) {
            Spawn();
            m_timeTillSpawn = Time.time + SpawnDelay;
        }
    }

    protected abstract void Spawn();
    protected abstract int GetAmountOfSpawnables();

    public virtual void StartWave() {
        m_startTime = Time.time + WaveDelay;
        AmountReturned  = 0;
        // Zero lies in the past, so the first spawn happens on the first frame after the start
        // time.
        m_timeTillSpawn = 0.0f;
    }

    public virtual void EndWave() {
        m_startTime = null;
    }

    protected void OnFinishedRoaming(Spawnable spawnable) {
        spawnable.OnFinishedRoaming -= OnFinishedRoaming;
        AmountReturned++;
        OnSpawnableReturned(this);
    }

    public void Resume() {
        m_paused = false;
    }

    public void Pause() {
        m_paused = true;
    }

    public void Slow(float factor) {}
}
