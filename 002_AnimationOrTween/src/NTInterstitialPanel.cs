/*
 * Shows one chosen interstitial as a clickable texture with an exit button, using the NGUI
 * components on the same object. Awake hides everything and may preselect a random available
 * entry; a Select or Assign call sets the current interstitial and starts sourcing it, and Show
 * only succeeds once it reports Sourced. A click on the panel records the click, raises OnPressed
 * with the type and URL, then hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

[NTExposedClass("Interstitial Panel", "Shows Adverts for products and other games")]
[AddComponentMenu("ElnoTec/Advertising/Interstitial Panel")]
[RequireComponent(typeof(UITexture), typeof(BoxCollider), typeof(UIButton))]
public class NTInterstitialPanel : MonoBehaviour
{
	private NTInterstitial m_currentInterstitial = null;
	private UITexture m_texture = null;
	private UIButton m_button = null;

	[NTExposedArrayProperty("Assign interstitials here unless it will be specified in code")]
	public NTInterstitial[] Interstitials = null;
	[NTExposedProperty("Preselect interstitial (only works if interstitials assigned above!)")]
	public bool Preselect = true;
	[NTExposedProperty]
	public UIButton ExitButton = null;

	public System.Action<NTInterstitialPanel, NTInterstitial> OnShow;
	public System.Action<NTInterstitialPanel> OnHide;
	public System.Action<NTInterstitialPanel, NTInterstitialType, string> OnPressed;

	/// <summary>
	/// False while no interstitial is chosen or while its resource has not been sourced yet.
	/// </summary>
	public bool Ready
	{
		get
		{
			return (m_currentInterstitial != null && m_currentInterstitial.Sourced);
		}
	}

	public bool IsShowing
	{
		get;
		protected set;
	}

	public NTInterstitial CurrentInterstitial
	{
		get
		{
			return m_currentInterstitial;
		}
	}

	private void Awake()
	{
		IsShowing = false;
		m_texture = GetComponent<UITexture>();
		m_texture.enabled = false;
		m_button = GetComponent<UIButton>();
		m_button.enabled = false;
		// ExitButton must be assigned, since it is dereferenced here without a check.
		ExitButton.enabled = false;
		GetComponent<Collider>().enabled = false;
		ExitButton.GetComponent<Collider>().enabled = false;
		ExitButton.gameObject.SetActive(false);

		// Preselect also needs Interstitials assigned, as the loop reads its Length; only entries
		// reporting IsAvailable become candidates.
		if (Preselect)
		{
			List<int> ids = new List<int>();

			for (int i = 0; i < Interstitials.Length; ++i)
			{
				if (!Interstitials[i].IsAvailable)
				{
					continue;
				}
				ids.Add(i);
			}

			if (ids.Count > 0)
			{
				// Random.Range with int arguments excludes the upper bound, so any of the
				// ids.Count candidates can be picked.
				SelectInterstitial(ids[Random.Range(0, ids.Count)]);
			}
		}
	}

	public bool SelectRandomInterstitial()
	{
		List<int> ids = new List<int>();

		for (int i = 0; i < Interstitials.Length; ++i)
		{
			if (!Interstitials[i].IsAvailable)
			{
				continue;
			}
			ids.Add(i);
		}

		if (ids.Count > 0)
		{
			return SelectInterstitial(ids[Random.Range(0, ids.Count)]);
		}

		return false;
	}

	/// <summary>
	/// The index must lie within Interstitials; an unavailable entry returns false and leaves the
	/// current choice unchanged.
	/// </summary>
	public bool SelectInterstitial(int index)
	{
		if (!Interstitials[index].IsAvailable)
		{
			return false;
		}

		m_currentInterstitial = Interstitials[index];

		if (!m_currentInterstitial.Sourced)
		{
			m_currentInterstitial.SourceResource();
		}

		return true;
    }

	public bool SelectInterstitial(string id)
	{
		for (int i = 0; i < Interstitials.Length; ++i)
		{
			if (!Interstitials[i].IsAvailable)
			{
				continue;
			}

			// Uses an exact string.Compare match; the first available entry with that ID wins.
			if (string.Compare(id, Interstitials[i].UniqueID) == 0)
			{
				return SelectInterstitial(i);
			}
		}

		return false;
    }

	public bool AssignInterstitial(NTInterstitial interstitial)
	{
		if (!interstitial.IsAvailable)
		{
			return false;
		}

		m_currentInterstitial = interstitial;

		if (!m_currentInterstitial.Sourced)
		{
			m_currentInterstitial.SourceResource();
		}

		return true;
	}

	public bool Show()
	{
		// A second Show while already showing is refused, and so is showing before Ready.
		if (IsShowing || m_currentInterstitial == null || !Ready)
		{
			return false;
		}

		IsShowing = true;
		m_texture.mainTexture = m_currentInterstitial.Background;
		ExitButton.gameObject.SetActive(true);
		m_texture.enabled = true;
		m_button.enabled = true;
		ExitButton.enabled = true;
		GetComponent<Collider>().enabled = true;
		ExitButton.GetComponent<Collider>().enabled = true;

		if (OnShow != null)
		{
			OnShow(this, m_currentInterstitial);
		}

		m_currentInterstitial.Shown();

		return true;
	}

	public void Hide()
	{
		if (IsShowing)
		{
			IsShowing = false;

			m_texture.enabled = false;
			m_button.enabled = false;
			ExitButton.gameObject.SetActive(false);
			GetComponent<Collider>().enabled = false;
			ExitButton.GetComponent<Collider>().enabled = false;

			if (OnHide != null)
			{
				OnHide(this);
			}
		}
	}

	/// <summary>
	/// Reachable only while showing, because Show enables the collider and needs
	/// m_currentInterstitial set first; Hide runs last, so the OnPressed callback still sees
	/// IsShowing as true.
	/// </summary>
	private void OnClick()
	{
		m_currentInterstitial.ClickedOn();

		if (OnPressed != null)
		{
			OnPressed(this, m_currentInterstitial.InterstitialType, m_currentInterstitial.URL);
		}

		Hide();
	}
}
