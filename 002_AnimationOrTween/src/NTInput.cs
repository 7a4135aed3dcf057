/*
 * Static input helpers that need no component: a one-shot back/escape query, a quit call that
 * notifies listeners first, and tests for scroll-wheel direction.
 */
using System;
using UnityEngine;

public static class NTInput
{
	private static bool m_hardwareBack;
	private static bool m_escape = false;
    public static Action OnApplicationQuit;

	/// <summary>
	/// Reading the property consumes its result. A back press reported through
	/// HardwareBackButtonPress returns true once. For the keyboard, the call that sees Escape go
	/// down only latches m_escape and returns false. A later call on a frame without the key-down
	/// returns true, so the key registers one poll late.
	/// </summary>
	public static bool Escape
	{
		get
		{
			if (m_hardwareBack)
			{
				m_hardwareBack = false;
				return true;
			}
			if (!Input.GetKeyDown(KeyCode.Escape) && m_escape)
			{
				m_escape = false;
				return true;
			}
			if(Input.GetKeyDown(KeyCode.Escape) && !m_escape)
			{
				m_escape = true;
			}
			return false;
		}
	}

	public static void HardwareBackButtonPress()
	{
        m_hardwareBack = true;
	}

	public static void ApplicationQuit()
	{
        if (OnApplicationQuit != null)
        {
            OnApplicationQuit();
        }
		Application.Quit();
	}

	public static bool IsMouseWheelScrollingForward()
	{
		return Input.GetAxis("Mouse ScrollWheel") > 0.01f;
	}

	public static bool IsMouseWheelScrollingBackward()
	{
		return Input.GetAxis("Mouse ScrollWheel") < -0.01f;
	}
}
