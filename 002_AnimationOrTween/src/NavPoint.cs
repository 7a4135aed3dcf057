/*
 * Marks a navigation point in the scene, drawn in the editor with a flag icon. It does nothing at
 * run time.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Spawning/Nav Point"), NTExposedClass("Nav Point")]
public class NavPoint : MonoBehaviour
{
    void Start()
    {
       
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Flag.png");
    }

    void Update()
    {
     
    }
}
