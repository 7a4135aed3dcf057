/*
 * Opens URL as a web page on click and logs an analytics event with the URL and a level_object
 * button name. At Start, URL is replaced by the Value of the first PlatformKeyValues entry whose
 * Platform matches the running platform. With no match, the inspector URL stays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[AddComponentMenu("NGUI/Custom/Web Button")]
[NTExposedClass("Web Button", "When pressed will launch the url set")]
[NTExposedClassRequirements("UIButton(NGUI)")]
public class WebButton : MonoBehaviour
{
	public WebButton()
	{
	}

	private void Start()
	{
		if (this.PlatformKeyValues != null && this.PlatformKeyValues.Length > 0)
		{
			PlatformKeyValue[] platformKeyValues = this.PlatformKeyValues;
			for (int i = 0; i < platformKeyValues.Length; i++)
			{
				WebButton.PlatformKeyValue platformKeyValue = platformKeyValues[i];
				if (platformKeyValue.Platform == Application.platform)
				{
					this.URL = platformKeyValue.Value;
					// The first match wins, so later entries for the same platform are ignored.
					break;
				}
			}
		}
	}

	private void OnClick()
	{
		// An empty URL makes the click do nothing, not even logging.
		if (!string.IsNullOrEmpty(this.URL))
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("URL", this.URL);
			dictionary.Add("Button", Application.loadedLevelName + "_" + base.name);
			MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(k_webButtonPressedKey, dictionary);
			WebInterface.ShowWebPage(this.URL);
		}
	}

	private const string k_webButtonPressedKey = "WebButtonPressed";

	[NTExposedArrayProperty("Different values per platform, will override the URL")]
	public WebButton.PlatformKeyValue[] PlatformKeyValues;

	[NTExposedProperty("URL to the web site")]
	public string URL;

	[Serializable]
	public class PlatformKeyValue
	{
		public PlatformKeyValue()
		{
		}

		public string Value;

		/// <summary>
		/// Each entry targets the Windows editor until it is set otherwise.
		/// </summary>
		public RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
	}
}
