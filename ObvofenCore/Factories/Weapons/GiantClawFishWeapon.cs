/*
 * Fires the giant claw fish's single shot on a timer, but only while its model is fully opaque and
 * the fish reports it is in range. The owner's master must be a GiantClawFishEntity, because it is
 * cast for InRange and RotationY.
 */
using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Helpers;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    public class GiantClawFishWeapon : Weapon
    {
        private const string STR_GIANTCLAWFISH_WEAPON = "GiantClawFishWeapon";

        public GiantClawFishWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 5, STR_GIANTCLAWFISH_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(250d))
        {
            this.Ammo *= 400;
            this.MaxAmmo = this.Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Returning here leaves AccumulatedFireTime untouched, so the first check after the
            // fish becomes visible or in range can fire at once.
            if (Owner.Master.Model.Meshes[0].Opacity < 1.0f) return;

            if (!(Owner.Master as GiantClawFishEntity).InRange) return;

            // when fire rate time has been breaked, then allow the turret to fire
            if (AccumulatedFireTime > this.FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;

                if (OwnerScene.Rules.IsComplete) return;

                // Where is the turret looking?
                Vector3 trajectoryA = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians((Owner.Master as GiantClawFishEntity).RotationY) + MathHelper.Pi));

                // The trajectory above treats RotationY as degrees and adds Pi to reverse Forward,
                // so at 0 the shot travels along +Z.
                OwnerScene.Projectiles.Shoot((Int16)ProjectileID.GiantClawFish, ref Owner.Master.Position, trajectoryA, Owner.Master.RotationY);
                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }
        }
    }
}
