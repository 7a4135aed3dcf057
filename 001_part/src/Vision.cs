/*
 * Applies a full-screen image effect through a material built from VisionShader, with a luminance
 * vector and a noise factor set on it. UpdateShader swaps the shader and settings at runtime.
 */
using UnityEngine;

public class Vision : MonoBehaviour
{
    public Shader VisionShader;
    public Color Luminence;
    public float NoiseFactor = 0.005f;

    private Material mat;
    private string m_currentShader;

    private void Start()
    {
        UpdateShader(VisionShader, Luminence, NoiseFactor);
    }

    public void UpdateShader(Shader shader, Color luminence, float noiseFactor)
    {
        // A null shader leaves the current material and settings as they are.
        if (shader)
        {
            VisionShader = shader;
            Luminence = luminence;
            NoiseFactor = noiseFactor;

            // Each call creates a new material, so the previous one is released.
            if (mat) Destroy(mat);
            mat = new Material(VisionShader);
            mat.SetVector("lum", new Vector4(Luminence.g, Luminence.g, Luminence.g, Luminence.g));
            mat.SetFloat("noiseFactor", NoiseFactor);
        }
    }

    private void OnDestroy()
    {
        if (mat) Destroy(mat);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // A time value is set on the material every frame before the source image is drawn through
        // it to the destination.
        mat.SetFloat("time", Mathf.Sin(Time.time*Time.deltaTime));
        Graphics.Blit(source, destination, mat);
    }
}
