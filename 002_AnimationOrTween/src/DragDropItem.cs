/*
 * Tracks press state for a draggable NGUI item and reports drags and releases through callbacks.
 * When ResetOnDrop is set, it snaps the item back to where it started.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIDragObject))]
[AddComponentMenu("NGUI/Custom/Drag Drop Item")]
[NTExposedClass("DragDropItem")]
public class DragDropItem : MonoBehaviour
{
	public DragDropItem()
	{
	}

	private void Start()
	{
		// The home position is captured only once, in Start, and never changes afterwards.
		this.m_originalPosition = base.transform.localPosition;
	}

	private void OnDrag()
	{
		if (this.OnItemDrag != null)
		{
			this.OnItemDrag(base.gameObject);
		}
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			this.Dragging = true;
			return;
		}
		if (this.OnItemDrop != null)
		{
			// Listeners get the release position before any snap-back happens.
			this.OnItemDrop(base.gameObject, base.transform.localPosition);
		}
		this.Dragging = false;
		if (this.ResetOnDrop)
		{
			base.transform.localPosition = this.m_originalPosition;
		}
	}

	[NonSerialized]
	public bool Dragging;

	[NTExposedProperty("Will return this item back to its original position when done")]
	public bool ResetOnDrop = true;

	private Vector3 m_originalPosition;

	public Action<GameObject> OnItemDrag;

	public Action<GameObject, Vector3> OnItemDrop;
}
