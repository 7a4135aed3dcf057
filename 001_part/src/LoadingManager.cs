/*
 * Shows a loading screen for at least MinTime seconds, then loads the scene named by the static
 * NextLevel, or "Menu" when that is null or empty. On start it stops the shared music and prepares
 * an optional non-looping in-game clip, or fades the shared music out, and frees unused assets.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/Managers/Loading Manager")]
[NTExposedClass("Loading Manager", "The manager deals with loading", "There should be only one of these")]
public class LoadingManager : MonoBehaviour
{


    [NTExposedProperty("The minimum time this loading screen will show")]
    public float MinTime = 4.0f;

    /// <summary>
    /// Earliest time the level may load, set on the first Update rather than in Start.
    /// </summary>
    private float? _mTimer = null;

    [NTExposedProperty("The ingame music source")]
    public AudioClip InGameMusicClip = null;

    [NTExposedProperty("Tap to skip level label that comes up when scene ready")]
    public UILabel TapToSkipLabel;

    [NTExposedSlider(0.1f, 1.0f, "The volume of the music")]
    public float InGameMusicVolume = 1.0f;

    private AsyncOperation _mAsynOp;
    private float _mMusicpitch;

    public static String NextLevel = null;

    void Start()
    {

        if (InGameMusicClip)
        {
            NTMusic.Instance.Stop();

            _mMusicAudioSource = gameObject.AddComponent<AudioSource>();
            _mMusicAudioSource.clip = InGameMusicClip;
            _mMusicAudioSource.playOnAwake = false;
            _mMusicAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            _mMusicAudioSource.loop = false;

            _mMusicAudioSource.volume = InGameMusicVolume;

            // The pitch is saved here and put back by PlayMusic.
            _mMusicpitch = _mMusicAudioSource.pitch;
        }
        else
        {
            NTMusic.Instance.FadeOut();
        }

        // Unloading unused assets and then forcing a garbage collection frees memory that nothing
        // references anymore before the next scene loads.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        nextLevel = NextLevel;

        if (String.IsNullOrEmpty(nextLevel))
        {
            nextLevel = "Menu";
        }

        if (TapToSkipLabel)
        {
            TapToSkipLabel.gameObject.SetActive(false);
        }

        PlayMusic();
    }

    private string nextLevel;

    void Update()
    {

        if (!_mTimer.HasValue)
            _mTimer = Time.time + MinTime;

        if (TapToSkipLabel && _mAsynOp != null && _mAsynOp.progress > 0.8f)
        {
            TapToSkipLabel.gameObject.SetActive(true);
        }

        // Both conditions must hold: with MinTime 4 and the first Update at time 2, loading cannot
        // start before time 6 even when the scene is ready.
        if (Application.CanStreamedLevelBeLoaded(nextLevel)
            && Time.time > _mTimer)
        {
            Application.LoadLevel(nextLevel);
        }
    }


    private AudioSource _mMusicAudioSource;

    void PlayMusic()
    {
        if (_mMusicAudioSource)
            _mMusicAudioSource.pitch = _mMusicpitch;

        // The in-game clip plays only when one was given and the shared music reports that it is
        // not playing.
        if (_mMusicAudioSource && !NTMusic.Instance.IsPlaying)
        {
            float audioVolume = PlayerPrefs.GetFloat(NTMusic.Instance.VolumePrefName, 1.0f);
            // Music volume is the lower of the saved music setting and InGameMusicVolume, e.g.
            // 0.5 and 0.8 give 0.5.
            _mMusicAudioSource.volume = audioVolume < InGameMusicVolume ? audioVolume : InGameMusicVolume;
            _mMusicAudioSource.Play();
        }
    }
}
