/*
 * On click, invokes OnClicked and then loads the configured scene. When RecordEvent is set, it
 * logs an analytics event with the target scene and a button id before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Custom/Scene Button")]
[NTExposedClassRequirements("UIButton(NGUI)")]
[RequireComponent(typeof(UIButton))]
[NTExposedClass("Scene Button")]
public class SceneButton : MonoBehaviour
{
	public SceneButton()
	{
	}

	private void Start()
	{
	}

	private void OnClick()
	{
		// Clicks are ignored while this component is disabled, even if the button still receives
		// them.
		if (!base.enabled)
		{
			return;
		}
		if (this.OnClicked != null)
		{
			// The callback runs even when Scene is empty, so the button can serve purely as a
			// click hook.
			this.OnClicked(this);
		}
		if (!string.IsNullOrEmpty(this.Scene))
		{
			if (this.RecordEvent)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("SceneTarget", this.Scene);
				// For level Menu and an object named Play, the id is Menu_Play.
				dictionary.Add("Button", Application.loadedLevelName + "_" + base.name);
				MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(k_sceneButtonPressedEventKey, dictionary);
			}
			Application.LoadLevel(this.Scene);
		}
	}

	private const string k_sceneButtonPressedEventKey = "SceneButtonPressed";

	[NTExposedProperty("Scene to load")]
	public string Scene;

	[NTExposedProperty("Record an analytics event")]
	public bool RecordEvent;

	public Action<SceneButton> OnClicked;
}
