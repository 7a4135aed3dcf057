/*
 * Empty marker; NTOrbitCamera falls back to one as its Target.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Cameras/Focal Point")]
[NTExposedClass("Focal Point", "Add this to a gameobject to make it a focal point for a camera")]
public class NTFocalPoint : MonoBehaviour
{
}
