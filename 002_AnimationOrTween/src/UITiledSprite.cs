#region Namespaces
using UnityEngine;
#endregion


/// <summary>
/// Contains Tiled Sprite Functionality
/// </summary>

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite {
  
  #region Properties
  
  /// <summary>
  /// Always reports Tiled, so this sprite is never handled as sliced.
  /// </summary>
  public override UISprite.Type type {
    get {
      return UISprite.Type.Tiled;
    }
  }
  #endregion
}
