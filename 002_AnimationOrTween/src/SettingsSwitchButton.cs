/*
 * Keeps a checkbox in step with the PlayerPrefs key SettingName. The key is stored either as a
 * float set to OnState or OffState, or as a 1/0 int flag. Start reads the saved value, defaulting
 * to on, and sets the checkbox; later toggles save the state and raise OnStateChanged.
 */
using System;
using UnityEngine;

[NTExposedClassRequirements("UICheckbox")]
[RequireComponent(typeof(UICheckbox))]
[NTExposedClass("Settings Switch Button")]
[AddComponentMenu("NGUI/Custom/Settings Switch Button")]
public class SettingsSwitchButton : MonoBehaviour
{
	public SettingsSwitchButton()
	{
	}

	private void Start()
	{
		UICheckbox component = base.GetComponent<UICheckbox>();
		// Adds this handler alongside any existing ones on the checkbox's delegate.
		component.onStateChange = (UICheckbox.OnStateChange)Delegate.Combine(component.onStateChange, new UICheckbox.OnStateChange(this.OnStateChange));
		if (this.TypeOfSetting == SettingsSwitchButton.SettingType.value)
		{
			float num = PlayerPrefs.GetFloat(this.SettingName, this.OnState);
			// Only an exact match with OnState counts as checked; any other stored float shows as
			// unchecked.
			component.isChecked = ((num == this.OnState) ? true : false);
			// Writing the value back stores the default when the key was missing.
			PlayerPrefs.SetFloat(this.SettingName, num);
			return;
		}
		component.isChecked = (PlayerPrefs.GetInt(this.SettingName, 1) == 1);
		PlayerPrefs.SetInt(this.SettingName, component.isChecked ? 1 : 0);
	}

	private void OnStateChange(bool state)
	{
		// Without a setting name nothing is saved, but listeners are still notified.
		if (!string.IsNullOrEmpty(this.SettingName))
		{
			if (this.TypeOfSetting == SettingsSwitchButton.SettingType.value)
			{
				PlayerPrefs.SetFloat(this.SettingName, state ? this.OnState : this.OffState);
			}
			else
			{
				PlayerPrefs.SetInt(this.SettingName, state ? 1 : 0);
			}
		}
		if (this.OnStateChanged != null)
		{
			this.OnStateChanged(this, state);
		}
	}

	[NTExposedProperty("The setting to switch")]
	public string SettingName;

	[NTExposedProperty("The setting to switch")]
	public SettingsSwitchButton.SettingType TypeOfSetting;

	[NTExposedProperty("The value for on")]
	public float OnState = 1f;

	[NTExposedProperty("The value for off")]
	public float OffState;

	public Action<SettingsSwitchButton, bool> OnStateChanged;

	public enum SettingType
	{
		value,
		flag
	}
}
