/*
 * Shows a speaker sprite for the saved "Sound" volume and lowers that volume one step per click,
 * wrapping from silent back to full. Start works out the step size from the sprite count, and
 * OnClick passes each new level to NGUI and to the music singleton.
 */
using UnityEngine;

[NTExposedClass("Audio Toggle")]
[AddComponentMenu("NGUI/Custom/Audio Toggle")]
public class AudioToggle : MonoBehaviour
{
	public AudioToggle()
	{
	}

	private void Start()
	{
		// With 5 sprites the step is 0.25, so the levels 1, 0.75, 0.5, 0.25 and 0 each map to one
		// sprite.
		this.m_increment = 1f / (float)(this.Sprites.Length - 1);
		this.m_sprite = base.GetComponentInChildren<UISprite>();
		float @float = PlayerPrefs.GetFloat("Sound", 1f);
		this.UpdateSprite(@float);
	}

	private void UpdateSprite(float volume)
	{
		// Rounds up, so with 5 sprites a volume of 0.3 gives 0.3*4=1.2 and picks index 2.
		this.m_sprite.spriteName = this.Sprites[Mathf.CeilToInt(volume * (float)(this.Sprites.Length - 1))];
	}

	private void OnClick()
	{
		float num = PlayerPrefs.GetFloat("Sound", 1f);
		num -= this.m_increment;
		// Snaps small float drift to exactly 0. Stepping below 0 gives about -0.25, which wraps to
		// full volume.
		if ((double)num < 0.1 && (double)num > -0.1)
		{
			num = 0f;
		}
		if ((double)num < -0.1)
		{
			num = 1f;
		}
		NGUITools.soundVolume = num;
		MonoGlobalSingleton<NTMusic>.Instance.ChangeVolume(num);
		this.UpdateSprite(num);
	}

	private UISprite m_sprite;

	private float m_increment;

	[NTExposedArrayProperty("The sprites to use to toggle the audio. Also breaks up the volume percentage. Lowest first!")]
	public string[] Sprites;
}
