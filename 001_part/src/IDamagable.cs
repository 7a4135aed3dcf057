/*
 * Contract for things weapons can target: Weapon and ProjectileWeapon read TargetPosition,
 * Direction and Speed to aim, and seeking projectiles call LockedOn while flying.
 */
using UnityEngine;

public interface IDamagable
{
    bool Damagable { get; }
    Collider collider { get; }
    int Layer { get; }
    Vector3 TargetPosition { get; }
    bool Empd { get; }
    string name { get; }
    Vector3 Direction { get; }
    float Speed { get; }
    int Priority { get; }
    GameObject gameObject { get; }
    bool IsVisible { get; }
    void Hit(int value, Unit attacker, WeaponType weaponType);
    void LockedOn(bool locked = false);
    void Emp(float time);
}
