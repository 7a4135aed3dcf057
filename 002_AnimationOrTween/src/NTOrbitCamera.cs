/*
 * Orbits the camera around Target about the world up axis, driven by mouse drag, touch drag, arrow
 * keys, automation or a one-off snap toward TargetAngle, and zooms along its forward axis within
 * Min and Max. Update first turns input into m_offsetX and m_dragging, then applies zoom, then
 * applies rotation according to OrbitController. Orbit, drag and key rotations are per-frame
 * degrees not scaled by frame time; only the snap uses Time.deltaTime. PauseMovement blocks input
 * handling, zoom and rotation until UnPauseMovement.
 */
using UnityEngine;

[NTExposedClass("Orbit Camera", "This makes a camera move in an orbit either via user input, automation or both")]
[AddComponentMenu("ElnoTec/Cameras/Orbit Camera")]
[RequireComponent(typeof(Camera))]
[NTExposedClassRequirements("Camera")]
public class NTOrbitCamera : MonoBehaviour
{
	public enum OrbitControl
	{
		Automated,
		Input,
		AutomatedWithInput
	};

    /// <summary>
    /// Multiplies DragSpeed for the arrow keys; for example, the default DragSpeed 0.25, doubled in
    /// Awake to 0.5, turns 2 degrees per frame.
    /// </summary>
    private const float k_keyRotateSpeedFactor = 4.0f;

	private bool m_dragging = false;
	private float m_offsetX;
	private Vector3? m_lastPosition = null;
	private bool m_automatedReverse = false;
	private bool m_pausedMovement = false;
	private float? m_previousDistanceBetweenTouches = null;
	/// <summary>
	/// Time after which automation may rotate; it stays null until first set, and in
	/// AutomatedWithInput a null timer lets automation start immediately.
	/// </summary>
	private float? m_timerTillAutomation = null;
	private float? m_targetAngle = null;
	private float m_startingAngle;

	Vector3 m_originalPosition;
	Quaternion m_originalRotation;

	[NTExposedProperty("The speed that the orbit will happen at")]
	public float Speed = 0.1f;
	[NTExposedProperty("The speed that the drag will happen at")]
	public float DragSpeed = 0.25f;
	[NTExposedProperty("The way this orbit will be controlled")]
	public OrbitControl OrbitController;
	[NTExposedProperty("Allow the camera to zoom in and out, uses up and down keys")]
	public bool AllowZoom = true;
	[NTExposedProperty("The speed at which the camera zooms in and out")]
	public float ZoomSpeed = 1.0f;
	[NTExposedProperty("The focal point of the orbit")]
	public Transform Target;
	[NTExposedProperty("How close you can get to the focal point", "AllowZoom", false)]
	public float Min = 2.0f;
	[NTExposedProperty("How far away you can get from the focal point", "AllowZoom", false)]
	public float Max = float.MaxValue;
	[NTExposedProperty("Make the camera go the other direction to the movement of the finger, also reverses the automation direction. True = ClockWise")]
	public bool Reverse = false;
    [NTExposedProperty("ScreenDragMinY")]
    public float ScreenDragMinY = 0.2f;
    [NTExposedProperty("ScreenDragMaxY")]
    public float ScreenDragMaxY = 1.0f;
	[NTExposedProperty("TimeTillAutomation")]
	public float TimeTillAutomation = 0.0f;
	[NTExposedProperty("AutomateInLastDirection")]
	public bool AutomateInLastDirection = false;
	[NTExposedProperty("SnapSpeed")]
	public float SnapSpeed = 10.0f;

	public System.Action CameraStartRotating;
	public System.Action CameraEndRotating;

	/// <summary>
	/// Setting the angle starts a snap: m_startingAngle is reset to 0, and Update rotates until the
	/// accumulated angle passes the target.
	/// </summary>
	public float TargetAngle
	{
		set
		{
			m_targetAngle = value;
			m_startingAngle = 0.0f;
		}
	}

	public bool Dragging
	{
		get
		{
			return m_dragging;
		}
	}

	private void Awake()
	{
		if (!Target)
		{
			// A Target or an NTFocalPoint in the scene is required, as Update reads
			// Target.position.
			NTFocalPoint point = (NTFocalPoint)FindObjectOfType(typeof(NTFocalPoint));
			if (point)
			{
				Target = point.transform;
			}
		}

        transform.LookAt(Target);
		m_automatedReverse = Reverse;
		m_originalPosition = transform.position;
		m_originalRotation = transform.rotation;

		// Awake doubles the inspector speeds, so the effective per-frame angles are twice the
		// values shown.
		Speed *= 2.0f;
		DragSpeed *= 2.0f;
    }

	private void Update()
	{
		if (Input.GetMouseButton(0) && !m_pausedMovement && OrbitController != OrbitControl.Automated)
		{
			if (!m_lastPosition.HasValue)
			{
				m_lastPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
			}

            // Presses outside the ScreenDragMinY to ScreenDragMaxY band of screen height do
            // nothing; with the defaults, the bottom fifth of the screen is ignored.
            if (Input.mousePosition.y < ScreenDragMinY * Screen.height || Input.mousePosition.y > ScreenDragMaxY * Screen.height)
            {
            }
            else if (Vector3.Distance(m_lastPosition.Value, Input.mousePosition) > 10)
            {
                m_offsetX = (Input.mousePosition.x - m_lastPosition.Value.x) * 0.5f;
				if (!m_dragging && CameraStartRotating != null)
				{
					CameraStartRotating();
				}
                m_dragging = true;
				if (AutomateInLastDirection)
				{
					m_automatedReverse = m_offsetX < 0.0f ? true : false;
				}
            }

			m_lastPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
		}

		// Release ends the drag and clears the last position, so the next press starts fresh.
		if (!Input.GetMouseButton(0))
		{
			if (m_dragging && CameraEndRotating != null)
			{
				CameraEndRotating();
			}

			m_dragging = false;
			m_lastPosition = null;
		}

		if (Input.touchCount > 0 && !m_pausedMovement && OrbitController != OrbitControl.Automated)
		{
			foreach (Touch touch in Input.touches)
			{
                // Touches outside the band are skipped; the first Moved touch inside it sets the
                // offset and stops the loop.
                if (touch.position.y < ScreenDragMinY * Screen.height || touch.position.y > ScreenDragMaxY * Screen.height)
                {
                    continue;
                }

				if (touch.phase == TouchPhase.Moved)
				{
					m_offsetX = touch.deltaPosition.x * 0.5f;
					if (!m_dragging && CameraStartRotating != null)
					{
						CameraStartRotating();
					}
					m_dragging = true;

					if (AutomateInLastDirection)
					{
						m_automatedReverse = m_offsetX < 0.0f ? true : false;
					}

					break;
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					if (m_dragging)
					{
						m_dragging = false;

						if (CameraEndRotating != null)
						{
							CameraEndRotating();
						}
					}
				}
			}

			// Pinch zoom compares touches 0 and 1 with last frame's distance: spreading moves
			// forward and pinching moves back, each by ZoomSpeed, as long as the new distance
			// stays beyond Min or within Max.
			if (AllowZoom && Input.touchCount >= 2)
			{
				Vector2 pos1 = Input.GetTouch(0).position;
				Vector2 pos2 = Input.GetTouch(1).position;
				float distance = Vector2.Distance(pos1, pos2);
				if (m_previousDistanceBetweenTouches != null)
				{
					if (distance > m_previousDistanceBetweenTouches)
					{
						if (Vector3.Distance(Target.position, transform.position + (transform.forward * ZoomSpeed)) > Min)
						{
							transform.Translate(Vector3.forward * ZoomSpeed);
						}
					}
					else if (distance < m_previousDistanceBetweenTouches)
					{
						if (Vector3.Distance(Target.position, transform.position - (transform.forward * ZoomSpeed)) < Max)
						{
							transform.Translate(-(Vector3.forward * ZoomSpeed));
						}
					}
				}
				m_previousDistanceBetweenTouches = distance;
			}
			else
			{
				m_previousDistanceBetweenTouches = null;
			}
		}

		if (AllowZoom && !m_pausedMovement)
		{
			float movement = Input.GetAxis("Mouse ScrollWheel");

			// Each zoom step moves ZoomSpeed world units per frame along the camera's forward axis
			// and is refused if it would cross Min or Max.
			if (movement > 0.01f || Input.GetKey(KeyCode.UpArrow))
			{
				if (Vector3.Distance(Target.position, transform.position + (transform.forward * ZoomSpeed)) > Min)
				{
					transform.Translate(Vector3.forward * ZoomSpeed);
				}
			}
			else if (movement < -0.01f || Input.GetKey(KeyCode.DownArrow))
			{
				if (Vector3.Distance(Target.position, transform.position - (transform.forward * ZoomSpeed)) < Max)
				{
					transform.Translate(-(Vector3.forward * ZoomSpeed));
				}
			}
		}

        // Pure automation sets the timer TimeTillAutomation ahead if it is unset, then rotates by
        // Speed each frame once the timer passes, with the direction taken from Reverse alone.
        if (!m_pausedMovement && OrbitController == OrbitControl.Automated)
        {
			if (!m_timerTillAutomation.HasValue)
			{
				m_timerTillAutomation = Time.time + TimeTillAutomation;
			}

			if (m_timerTillAutomation.HasValue && Time.time > m_timerTillAutomation)
			{
				transform.RotateAround(Target.position, Vector3.up, Reverse ? -Speed : Speed);
			}
        }
		else if (!m_pausedMovement)
		{
			// Automation pauses while dragging; its direction follows m_automatedReverse, which
			// AutomateInLastDirection updates from the last drag.
			if (OrbitController == OrbitControl.AutomatedWithInput && !m_dragging)
			{
				if (!m_timerTillAutomation.HasValue || Time.time > m_timerTillAutomation.Value)
				{
					transform.RotateAround(Target.position, Vector3.up, m_automatedReverse ? -Speed : Speed);
				}
			}

			// Keyboard controls
			if (Input.GetKey(KeyCode.LeftArrow))
			{
                transform.RotateAround(Target.position, Vector3.up, (Reverse ? -DragSpeed : DragSpeed) * k_keyRotateSpeedFactor);
			}
			else if (!m_pausedMovement && Input.GetKey(KeyCode.RightArrow))
			{
                transform.RotateAround(Target.position, Vector3.up, -(Reverse ? -DragSpeed : DragSpeed) * k_keyRotateSpeedFactor);
			}

			if (m_dragging)
			{
				transform.RotateAround(Target.position, Vector3.up, m_offsetX * (Reverse ? -DragSpeed : DragSpeed));
				m_offsetX = 0.0f;
				// Restarting the timer means automation resumes only TimeTillAutomation seconds
				// after the last drag frame.
				m_timerTillAutomation = Time.time + TimeTillAutomation;
			}

			if (m_targetAngle != null)
			{
				// For example, SnapSpeed 10 at 0.02 s per frame gives 0.02 degrees per frame; a
				// negative target rotates positively while m_startingAngle counts down, and the
				// snap ends once it falls below the target.
				float calc = Time.deltaTime * SnapSpeed * 0.1f;
				transform.RotateAround(Target.position, Vector3.up, m_targetAngle < 0.0f ? calc : -calc);

				if (m_targetAngle < 0.0f)
				{
					m_startingAngle -= calc;
					if (m_startingAngle < m_targetAngle)
					{
						m_targetAngle = null;
					}
				}
				else
				{
					m_startingAngle += calc;
					if (m_startingAngle > m_targetAngle)
					{
						m_targetAngle = null;
					}
				}
			}

		}
	}

	public void PauseMovement()
	{
		m_pausedMovement = true;
	}

	public void UnPauseMovement()
	{
		m_pausedMovement = false;
	}

	/// <summary>
	/// Restores the pose captured in Awake, after the initial LookAt.
	/// </summary>
	public void ResetPosition()
	{
		transform.position = m_originalPosition;
		transform.rotation = m_originalRotation;
	}
}
