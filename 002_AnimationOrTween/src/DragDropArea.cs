/*
 * Forwards NGUI's OnDrop message to OnItemDropped, passing this area first and the dropped object
 * second.
 */
using System;
using UnityEngine;

[NTExposedClass("DragDropArea")]
[AddComponentMenu("NGUI/Custom/Drag Drop Area")]
public class DragDropArea : MonoBehaviour
{
	public DragDropArea()
	{
	}

	private void Start()
	{
	}

	private void OnDrop(GameObject dropped)
	{
		if (this.OnItemDropped != null)
		{
			this.OnItemDropped(base.gameObject, dropped);
		}
	}

	public Action<GameObject, GameObject> OnItemDropped;
}
