using UnityEngine;

/// <summary>
///  Class that displays an icon above the corresponding flight beacon
/// </summary>
[NTExposedClass("Beacon")]
[AddComponentMenu("ElnoTec/Components/Beacon")]
public class Beacon : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// The icon faces away from the camera along the line of sight, so its front stays toward
		// the viewer.
		transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
	}
}
