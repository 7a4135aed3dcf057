/*
 * Adds and configures an AudioSource for a clip at NGUITools.soundVolume; with no clip nothing is
 * added and null is returned.
 */
using UnityEngine;

public static class NTAudioHelper
{
	public static AudioSource AddAudioSource(GameObject gameObject, AudioClip clip, bool loop = false, bool playOnAwake = false)
	{
		if (clip)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.loop = loop;
			source.volume = NGUITools.soundVolume;
			source.playOnAwake = playOnAwake;
			return source;
		}
		return null;
	}
}
