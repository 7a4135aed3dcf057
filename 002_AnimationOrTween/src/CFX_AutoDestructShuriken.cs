/*
 * Polls the particle system, children included, every half second from OnEnable. Once no particles
 * are alive, it either deactivates the object or destroys it, depending on OnlyDeactivate.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public CFX_AutoDestructShuriken()
	{
	}

	private void OnEnable()
	{
		base.StartCoroutine("CheckIfAlive");
	}

	private IEnumerator CheckIfAlive()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			if (!base.GetComponent<ParticleSystem>().IsAlive(true))
			{
				if (this.OnlyDeactivate)
				{
					base.gameObject.SetActive(false);
				}
				else
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				// Ends the coroutine, so a deactivated object polls again only after it is
				// re-enabled.
				break;
			}
		}
	}

	public bool OnlyDeactivate;
}
