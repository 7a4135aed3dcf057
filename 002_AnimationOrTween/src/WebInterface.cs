/*
 * Sends every URL request through one place. Listeners on OnShowWebPage hear each request even
 * when offline, while the browser opens only when Unity reports the network as reachable.
 */
using System;
using UnityEngine;

public static class WebInterface
{
	public static Action<string> OnShowWebPage;

	public static void ShowWebPage(string url)
	{
        if (OnShowWebPage != null)
        {
            OnShowWebPage(url);
        }
		if (InternetAvailable)
		{
			Application.OpenURL(url);
		}
	}

	public static bool InternetAvailable
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
