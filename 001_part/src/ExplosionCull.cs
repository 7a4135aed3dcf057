/*
 * Destroys its object once its particle system stops, after CullTimer more seconds; the default -1
 * destroys it at once.
 */
using UnityEngine;

public class ExplosionCull : MonoBehaviour
{
    public float CullTimer = -1f;

    private void Start()
    {
    }

    private void Update()
    {
        if (!particleSystem.isPlaying)
        {
            if (CullTimer > 0f) CullTimer -= Time.deltaTime;
            else DestroyObject(gameObject);
        }
    }
}
