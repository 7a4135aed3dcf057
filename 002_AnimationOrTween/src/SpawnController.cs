/*
 * Runs levels of spawn waves and pools Spawnable instances by name. Start wires each wave's
 * callbacks to this controller and queues level 0's waves when its ValueNeeded is 0. Otherwise the
 * controller waits for ScoreReached or CountReached to pick a level. Update starts the first
 * queued wave only after Resume sets Status to Spawning. Waves report returns and completion back,
 * which rotates the queue and counts waves against AmountOfWaves. RetrieveFromDepot and
 * SpawnableOnFinishedRoaming recycle inactive instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("ElnoTec/Spawning/Spawn Controller"), NTExposedClass("Spawn Controller", "Controls how Spawnable objects spawn into the level")]
public class SpawnController : MonoBehaviour, IPausable 
{
    
    public enum SelectionType
    {
        Ordered,
        Random
    }

    public enum ActivationType
    {
        Score,
        Count
    }

    [Serializable]
    public class Level
    {
        public SelectionType SelectionType;
        public int NextWaveStart; // Percenatage from 1 - 100
        public SpawnWave[] Waves;
        public int AmountOfWaves;
        public ActivationType ActivationType;
        public int ValueNeeded;
    };

    [Serializable]
    public class PreloadSpawnable
    {
        public Spawnable Spawnable;
        public int Amount = 1;
    }

    [NTExposedProperty("Time till spawnables start spawning")]
    public float TimeTillStart = 2.0f;

    [NTExposedArrayProperty("Level setups\n SelectionType: How the waves will come in\n NextWaveStart: Amount of spawnables returned for next wave (0-100) Percentage\n Waves: The waves that will be used\n AmountOfWaves: The amount of waves that will be used (0 = infinite)\n ActivationType: The type of activation to kick off this level\n ValueNeeded: Value needed to start this level")]
    public SpawnController.Level[] Levels;

    [NTExposedArrayProperty("Entries here will be preloaded to avoid spikes in game (use with caution however because of memory consumption)")]
    public PreloadSpawnable[] PreloadSpawnables;

    /// <summary>
    /// Pools of inactive instances, keyed by prefab name. Instances are renamed to that name so
    /// returns land in the matching queue.
    /// </summary>
    Dictionary<string, Queue<Spawnable>> m_depot;
    /// <summary>
    /// -1 means no level has started yet; TestForLevelProgression then considers every level from
    /// index 0.
    /// </summary>
    int m_levelIndex;

    public enum SpawnStatus
    {
        Waiting,
        Spawning
    }
    public SpawnStatus Status
    {
        get;
        protected set;
    }

    bool m_wavesFinished;
    int m_amountOfWavesUsed;
    /// <summary>
    /// Holds the current level's waves. A wave that hands off is requeued at the back, so the waves
    /// cycle.
    /// </summary>
    Queue<SpawnWave> m_waveQueue;
    SpawnWave m_currentWave;

    bool m_launchAtStart;

    public List<Spawnable> CreatedSpawnables;

    public Action<int> OnNewLevelReached;

    public Action<Spawnable> OnSpawnableInstantiated;

	void Awake () 
    {
        m_depot = new Dictionary<string, Queue<Spawnable>>();
        m_waveQueue = new Queue<SpawnWave>();
        CreatedSpawnables = new List<Spawnable>();
    }

    void Start()
    {
        if (PreloadSpawnables != null && PreloadSpawnables.Length > 0)
        {
            foreach (PreloadSpawnable spwn in PreloadSpawnables)
                 CacheInDepot(spwn.Spawnable, spwn.Amount>0? spwn.Amount:1);
        }

        

        // Levels must be non-null; a level with no waves throws here, at Start.
        for (int i = 0; i < Levels.Length; i++)
        {
            if (Levels[i].Waves == null || Levels[i].Waves.Length == 0)
            {
                throw new Exception("Level " + i + " specified without waveindices!");
            }
           
            foreach (SpawnWave spawnWave in Levels[i].Waves)
            {
                spawnWave.OnFinshedWave += OnFinshedWave;
                spawnWave.OnSpawnableReturned += OnSpawnableReturned;

                // Uses Unity's object truth test: a wave with no controller is bound to this one,
                // and a wave already bound elsewhere is left alone.
                if (!spawnWave.SpawnController)
                {
                    spawnWave.SpawnController = this;
                }
            }
        }

        if (Levels.Length > 0)
        {
            // If the first level needs 0, it starts once Resume runs, with no score or count
            // required. Otherwise nothing is queued until a threshold is reached.
            m_launchAtStart = Levels[0].ValueNeeded == 0;
            if (m_launchAtStart)
            {
                CacheLevel(0);
            }
            else
            {
                m_levelIndex = -1;
            }
        }
        else
        {
             Debug.LogWarning("No levels added to " + name + " making it useless");
        }
    }


    /// <summary>
    /// Returns to the state Start leaves, keeping the depot and the wave wiring. Status becomes
    /// Waiting, so Resume must be called again.
    /// </summary>
    public void Reset()
    {
        if (Levels.Length > 0)
        {
            m_levelIndex = 0;
            m_amountOfWavesUsed = 0;
            if (m_currentWave != null)
            {
                m_currentWave.EndWave();
                m_currentWave = null;
            }
            m_waveQueue.Clear();

            m_launchAtStart = Levels[0].ValueNeeded == 0;
            if (m_launchAtStart)
            {
                CacheLevel(0);
            }
            else
            {
                m_levelIndex = -1;
            }
            m_wavesFinished = false;

            Status = SpawnStatus.Waiting;
        }
    }


    void Update()
    {
        if (Status == SpawnStatus.Waiting)
        {
            return;
        }

        // m_launchAtStart is used only once; later waves are started by the wave callbacks, not by
        // Update.
        if (m_launchAtStart)
        {
            m_launchAtStart = false;
            m_currentWave = m_waveQueue.Dequeue();
            m_currentWave.StartWave();
        }
    }

    public void Resume()
    {
        Status = SpawnStatus.Spawning;
    }

    public void Pause()
    {
        Status = SpawnStatus.Waiting;
    }

    public void Slow(float factor)
    {

    }
  
    /// <summary>
    /// Called externally when a count has been reached
    /// </summary>
    /// <param name="count"></param>
    public void CountReached(int count)
    {
        TestForLevelProgression(count, ActivationType.Count);
    }

    public void ScoreReached(int score)
    {
        TestForLevelProgression(score, ActivationType.Score);
    }

    void TestForLevelProgression(int value, ActivationType typeOfActivation)
    {
        if (m_levelIndex >= Levels.Length)
            return;

        int levelInstance = m_levelIndex;
        // Picks the highest-index level whose ActivationType matches and whose ValueNeeded is met,
        // never one below the current level. Example: Score levels needing 0, 100 and 500, score
        // 120, index -1: the loop starts at 0 and levelInstance ends at 1.
        for (int nextLevelIndex = m_levelIndex == -1? 0:m_levelIndex; nextLevelIndex < Levels.Length; nextLevelIndex++)
        {
           
          if(Levels[nextLevelIndex].ActivationType != typeOfActivation)
            continue;
          
          if (value >= Levels[nextLevelIndex].ValueNeeded)
          {
              if (m_levelIndex < nextLevelIndex)
              {
                  levelInstance = nextLevelIndex;
              }
          }
            
        }

        if (m_levelIndex != levelInstance)
        {
            if (OnNewLevelReached != null)
                OnNewLevelReached(levelInstance);

            m_levelIndex = levelInstance;
            m_amountOfWavesUsed = 0;
            m_wavesFinished = false;
            // Unity object truth test: true when a wave is set and not destroyed.
            if (m_currentWave)
            {
                m_currentWave.EndWave();
            }
            m_waveQueue.Clear();
            // Rebuilds the queue for the new level and starts its first wave at once, whatever
            // Status is.
            CacheLevel(levelInstance);
            m_currentWave = m_waveQueue.Dequeue();
            m_currentWave.StartWave();
            NTTutorialManager.ConditionMet("NewSpawnLevel");
        }
    }

    void OnFinshedWave(SpawnWave spawnWave)
    {
        m_amountOfWavesUsed++;

        // AmountOfWaves 0 means unlimited. With 3, the third finished wave sets m_wavesFinished,
        // and returns stop handing off.
        if (Levels[m_levelIndex].AmountOfWaves != 0 && m_amountOfWavesUsed >= Levels[m_levelIndex].AmountOfWaves)
        {
            m_currentWave.EndWave();
            m_waveQueue.Clear();
            m_wavesFinished = true;

        }
    }

    void OnSpawnableReturned(SpawnWave spawnWave)
    {
        if (spawnWave != m_currentWave || m_wavesFinished)
            return;

        float percentageReturned = spawnWave.PercentageReturned;
        // Converts the percentage to a fraction: NextWaveStart 50 hands off once
        // PercentageReturned reaches 0.5.
        float nextWaveStart = ((float)Levels[m_levelIndex].NextWaveStart) / 100.0f;

        if (percentageReturned >= nextWaveStart)
        {
            m_currentWave.EndWave();
            // Requeueing before dequeuing means a level with a single wave restarts that same
            // wave.
            m_waveQueue.Enqueue(m_currentWave);
            m_currentWave = m_waveQueue.Dequeue();
            m_currentWave.StartWave();
        }
    }

    void CacheLevel(int levelIndex)
    {
        for (int i = 0; i < Levels[levelIndex].Waves.Length; i++)
        {
            if (Levels[levelIndex].SelectionType == SelectionType.Ordered)
            {
                m_waveQueue.Enqueue(Levels[levelIndex].Waves[i]);
            }
            else if (Levels[levelIndex].SelectionType == SelectionType.Random)
            {
                // Random picks repeat, so a wave may appear several times and another not at all;
                // the queue length still equals Waves.Length.
                m_waveQueue.Enqueue(Levels[levelIndex].Waves[UnityEngine.Random.Range(0, Levels[levelIndex].Waves.Length)]);
            }
        }
    }

    public void CacheInDepot(Spawnable spawnable, int amount = 0)
    {
        // Keyed by the prefab's name, so distinct prefabs sharing a name share one pool.
        if (!m_depot.ContainsKey(spawnable.name))
        {
            m_depot.Add(spawnable.name, new Queue<Spawnable>());
        }

        // With the default amount of 0, only an empty pool is created.
        for (int i = 0; i < amount; i++)
        {
            Spawnable newInstance = (Spawnable)Instantiate(spawnable);
            CreatedSpawnables.Add(newInstance);

            if (OnSpawnableInstantiated != null)
            {
                OnSpawnableInstantiated(newInstance);
            }

            newInstance.OnFinishedRoaming += SpawnableOnFinishedRoaming;
            newInstance.name = spawnable.name;
            newInstance.gameObject.SetActive(false);
            m_depot[spawnable.name].Enqueue(newInstance);
        }
    }

    public Spawnable RetrieveFromDepot(Spawnable spawnable)
    {
        if (!m_depot.ContainsKey(spawnable.name))
        {
            m_depot.Add(spawnable.name, new Queue<Spawnable>());
        }
        if (m_depot[spawnable.name].Count > 0)
        {
               // Pooled instances come back inactive; the caller activates them.
               return m_depot[spawnable.name].Dequeue();
        }
        // When the pool is empty, a new instance is made but not enqueued; it joins the pool only
        // when it finishes roaming.
        Spawnable newInstance = (Spawnable)Instantiate(spawnable);
        CreatedSpawnables.Add(newInstance);

        if(OnSpawnableInstantiated != null)
        {
            OnSpawnableInstantiated(newInstance);
        }

        newInstance.OnFinishedRoaming += SpawnableOnFinishedRoaming;
        newInstance.name = spawnable.name;
        newInstance.gameObject.SetActive(false);

        return newInstance;
    }

    void SpawnableOnFinishedRoaming(Spawnable spawnable)
    {
        spawnable.gameObject.SetActive(false);
        // The pool already exists, because CacheInDepot and RetrieveFromDepot both create it
        // before wiring this handler.
        m_depot[spawnable.name].Enqueue(spawnable);
    }
}
