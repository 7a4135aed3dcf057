/*
 * Keeps a dust effect under the helicopter at ground height, grows it with the helicopter's height
 * and holds its starting rotation. Play and Stop change the particle system only when its state
 * differs.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Scripts/Dust"), NTExposedClass("Dust")]
public class Dust : MonoBehaviour
{
    [NTExposedProperty("Scaling as helicopter rises")]
    public float Scalar = 2;

    private Helicopter m_helicopter;
    private Quaternion m_originalRotation;

    private void Start()
    {
        m_originalRotation = transform.rotation;
        m_helicopter = FindObjectOfType<Helicopter>();
    }

    private void Update()
    {
        var p = m_helicopter.transform.position;

        var h = HeightAtPoint(p);

        // Ground height is always 0.01, so a helicopter at y 5.01 with Scalar 2 gives a scale of
        // 10 on x and y.
        var s = (p.y - h)*Scalar;

        transform.localScale = new Vector3(s, s, 1);

        p.y = h;

        transform.position = p;

        transform.rotation = m_originalRotation;
    }

    private float HeightAtPoint(Vector3 position)
    {
        return 0.01f;
    }

    public void Play()
    {
        if (!particleSystem.isPlaying) particleSystem.Play();
    }

    public void Stop()
    {
        if (particleSystem.isPlaying) particleSystem.Stop();
    }
}
