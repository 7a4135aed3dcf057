using System;
using UnityEngine;
/**
  * @class Flares.cs
  * 
  * This class notifies listeners when a projectile enters the flares
  */

[NTExposedClass("Flares")]
[AddComponentMenu("ElnoTec/Components/Flares")]
public class Flares : MonoBehaviour
{
	public static Action OnFlareHit;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		// Only colliders with a Projectile component count; the event carries no detail of which
		// projectile hit.
		if(otherCollider.GetComponent<Projectile>() && OnFlareHit != null)
		{
			OnFlareHit.Invoke();
		}
	}

	void OnTriggerExit(Collider otherCollider)
	{

	}
}
