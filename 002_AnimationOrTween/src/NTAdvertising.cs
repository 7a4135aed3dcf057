/*
 * Singleton advertising component that gives the game one place to cache, query and show ads, and
 * to hook video start and finish callbacks. The query methods return false for any id, and the
 * cache and show methods return without acting. The m_dont_show_ads flag is checked only by
 * CacheAds, IsAdReady and ShowAd. The video incentive methods skip that check.
 */
#region Namespaces
using UnityEngine;
#endregion


/// <summary>
/// Exposed component for handling adverts.
/// </summary>
[NTExposedClass("Advertising", "Single instance component interfacing adverts", "DO NOT APPLY as a component use the prefab")]
[AddComponentMenu("ElnoTec/System/Advertising")]
public class NTAdvertising : MonoGlobalSingleton<NTAdvertising> {

  #region Constants
  private const string k_finishedInterstitialKey = "FinishedInterstitial";
  private const string k_showInterstitial = "ShowInterstitial";
  private const string k_showAd = "ShowAd";
  #endregion


  #region Variables
  /// <summary>
  /// When true, CacheAds and ShowAd return at once and IsAdReady reports false.
  /// </summary>
  private bool m_dont_show_ads = false;

  [NTExposedProperty("Remove Ads Product")]
  public string RemoveAdsProduct = string.Empty;

  [NTExposedProperty("Number of launches before Ads start")]
  public int LaunchesBeforeAds = 1;


  /// <summary>
  /// Called when a video ad starts.
  /// </summary>
  public System.Action OnVideoStarted = null;

  /// <summary>
  /// Called when the ads have finished.
  /// </summary>
  public System.Action OnVideoFinished = null;

  #endregion


  #region Init + Dispose	
  protected override void Init() {
  }		

  protected override void OnDestroy() {
  }
  #endregion


  #region Public Methods
  public void CacheAds(string id = null) {
    if (m_dont_show_ads) return;
  }

  /// <summary>
  /// The result is false both when ads are blocked and when they are not, so callers always see no
  /// ad ready.
  /// </summary>
  public bool IsAdReady(string id = null) {
    if (m_dont_show_ads) return false;
    return false;
  }

  public void ShowAd(string id = null) {
    if (m_dont_show_ads) return;
  }

  /// <summary>
  /// Returns false for any id, including null, whatever the block flag holds.
  /// </summary>
  public bool IsVideoIncentiveAdReady(string id = null) {
    return false;
  }

  public void ShowVideoIncentiveAd(string id = null) {
  }

  #endregion
  }
