/*
 * Singleton that owns the analytics session state and forwards session starts, session ends,
 * events and timed-event ends to static callbacks, which subscribers must attach to do the actual
 * reporting. Init picks the API key by build type and starts the first session; application pause
 * and quit end the session, and resume starts it again. Forwarding happens only when a key is set,
 * while every event call still writes a Debug.Log line.
 */
using UnityEngine;
using System.Collections.Generic;

[NTExposedClass("Analytics", "Single instance component entering analytics information", "DO NOT APPLY as a component use the prefab")]
[AddComponentMenu("ElnoTec/System/Analytics")]
public class NTAnalytics : MonoGlobalSingleton<NTAnalytics>
{
	[NTExposedProperty("Whether to log all calls through the system")]
	public bool NtDebugLogging = true;

	[NTExposedProperty("API Key provided from the Flurry web portal")]
	public string FlurryApiKey = string.Empty;

	[NTExposedProperty("API Key provided from the Flurry web portal")]
	public string FlurryDebugApiKey = string.Empty;

    /// <summary>
    /// True only when the chosen key is non-empty; it gates every callback.
    /// </summary>
    private bool m_useFlurry = false;

    public static System.Action<string, bool, Dictionary<string, string>> OnLogEvent;
    public static System.Action<string> OnEndTimedEvent;
    public static System.Action OnEndSession;
    public static System.Action<string> OnStartSession;

    /// <summary>
    /// Starts true so the first StartSession proceeds; together with EndSession it keeps start and
    /// end callbacks alternating.
    /// </summary>
    private bool m_ended = true;

	protected override void Init()
	{
		// Development builds swap in the debug key even if it is empty, which then disables
		// forwarding; release builds keep the main key but turn off log routing.
		if (Debug.isDebugBuild)
		{
			FlurryApiKey = FlurryDebugApiKey;
		}
		else
		{
			NtDebugLogging = false;
		}
		m_useFlurry = !string.IsNullOrEmpty(FlurryApiKey);

		StartSession();
	}

	private void OnEnable()
	{
		if (NtDebugLogging)
		{
			// Routes Unity log messages to NTDebug.HandleLog while enabled; OnDisable clears the
			// callback again.
			Application.RegisterLogCallback(NTDebug.HandleLog);
		}
	}

	private void OnDisable()
	{
		if (NtDebugLogging)
		{
			Application.RegisterLogCallback(null);
		}
	}

	private void StartSession()
	{
		if (m_useFlurry && m_ended)
		{
			if (OnStartSession != null)
			{
				OnStartSession(FlurryApiKey);
			}
			Debug.Log("NT Analytics Start Session");

			m_ended = false;
		}
	}

	protected override void OnApplicationQuit()
	{
		EndSession();
		base.OnApplicationQuit();
	}

	/// <summary>
	/// Like StartSession, guarded by the key and m_ended, so OnEndSession fires once per started session.
	/// </summary>
	private void EndSession()
	{
		if (!m_useFlurry || m_ended)
		{
			return;
		}

		if (OnEndSession != null)
		{
			OnEndSession();
		}
		Debug.Log("NT Analytics End Session");

		m_ended = true;
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			EndSession();
		}
		else
		{
			StartSession();
		}
	}

	public void LogEvent(string eventName)
	{
		LogEvent(eventName, false, null);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		LogEvent(eventName, false, parameters);
	}

	public void LogEvent(string eventName, bool isTimed, Dictionary<string, string> parameters)
	{
		if (m_useFlurry)
		{
			if (OnLogEvent != null)
			{
				OnLogEvent(eventName, isTimed, parameters);
			}
		}
		Debug.Log("NT Analytics Log Event: " + eventName);
	}

	public void EndTimedEvent(string eventName)
	{
		if (m_useFlurry)
		{
			if (OnEndTimedEvent != null)
			{
				OnEndTimedEvent(eventName);
			}
		}
		Debug.Log("NT Analytics End Timed Event: " + eventName);
	}
}
