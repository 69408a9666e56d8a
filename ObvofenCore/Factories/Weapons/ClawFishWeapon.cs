using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    /// <summary>
    /// The claw fish's bite shot: fired along the fish's facing every half second while it is in
    /// range of the player.
    /// </summary>
    public class ClawFishWeapon : Weapon
    {
        private const string STR_CLAWFISH_WEAPON = "ClawFishWeapon";

        public ClawFishWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 10, STR_CLAWFISH_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(500d))
        {
            this.Ammo *= 100;
            this.MaxAmmo = this.Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            var fish = Owner.Master as ClawFishEntity;
            if (!fish.InRange) return;

            if (AccumulatedFireTime > this.FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;

                if (OwnerScene.Rules.IsComplete) return;

                // The fish's model faces away from its RotationY, as the giant claw fish's does.
                Vector3 trajectory = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(fish.RotationY) + MathHelper.Pi));
                OwnerScene.Projectiles.Shoot(ProjectileType.ClawFishWeapon, ref Owner.Master.Position, trajectory, fish.RotationY);
                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }
        }
    }
}
