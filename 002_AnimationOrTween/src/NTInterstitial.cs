#region Namespaces
using System.Collections.Generic;
using UnityEngine;

#endregion


/// <summary>
/// Variable type to handle cross promotion ads at various places in game.
/// </summary>
[System.Serializable]
public class NTInterstitial {

  #region Enumerations
  /// <summary>
  /// Serializable so the platform/value pairs can be edited in the inspector.
  /// </summary>
  [System.Serializable]
  public class PlatformKeyValue {
    public UnityEngine.RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
    public string Value;
  }

  #endregion


  #region Constants
  private const string k_interstitialButtonPressedKey = "InterstitialButtonPressed";
  private const string k_interstitialShownKey = "InterstitialShown";
  #endregion


  #region Variables
  /// <summary>
  /// The type of update this is
  /// </summary>
  public NTInterstitialType InterstitialType = NTInterstitialType.Product;

  /// <summary>
  /// The platform specific URLs
  /// </summary>
  public PlatformKeyValue[] PlatformKeyValues = null;

  /// <summary>
  /// The url of the interstitial.
  /// Set as URL if the type is set to Site.
  /// </summary>
  public string URL;

  /// <summary>
  /// The unique identifier. This is used to store whether the interstitial
  /// has been clicked under this unique ID in encrypted prefs. This avoids
  /// interstitials appearing in this location the next time the game is loaded.
  /// </summary>
  public string UniqueID = string.Empty;


  /// <summary>
  /// The resource to store the texture background of the interstitial if used.
  /// </summary>
  public string Resource;



  /// <summary>
  /// The platform to run this on. If NULL it will run on any platform.
  /// </summary>
  public RuntimePlatform? Platform = null;

  /// <summary>
  /// Can the interstitial be reused after it has been closed once?
  /// </summary>
  public bool ReusableAfterClick = true;

  /// <summary>
  /// The background texture resource for the interstitial.
  /// </summary>
  [System.NonSerialized]
  public Texture Background = null;

  #endregion


  #region Constructors
  /// <summary>
  /// With preload, the Background texture loads at once. Otherwise Sourced stays false until
  /// SourceResource is called.
  /// </summary>
  public NTInterstitial(NTInterstitialType interstitialType, string url, string resource, RuntimePlatform? platform = null, bool preload = true) {
    InterstitialType = interstitialType;
    URL = url;
    Resource = resource;
    Platform = platform;
    if(preload){
      SourceResource();
    }
  }

  /// <summary>
  /// Takes the texture directly, so Sourced is true at once unless texture is null.
  /// </summary>
  public NTInterstitial(NTInterstitialType interstitialType, string url, Texture texture, RuntimePlatform? platform = null) {
    InterstitialType = interstitialType;
    URL = url;
    Background = texture;
    Platform = platform;
  }
  
  #endregion


  #region Properties
  /// <summary>
  /// Checks run in order: fix the ID, platform, the type-specific store rule, then the one-shot
  /// click flag. Site and Trial have no store rule.
  /// </summary>
  public bool IsAvailable {
    get {
      // Runs first so the click-flag key below uses the same ID as ClickedOn.
      CheckUniqueID();

      // check platform comaptibility
      if (Platform != null && Platform != Application.platform) {
        return false;
      }
      switch (InterstitialType) {
        // certain checks for store products
        case NTInterstitialType.Product: {
            if (!MonoGlobalSingleton<NTStore>.Instance.IsProductAvailable(URL, true)) {
              return false;
            }
          }

          break;

        // certain checks for store products
        case NTInterstitialType.InternalProduct: {
            if (!MonoGlobalSingleton<NTInternalStore>.Instance.IsProductAvailable(URL)) {
              return false;
            }
          }

          break;

        // certain checks for store products
        case NTInterstitialType.InternalUpgrade: {
            // Hides the promotion once the upgrade cannot go higher.
            if (MonoGlobalSingleton<NTInternalStore>.Instance.IsUpgradeAtMax(URL)) return false;
          }

          break;
      }


      if (!ReusableAfterClick) {
        // A missing key defaults to 0, which counts as never clicked.
        if (EncryptedPlayerPrefs.GetInt(k_interstitialButtonPressedKey + UniqueID, 0) == 1) {
          return false;
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Has the background texture been sourced?
  /// </summary>
  public bool Sourced {
    get {
      return Background != null;
    }
  }

  #endregion


  #region Public Methods
  public void SourceResource() {
    Background = Resources.Load(Resource) as Texture;
  }
  #endregion


  #region Private Methods
  /// <summary>
  /// Without an explicit UniqueID, URL must be non-null. The hash-based ID is stored back into the
  /// field, so later calls reuse it.
  /// </summary>
  private void CheckUniqueID() {
    if (string.IsNullOrEmpty(UniqueID)) {
      // String hash codes are not guaranteed stable across runtimes or platforms. Set UniqueID
      // explicitly if the click flag must be found again after reinstall or an update.
      UniqueID = URL.GetHashCode().ToString();
    }
  }
  #endregion


  #region External Actions
  public void ClickedOn() {
    CheckUniqueID();

    switch (InterstitialType) {
      case NTInterstitialType.Product: {
          MonoGlobalSingleton<NTStore>.Instance.Purchase(URL);
        }
        break;

      case NTInterstitialType.InternalProduct: {
          MonoGlobalSingleton<NTInternalStore>.Instance.Purchase(URL, false, 0);
        }
        break;

      case NTInterstitialType.InternalUpgrade: {
          // Null at the maximum level. Nothing is bought, but the click is still logged and
          // flagged below.
          NTInternalProduct upgrade = MonoGlobalSingleton<NTInternalStore>.Instance.GetNextUpgrade(URL);
          if (upgrade != null) {
            MonoGlobalSingleton<NTInternalStore>.Instance.Purchase(upgrade.ProductId, false, 0);
          }
        }
        break;

      case NTInterstitialType.Site: {
          WebInterface.ShowWebPage(URL);
        }
        break;
      // Ignores URL and goes straight to the full-game purchase.
      case NTInterstitialType.Trial: {
          NTTrial.Instance.PurchaseFullGame();
          break;
        }
    }

    // Logged for every type, even when no purchase or page opens.
    Dictionary<string, string> savedValues = new Dictionary<string, string>();
    savedValues.Add("URL", URL);
    savedValues.Add("Location", UniqueID);
    MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(k_interstitialButtonPressedKey, savedValues);


    // Written on every click, but read only when ReusableAfterClick is false.
    EncryptedPlayerPrefs.SetInt(k_interstitialButtonPressedKey + UniqueID, 1, false);
  }

  /// <summary>
  /// Only logs the view; it never changes IsAvailable.
  /// </summary>
  public void Shown() {
    CheckUniqueID();
    Dictionary<string, string> savedValues = new Dictionary<string, string>();
    savedValues.Add("URL", URL);
    savedValues.Add("Location", UniqueID);
    MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(k_interstitialShownKey, savedValues);
  }
  #endregion
  }
