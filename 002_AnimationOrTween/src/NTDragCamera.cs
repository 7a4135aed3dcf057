/*
 * Pans the object on its x/z plane from mouse drag events received in OnGUI, scaled by Speed and
 * frame time; y never changes.
 */
using UnityEngine;

[NTExposedClass("Drag Camera", "Camera the stays on a plane and is moved by the user dragging the cursor around (Arrow Keys as well)")]
[NTExposedClassRequirements("Camera")]
[AddComponentMenu("ElnoTec/Cameras/Drag Camera")]
public class NTDragCamera : MonoBehaviour
{
	Vector3 m_originalPosition;

	[NTExposedArrayProperty()]
	public Vector2 Speed = Vector2.one;
	[NTExposedProperty("Setting for whether to have input accepted")]
	public bool AcceptsInput = true;
	[NTExposedProperty()]
	public Vector3 Max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	[NTExposedProperty()]
	public Vector3 Min = new Vector3(float.MinValue, float.MinValue, float.MinValue);

	private void Start()
	{
	}

	private void OnGUI()
	{
		if (!AcceptsInput)
		{
			return;
		}

		Event e = Event.current;

		if (e.type == EventType.MouseDrag)
		{
			Vector3 localMove = transform.position;
			localMove += new Vector3((-e.delta.x) * Speed.x * Time.deltaTime, 0.0f, (e.delta.y) * Speed.y * Time.deltaTime);
			// The whole step is rejected if any axis would reach or pass Min or Max, so the camera
			// stops rather than sliding along a bound; the defaults leave it effectively
			// unbounded.
			if (localMove.x < Max.x && localMove.y < Max.y && localMove.z < Max.z &&
			    localMove.x > Min.x && localMove.y > Min.y && localMove.z > Min.z)
			{
				transform.position = localMove;
			}
		}
	}

	private void Update()
	{
	}
}
