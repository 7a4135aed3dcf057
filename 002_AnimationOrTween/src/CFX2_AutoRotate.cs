/*
 * Spins the object every frame by speed degrees per second, which by default is 40 around Y.
 */
using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour
{
	public CFX2_AutoRotate()
	{
	}

	private void Update()
	{
		base.transform.Rotate(this.speed * Time.deltaTime);
	}

	public Vector3 speed = new Vector3(0f, 40f, 0f);
}
