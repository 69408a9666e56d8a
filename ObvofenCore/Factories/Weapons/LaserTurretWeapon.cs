using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    /// <summary>
    /// The laser turret's gun: while the player is inside the turret's target area it fires a fast
    /// laser along the turret mesh's aim every 750 ms.
    /// </summary>
    public class LaserTurretWeapon : Weapon
    {
        private const string STR_LASER_TURRET_WEAPON = "LaserTurretWeapon";

        public LaserTurretWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 7, STR_LASER_TURRET_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(750d))
        {
            this.Ammo *= 100;
            this.MaxAmmo = this.Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            var turret = Owner.Master as LaserTurretEntity;
            if (!turret.inRange) return;

            if (AccumulatedFireTime > this.FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;

                if (OwnerScene.Rules.IsComplete) return;

                // The turret mesh angle is relative to the body; shootOffset turns it back into a
                // world direction toward the player.
                float aim = turret.Model["Turret"].RotationY + turret.shootOffset;
                Vector3 trajectory = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(aim));
                OwnerScene.Projectiles.Shoot(ProjectileType.LaserTurretWeapon, ref Owner.Master.Position, trajectory, MathHelper.ToDegrees(aim));
                OwnerScene.Sounds.Play("EnemyShoot", 0.6f);
            }
        }
    }
}
