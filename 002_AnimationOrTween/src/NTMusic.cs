/*
 * Singleton that plays a looping music clip from an AudioSource it adds in Init, and removes extra
 * AudioListeners after scene loads. Volume comes from the PlayerPrefs entry named VolumePrefName,
 * capped at Volume. FadeOut lowers the volume in each Update until playback stops, then restores
 * it; setting UsersOwnMusicPlaying stops playback on the next Update and blocks Play.
 */
using UnityEngine;

[NTExposedClass("NTMusic")]
[AddComponentMenu("ElnoTec/Audio/Music")]
public class NTMusic : MonoGlobalSingleton<NTMusic>
{
	private AudioSource m_soundSource;
	private AudioListener m_listener;
	private bool m_playing;
	private bool m_fadeOut;
	private float m_pitch;
	private bool m_usersOwnMusicIsPlaying;

	[NTExposedProperty("The music source")]
	public AudioClip MusicClip;
	[NTExposedSlider(0.05f, 0.5f, "The fade out speed of the music")]
	public float FadeOutSpeed = 0.2f;
	[NTExposedSlider(0.0f, 1.0f, "The music volume (overriden by settings)")]
	public float Volume = 1.0f;
	[NTExposedProperty("Internal name for volume control of music")]
	public string VolumePrefName = "Sound";

	public bool IsPlaying
	{
		get
		{
			return m_playing;
		}
	}

	public bool IsFading
	{
		get
		{
			return m_fadeOut;
		}
	}
	
	public bool UsersOwnMusicPlaying
	{
		get
		{
			return m_usersOwnMusicIsPlaying;
		}
		set
		{
			m_usersOwnMusicIsPlaying = value;
		}
	}

	protected override void Init()
	{
		// Without a clip no source exists, so Play does nothing and ChangeVolume has no source to
		// use.
		if (MusicClip)
		{
			m_listener = (AudioListener)FindObjectOfType(typeof(AudioListener));
			if (!m_listener)
			{
				m_listener = gameObject.AddComponent<AudioListener>();
			}

			m_soundSource = gameObject.AddComponent<AudioSource>();
			m_soundSource.clip = MusicClip;
			m_soundSource.playOnAwake = false;
			m_soundSource.rolloffMode = AudioRolloffMode.Logarithmic;
			m_soundSource.loop = true;
			// For example, a stored 0.8 with Volume 0.5 gives 0.5, and a missing pref falls back
			// to Volume itself.
			m_soundSource.volume = Mathf.Clamp(PlayerPrefs.GetFloat(VolumePrefName, Volume), 0, Volume);
			m_pitch = m_soundSource.pitch;
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		if (m_listener)
		{
			AudioListener[] listeners = FindObjectsOfType<AudioListener>();
			if (listeners.Length > 1)
			{
				// Keeps only the listener this component found or added, since a newly loaded
				// scene can bring its own.
				foreach (AudioListener listener in listeners)
				{
					if (listener != m_listener)
					{
						DestroyObject(listener);
					}
				}
			}
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
		}
	}

	private void Update()
	{
		if (m_fadeOut)
		{
			// At the default 0.2 per second, a volume of 1.0 reaches the 0.01 cutoff after about 5
			// seconds.
			m_soundSource.volume -= FadeOutSpeed * Time.deltaTime;

			if (m_soundSource.volume < 0.01f)
			{
				m_fadeOut = false;
				Stop();
				m_soundSource.volume = Mathf.Clamp(PlayerPrefs.GetFloat(VolumePrefName, Volume), 0, Volume);
			}
		}

		if (!m_usersOwnMusicIsPlaying && m_playing && m_soundSource)
		{
			m_soundSource.pitch = m_pitch;
		}

		if (m_playing && m_usersOwnMusicIsPlaying)
		{
			Stop();
		}
	}

	public void Play()
	{
		m_listener = (AudioListener)FindObjectOfType(typeof(AudioListener));
		if (!m_listener)
		{
			m_listener = gameObject.AddComponent<AudioListener>();
		}

		if (!m_usersOwnMusicIsPlaying && !m_playing && m_soundSource && m_listener)
		{
			m_playing = true;
			m_soundSource.Play();
		}
	}

	public void Stop()
	{
		if (m_playing)
		{
			m_playing = false;
			m_soundSource.Stop();
		}
	}

	public void FadeOut()
	{
		if (m_playing && !m_fadeOut)
		{
			m_fadeOut = true;
		}
	}

	public void ChangeVolume(float volume)
	{
		if (!m_fadeOut)
		{
			// Caps the value at Volume but does not clamp it below zero; the call is ignored while
			// a fade runs, so the fade is not undone.
			m_soundSource.volume = volume > Volume ? Volume : volume;
		}
	}
}
