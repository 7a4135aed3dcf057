using UnityEngine;

/// <summary>
/// Spinning killstreak marker
/// </summary>
[NTExposedClass("KillstreakMarker")]
[AddComponentMenu("ElnoTec/Scripts/KillstreakMarker")]
public class KillstreakMarker : MonoBehaviour
{
	/// <summary>
	/// Static, so On and Off spin or stop every marker at once.
	/// </summary>
	private static bool ms_on = false;	// Turn on the rotation of the killstreak ball

	[NTExposedProperty("Speed of rotation")]
	public Vector3 Speed = new Vector3(0.0f, 40.0f, 0.0f);

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (ms_on)
		{
			transform.Rotate(Speed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Set that the killstreak is activated
	/// </summary>
	public static void On()
	{
		ms_on = true;
	}

	/// <summary>
	/// Turn off the killstreak
	/// </summary>
	public static void Off()
	{
		ms_on = false;
	}
}
