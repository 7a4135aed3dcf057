/*
 * Turns off emission on every child particle system in Awake. One frame later it turns emission
 * back on and restarts each system together with its children.
 */
using System.Collections;
using UnityEngine;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
	public CFX_ShurikenThreadFix()
	{
	}

	private void Awake()
	{
		this.systems = base.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in this.systems)
		{
			particleSystem.enableEmission = false;
		}
		base.StartCoroutine("WaitFrame");
	}

	private IEnumerator WaitFrame()
	{
		// This one-frame wait is what delays the first emission.
		yield return null;
		foreach (ParticleSystem particleSystem in this.systems)
		{
			particleSystem.enableEmission = true;
			particleSystem.Play(true);
		}
	}

	private ParticleSystem[] systems;
}
