/// <summary>
/// Weapon categories passed with damage and explosions.
/// </summary>
public enum WeaponType
{
    NA,
    Particle,
    Projectile
}
