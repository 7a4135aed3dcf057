/*
 * Tracks which special weapon is running by subscribing to the start and finish events of every
 * SpecialWeapon found at Awake, and lets HUD buttons pause the game or leave the running weapon.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/Managers/KillStreak HUD Manager")]
[NTExposedClass("KillStreak HUD Manager")]
public class KillStreakHudManager : MonoBehaviour
{
    SpecialWeapon _mCurrentWeapon;

    public static System.Action OnSpecialWeaponExit;


    void Awake()
    {
        // attach delegtate methods from transitions ...
        SpecialWeapon[] weaponArray = FindObjectsOfType<SpecialWeapon>();

        // Weapons created after Awake are not subscribed, so they never become the current weapon.
        foreach (var weapon in weaponArray)
        {
            weapon.OnFinished += SpecialWeaponFinishedEvent;
            weapon.OnStarted += SpecialWeaponStartedEvent;
        }
    }

    public void Reset()
    {
        _mCurrentWeapon = null;
    }

    void Update()
    {
    }

    void SpecialWeaponStartedEvent(SpecialWeapon weapon)
    {
        _mCurrentWeapon = weapon;
    }

    void SpecialWeaponFinishedEvent()
    {
        _mCurrentWeapon = null;
    }

    public void Pause()
    {
        GameplayManager.PauseGame();
    }

    public void Exit()
    {
        // A running weapon only has its cameras reset, and any other weapon is reset itself.
        // Listeners are notified even when no weapon was current.
        if (_mCurrentWeapon)
        {
            if (_mCurrentWeapon.IsRunning())
            {
                _mCurrentWeapon.ResetCameras();
            }
            else
            {
                _mCurrentWeapon.Reset();
            }
        }
        _mCurrentWeapon = null;

        if (OnSpecialWeaponExit != null)
            OnSpecialWeaponExit();
    }
}
