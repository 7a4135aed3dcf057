using UnityEngine;

/// <summary>
/// Generic trigger that can aid with activating objects
/// </summary>
[AddComponentMenu("ElnoTec/Components/Trigger Zone")]
[NTExposedClass("Trigger Zone", "Add a collider for this to work on helicopter entering and exiting, otherwise use with missions")]
public class TriggerZone : MonoBehaviour {

	public enum TriggerAction {
		Activate = 0,
		Enable,
		EnableAnimation,
		EnableTween,
	};
	
	/// <summary>
	/// The stuff to turn on and off
	/// </summary>
	[NTExposedArrayProperty("Things to activate")]
	public GameObject[] Items;
	/// <summary>
	/// Should things and stuff remain active on trigger exit
	/// </summary>
	[NTExposedArrayProperty("Should everything remain active on trigger exit")]
	public bool RemainActive;
	/// <summary>
	/// Should navigables remain active on trigger exit
	/// </summary>
	[NTExposedArrayProperty("Should navigables remain active on trigger exit")]
	public bool NavigablesRemainActive = true;
	/// <summary>
	/// Used in editor to help refresh items that should be placed in this trigger zone
	/// </summary>
	[NTExposedProperty("Used in editor to help refresh items that should be placed in this trigger zone")]
	public LayerMask Mask = 66048;

	/// <summary>
	/// What layer is the helicopter?
	/// </summary>
	static int? ms_helicopterLayer;
	
	private void Start() {
		// Every item starts off regardless of its saved scene state.
		ForceDeactivateZone();
		
		if (! ms_helicopterLayer.HasValue)
			ms_helicopterLayer = LayerMask.NameToLayer ("Helicopter");
	}
	
	/// <summary>
	/// Reset this zone's state
	/// </summary>
	public void Reset() {
		ForceDeactivateZone();
	}
	
	private void Update() {
	}
	
    /// <summary>
    /// Externally call when this zone should be activated
    /// </summary>
    public void ActivateZone() {
        if (Items != null) {
            foreach (GameObject item in Items) {
                item.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Externally call when this zone should be deactivated
    /// </summary>
    public void DeactivateZone() {
        // With RemainActive nothing is turned off on exit or mission events.
        if (Items != null && !RemainActive) {
            foreach (GameObject item in Items) {
                if (NavigablesRemainActive) {
                    Navigable nav = item.GetComponent<Navigable>();
                    // Navigables that are not Ground type are left running when
                    // NavigablesRemainActive is set.
                    if (nav && nav.TypeOfNavigation != Navigable.NavigationType.Ground) {
                        continue;
                    }
                }
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Call this internally to force all items off
    /// </summary>
    private void ForceDeactivateZone() {
        // Ignores RemainActive and NavigablesRemainActive, unlike DeactivateZone.
        if (Items != null) {
            foreach (GameObject item in Items) {
                item.SetActive(false);
            }
        }
    }

    #region Notification functions

	/// <summary>
	/// Event to monitor for entrance of object
	/// </summary>
	/// <param name="otherCollider"></param>
	private void OnTriggerEnter(Collider otherCollider) {
		// Only objects on the Helicopter layer toggle the zone.
		if (otherCollider.gameObject.layer == ms_helicopterLayer) {
			ActivateZone();
		}
	}

	/// <summary>
	/// Event to monitor for exit of object
	/// </summary>
	/// <param name="otherCollider"></param>
	private void OnTriggerExit(Collider otherCollider) {
		if (otherCollider.gameObject.layer == ms_helicopterLayer) {
			DeactivateZone();
		}
	}
	
	#endregion

}
