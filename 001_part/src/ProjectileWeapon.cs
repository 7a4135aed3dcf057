/*
 * Fires by spawning a copy of Munition at the weapon, aiming it according to its projectile type
 * and spending one round of finite ammo. It reads the target or point that Weapon.Fire stored; a
 * point is used once and then cleared.
 */
using UnityEngine;

[NTExposedClass("Projectile Weapon")]
[RequireComponent(typeof(Collider))]
[NTExposedClassRequirements("Collider")]
[AddComponentMenu("ElnoTec/Components/Projectile Weapon")]
public class ProjectileWeapon : Weapon
{
    [NTExposedProperty("The projectile to fire")]
    public Projectile Munition;

    protected override void Update()
    {
        base.Update();
    }

    protected override void Perform()
    {
        base.Perform();

        Projectile projectile = Instantiate(
            Munition, transform.position, Quaternion.identity) as Projectile;
        // Copying the layer gives the hit effect and the explosion the weapon's layer.
        projectile.gameObject.layer = gameObject.layer;

        if (m_target != null)
        {
            switch (projectile.TypeOfProjectile)
            {
                case Projectile.ProjectileType.Seeking:
                    // Aims ahead by the target's Direction times Speed: a target at (0,0,10)
                    // moving (1,0,0) at speed 3 gives the aim point (3,0,10).
                    projectile.transform.LookAt(m_target.TargetPosition + (m_target.Direction * m_target.Speed));
                    projectile.Target = m_target;
                    m_target.LockedOn(true);
                    break;
                case Projectile.ProjectileType.Tracking:
                    projectile.transform.LookAt(m_target.TargetPosition + (m_target.Direction * m_target.Speed));
                    projectile.Target = m_target;
                    break;
                case Projectile.ProjectileType.Normal:
                    projectile.transform.LookAt(m_target.TargetPosition + (m_target.Direction * m_target.Speed));
                    break;
                case Projectile.ProjectileType.Dumb:
                    // Dumb projectiles aim at the current position, with no lead.
                    projectile.transform.LookAt(m_target.TargetPosition);
                    break;
            }
        }
        else if (m_targetPosition.HasValue)
        {
            projectile.transform.LookAt(m_targetPosition.Value);
            m_targetPosition = null;
        }

        // Infinite ammo (-1) is never decremented.
        if (Ammo > 0)
            Ammo--;
    }
}
