/*
 * A turret weapon that fires a plasma projectile in one fixed map direction whenever more than one
 * second of fire time has built up, as long as Ammo is not zero. The direction and the point shots
 * start from are both computed once in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Projectiles;
using TalreNo;
namespace Obvofen.Core.Factories.Weapons
{
    public class WallTurretWeapon : Weapon
    {
        const string PLAYER_LASER = "PlayerLaser";
        const string LASER = "Laser";
        Vector3 trajectory = Vector3.Zero;
        Vector3 shootpos = Vector3.Zero;

        public WallTurretWeapon(Managers.WeaponManager owner, bool isEnabled, ObvofenMapEntityDirection direction)
            :base(
                owner,
                5,
                LASER,
                isEnabled,
                false,
                true,
                TimeSpan.FromMilliseconds(1000))
        {
            MaxAmmo = Ammo;
            // A direction other than these four leaves trajectory at zero, so shots start at the
            // master's position with no direction.
            switch (direction)
            {
                case ObvofenMapEntityDirection.Left:
                    trajectory = Vector3.Left;
                    break;
                case ObvofenMapEntityDirection.Right:
                    trajectory = Vector3.Right;
                    break;
                case ObvofenMapEntityDirection.Forward:
                    trajectory = Vector3.Forward;
                    break;
                case ObvofenMapEntityDirection.Backward:
                    trajectory = Vector3.Backward;
                    break;
            }

            // Halving puts the starting point half a unit out; for example, Left gives (-0.5, 0,
            // 0).
            trajectory *= .5f;

            // shootpos is captured only once, so moving the master later does not move where shots
            // start.
            shootpos = Owner.Master.Position + trajectory;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Ammo == 0)
                return;

            if (AccumulatedFireTime > FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;
                OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.PlasmaCannon, ref shootpos, ref trajectory, 0);
                OwnerScene.Sounds.Play("EnemyShoot", .5f);
            }
        }
    }
}
