/*
 * Each frame, fits this camera's viewport to the screen-space box between two marker transforms
 * seen through a source camera, and scales its orthographic size to match.
 */
#region Namespaces
using UnityEngine;
#endregion


/// <summary>
/// Utility class that allows you to dynamically reposition the camera so that its viewport rectangle matches the specified points.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour {
  #region Public Fields

  public  Camera  sourceCamera;
  public  Transform topLeft;
  public  Transform bottomRight;
  public  float     fullSize = 1f;
  #endregion


  #region Private Fields
  private Camera mCam;
  #endregion


  #region MonoBehaviour Overrides
  void Start () {
    mCam = GetComponent<Camera>();
    // Falls back to the main camera when none is assigned.
    if (sourceCamera == null) sourceCamera = Camera.main;
  }

  void LateUpdate () {
    if (topLeft != null && bottomRight != null) {
      Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
      Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

      // On a 1000x500 screen, with topLeft at screen (100,400) and bottomRight at (600,100), the
      // rect is (0.1, 0.2, 0.5, 0.6).
      Rect rect = new Rect(p0.x / Screen.width, p1.y / Screen.height,
        (p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

      // With fullSize 1 and height 0.6, the size is 0.6.
      float size = fullSize * rect.height;

      if (rect != mCam.rect) mCam.rect = rect;
      if (mCam.orthographicSize != size) mCam.orthographicSize = size;
    }
  }
  #endregion
  }
