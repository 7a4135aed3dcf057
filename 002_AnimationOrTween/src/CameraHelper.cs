/*
 * Edits a camera's culling mask by layer index or name, either replacing the whole mask with all
 * but one layer or clearing or setting a single bit.
 */
using UnityEngine;

public static class CameraHelper
{
    public static void RenderEverythingExcept(Camera camera, string layerName)
    {
        // NameToLayer returns -1 for an unknown name, and with the shift count taken mod 32 that
        // selects layer 31.
        RenderEverythingExcept(camera, LayerMask.NameToLayer(layerName));
    }

    public static void RenderEverythingExcept(Camera camera, int layer)
    {
        camera.cullingMask = ~(1 << layer);
    }

    public static void SwitchOffLayer(Camera camera, string layerName)
    {
        SwitchOffLayer(camera, LayerMask.NameToLayer(layerName));
    }

    public static void SwitchOffLayer(Camera camera, int layer)
    {
        camera.cullingMask &= ~(1 << (layer & 31));
    }

    public static void SwitchOnLayer(Camera camera, string layerName)
    {
        SwitchOnLayer(camera, LayerMask.NameToLayer(layerName));
    }

    public static void SwitchOnLayer(Camera camera, int layer)
    {
        camera.cullingMask |= (1 << (layer & 31));
    }
}
