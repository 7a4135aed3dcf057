/*
 * Deactivates its GameObject in Awake when the device's PowerProfile ranks below
 * PowerProfileSetting, comparing the enum by its underlying order.
 */
using UnityEngine;

[NTExposedClass("Power Profile Culler", "Used to cull Game Objects in the scene depending upon the device they are running on")]
[AddComponentMenu("ElnoTec/System/Power Profile Culler")]
public class PowerProfileCuller : MonoBehaviour
{
    [NTExposedProperty("Any device with power profile less than this will have this gameobject culled")]
    public PowerProfile PowerProfileSetting;

    void Awake()
    {
        if (NTDevice.PowerProfile < PowerProfileSetting)
        {
            Debug.Log("Culling: " + name);
            gameObject.SetActive(false);
        }
    }    
}
