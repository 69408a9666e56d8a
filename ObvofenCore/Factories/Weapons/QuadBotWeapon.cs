/*
 * An enemy weapon that fires a laser in all four horizontal directions at once whenever more than
 * two seconds of fire time have built up. It stops once the scene's rules report completion.
 * Update checks neither ammo nor input.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Projectiles;
using Obvofen.Core;

namespace Obvofen.Core.Factories.Weapons
{
    public class QuadBotWeapon : Weapon
    {
        public QuadBotWeapon(Managers.WeaponManager owner, bool isEnabled)
            :base(
                owner,
                5,
                "Laser",
                isEnabled,
                true,
                true,
                TimeSpan.FromMilliseconds(2000))
        {
            // The base ammo is multiplied by 100 and MaxAmmo matches it; Update never spends ammo.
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
                // All four shots start at the master's current position with rotation 0.
                OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.Laser, ref Owner.Master.Position, Vector3.Forward, 0);
                OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.Laser, ref Owner.Master.Position, Vector3.Backward, 0);
                OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.Laser, ref Owner.Master.Position, Vector3.Left, 0);
                OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.Laser, ref Owner.Master.Position, Vector3.Right, 0);
                OwnerScene.Sounds.Play("EnemyShoot", .8f);
            }
        }
    }
}
