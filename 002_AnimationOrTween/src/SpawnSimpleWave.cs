/*
 * Spawns each entry of SpawningObjects once, in array order, one per timed Spawn call from
 * SpawnWave. Each one appears at a randomly chosen spawn point, and the wave finishes after the
 * last one.
 */
using UnityEngine;

[NTExposedClass("Simple Spawn Wave")]
[AddComponentMenu("ElnoTec/Spawning/Simple Spawn Wave")]
public class SpawnSimpleWave : SpawnWave {

  [NTExposedArrayProperty("All the points to spawn from")]
  public SpawnPoint[] SpawnPoints;

  [NTExposedArrayProperty("All the spawnables to spawn")]
  public Spawnable[] SpawningObjects;

  private int m_index;

  protected override void Start() {
    base.Start();

    // Null entries throw at Start and name the object, instead of failing later inside Spawn.
    for (int i = 0; i < this.SpawnPoints.Length; ++i) {
      if (SpawnPoints[i] == null) {
        throw new System.Exception("Spawn Wave has an empty spawn point: " + name);
      }
    }

    for (int i = 0; i < this.SpawningObjects.Length; ++i) {
      if (SpawningObjects[i] == null) {
        throw new System.Exception("Spawn Wave has an empty spawning object: " + name);
      }
    }
  }

  protected override int GetAmountOfSpawnables() {
    return SpawningObjects.Length;  
  }

  public override void StartWave() {
    base.StartWave();

    m_index = 0;
  }

  public override void EndWave() {
    base.EndWave();

    m_index = 0;
  }

  protected override void Spawn() {
    Spawnable spawnable = SpawnController.RetrieveFromDepot(SpawningObjects[m_index]);
    spawnable.OnFinishedRoaming += OnFinishedRoaming;
    spawnable.gameObject.SetActive(true);
    // The integer Random.Range excludes its upper bound, so any point index from 0 to Length - 1
    // can be picked.
    spawnable.Spawn(SpawnPoints[Random.Range(0, SpawnPoints.Length)].transform.position);

    m_index++;

    // With three objects, the third spawn makes the index 3. It wraps to 0, and EndWave clears the
    // start time, which stops further spawns.
    if (m_index >= SpawningObjects.Length) {
      m_index = 0;
      EndWave();

      OnFinshedWave(this);
    }
  }
}
