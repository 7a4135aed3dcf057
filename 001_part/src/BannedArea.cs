using UnityEngine;

/// <summary>
/// Class that affects game play when coming into contact with a collider
/// </summary>
[NTExposedClass("Banned Area"), RequireComponent(typeof(Collider))]
[NTExposedClassRequirements("Collider")]
[AddComponentMenu("ElnoTec/Components/Banned Area")]
public class BannedArea : MonoBehaviour
{
	// Event handler called whenever the player enters a banned area
	public static System.Action OnBannedAreaEntered;
	// Event handler called whenever the player exits a banned area
	public static System.Action OnBannedAreaExited;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		// Only a collider that carries a Helicopter raises the event, and only when someone
		// subscribed.
		if (otherCollider.GetComponent<Helicopter>() && OnBannedAreaEntered != null)
		{
			OnBannedAreaEntered();
		}
	}

	void OnTriggerExit(Collider otherCollider)
	{
		if (otherCollider.GetComponent<Helicopter>() && OnBannedAreaExited != null)
		{
			OnBannedAreaExited();
		}
	}
}
