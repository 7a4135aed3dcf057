/*
 * Marks a spawn position in the scene, drawn in the editor with a spawn icon. It does nothing at
 * run time.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Spawning/Spawn"), NTExposedClass("Spawn")]
public class SpawnPoint : MonoBehaviour
{

    void Start()
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Spawn.png");
    }

    void Update()
    {

    }
}
