/*
 * Rotates the object every frame by rotation degrees per second, in local or world axes as space
 * selects.
 */
using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
	public CFX_AutoRotate()
	{
	}

	private void Update()
	{
		base.transform.Rotate(this.rotation * Time.deltaTime, this.space);
	}

	public Vector3 rotation;

	public Space space = Space.Self;
}
