/*
 * Counts frames over windows of about one second of level time. It writes the last finished count
 * to the sibling label, refreshing the text at most once per second.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[AddComponentMenu("NGUI/Custom/Frame Rate Display")]
[NTExposedClass("Frame Rate Display")]
public class FrameRateDisplay : MonoBehaviour
{
	public FrameRateDisplay()
	{
	}

	private void Awake()
	{
		this.m_label = base.GetComponent<UILabel>();
	}

	private void Start()
	{
		this.m_timeA = Time.timeSinceLevelLoad;
	}

	private void Update()
	{
		if (Time.timeSinceLevelLoad - this.m_timeA <= 1f)
		{
			this.m_fps++;
		}
		else
		{
			// The frame that closes the window is counted here, hence the +1; 59 counted frames
			// report 60.
			this.m_lastFPS = this.m_fps + 1;
			this.m_timeA = Time.timeSinceLevelLoad;
			this.m_fps = 0;
		}
		if (Time.time > this.m_timer)
		{
			if (this.m_label)
			{
				this.m_label.text = this.m_lastFPS.ToString("00");
			}
			this.m_timer = Time.time + 1f;
		}
	}

	private UILabel m_label;

	private float m_timeA;

	private int m_fps;

	private int m_lastFPS;

	/// <summary>
	/// MinValue makes the very first Update write the label.
	/// </summary>
	private float m_timer = float.MinValue;
}
