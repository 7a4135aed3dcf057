/*
 * Ties the tinting button's enabled state to its collider's enabled flag. While disabled, hover
 * and press are ignored; changing the state tweens the tint target to disabledColor or
 * defaultColor.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
	public UIButton()
	{
	}

	protected override void OnEnable()
	{
		if (this.isEnabled)
		{
			base.OnEnable();
			return;
		}
		// A disabled button snaps straight to the disabled color and skips the base enable logic.
		this.UpdateColor(false, true);
	}

	public override void OnHover(bool isOver)
	{
		if (this.isEnabled)
		{
			base.OnHover(isOver);
		}
	}

	public override void OnPress(bool isPressed)
	{
		if (this.isEnabled)
		{
			base.OnPress(isPressed);
		}
	}

	public bool isEnabled
	{
		get
		{
			Collider collider = base.collider;
			// Without a collider the button counts as disabled, and the setter does nothing.
			return collider && collider.enabled;
		}
		set
		{
			Collider collider = base.collider;
			if (!collider)
			{
				return;
			}
			if (collider.enabled != value)
			{
				collider.enabled = value;
				this.UpdateColor(value, false);
			}
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (this.tweenTarget)
		{
			if (!this.mStarted)
			{
				this.mStarted = true;
				// Runs the base Init once, if it has not started yet, before the colors are read.
				this.Init();
			}
			Color color = (!shouldBeEnabled) ? this.disabledColor : this.defaultColor;
			TweenColor tweenColor = TweenColor.Begin(this.tweenTarget, 0.15f, color);
			if (immediate)
			{
				// Immediate mode sets the final color at once and stops the 0.15-second tween.
				tweenColor.color = color;
				tweenColor.enabled = false;
			}
		}
	}

	public Color disabledColor = Color.grey;
}
