/*
 * Fires two enemy projectiles from the DuTank on each base fire interval until the scene rules are
 * complete. The aim comes from the master's ShootAngle, read as a DuTankEntity. The rotated
 * direction vectors are cached and rebuilt only when that angle changes.
 */
using System;
using Obvofen.Core.Factories.Entities;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    public class DuTankWeapon : Weapon
    {
        private const string STR_DUTANK_WEAPON = "DuTankWeapon";

        private Vector3 turretRotation = Vector3.Zero;
        private Vector3 turretARotation = Vector3.Zero;
        private Vector3 turretBRotation = Vector3.Zero;
        private float turretRotationY = 0.0f;
        private float shootAngle;

        public DuTankWeapon(Managers.WeaponManager owner, bool isEnabled)
            : base(owner, 5, STR_DUTANK_WEAPON, isEnabled, true, true, TimeSpan.FromMilliseconds(1000))
        {
            // Scales the base ammo by 100 and makes that the cap.
            Ammo *= 100;
            MaxAmmo = Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (OwnerScene.Rules.IsComplete)
                return;

            if (AccumulatedFireTime > FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;


                shootAngle = (Owner.Master as DuTankEntity).ShootAngle;
                // turretRotationY starts at 0, so a first ShootAngle of exactly 0 skips the
                // rebuild and both shot directions keep their initial Vector3.Zero.
                if (shootAngle != turretRotationY)
                {
                    turretRotationY = shootAngle;

                    var inverseShipTransforms = Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY));
                    Vector3.Transform(ref BaseDirection, ref inverseShipTransforms, out turretRotation);

                    //Temporary way to adjust the turret angle
                    var turretRotationRadians = MathHelper.ToRadians(shootAngle) - MathHelper.PiOver2;
                    // BaseDirection is rotated by the shoot angle minus a quarter turn.
                    var inverseTurretTransforms = Matrix.CreateRotationY(turretRotationRadians);
                    Vector3.Transform(ref BaseDirection, ref inverseTurretTransforms, out turretARotation);

                    //Second one - angle offset
                    inverseTurretTransforms = Matrix.CreateRotationY(turretRotationRadians + MathHelper.TwoPi);
                    Vector3.Transform(ref BaseDirection, ref inverseTurretTransforms, out turretBRotation);
                }


                // Both shots start at the master's position and pass its yaw in degrees.
                OwnerScene.Projectiles.Shoot(ProjectileType.EnemyProjectile, ref Owner.Master.Position, ref turretARotation, Owner.Master.RotationY);
                OwnerScene.Projectiles.Shoot(ProjectileType.EnemyProjectile, ref Owner.Master.Position, ref turretBRotation, Owner.Master.RotationY);
                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }
        }
    }
}
