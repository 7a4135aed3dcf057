/*
 * Spawns groups in lockstep. Each Spawn call takes the object at a shared index from every group
 * that still has one, places it at a random spawn point of that group, then advances the index.
 * When a call finds no object left in any group, the wave ends and reports itself finished. Start
 * checks the groups for empty entries and totals their objects as the wave's spawnable count.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/Spawning/Group Spawn Wave"), NTExposedClass("Group Spawn Wave")]
public class SpawnGroupWave : SpawnWave
{
    [Serializable]
    public class SpawningGroup
    {
        public SpawnPoint[] SpawnPoints;
        public Spawnable[] SpawningObjects;
    }

    [NTExposedArrayProperty("Group to spawn")]
    public SpawningGroup[] SpawningGroups;

    int m_index;
    int m_numberOfSpawnables;

    protected override void Start()
    {
        base.Start();
        foreach (SpawningGroup group in SpawningGroups)
        {
            // Summed once in Start; StartWave does not recount.
            m_numberOfSpawnables += group.SpawningObjects.Length;

            foreach (SpawnPoint point in group.SpawnPoints)
            {
                if (point == null)
                {
                    throw new Exception("Spawn Wave has an empty spawn point: " + name);
                }
            }

            foreach (Spawnable spawnable in group.SpawningObjects)
            {
                if (spawnable == null)
                {
                    throw new Exception("Spawn Wave has an empty spawning object: " + name);
                }
            }

        }
    }

    protected override int GetAmountOfSpawnables()
    {
        return m_numberOfSpawnables;
    }

    public override void StartWave()
    {
        base.StartWave();
        m_index = 0;
    }

    public override void EndWave()
    {
        base.EndWave();
        m_index = 0;
    }

    protected override void Spawn()
    {

        bool foundEmpty = true;
        foreach (SpawningGroup group in SpawningGroups)
        {
            if (m_index < group.SpawningObjects.Length)
            {
                var spawnable = SpawnController.RetrieveFromDepot(group.SpawningObjects[m_index]);
                spawnable.OnFinishedRoaming += OnFinishedRoaming;
                spawnable.gameObject.SetActive(true);
                spawnable.Spawn(group.SpawnPoints[UnityEngine.Random.Range(0, group.SpawnPoints.Length)].transform.position);
                foundEmpty = false;
            }
        }
        m_index++;
        // Example: groups of 3 and 1 objects spawn 2, 1 and 1 on the first three calls. The fourth
        // call spawns nothing and ends the wave.
        if (foundEmpty)
        {
            m_index = 0;
            EndWave();
            OnFinshedWave(this);
        }
    }

}
