/*
 * Drives a boss-mounted gun that fires in bursts of two seconds on, two seconds off, shooting at
 * the player when its fire timer passes FireRate and the player is within 20 units.
 */
using System;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    /// <summary>
    /// Found in boss.
    /// </summary>
    public class BugBotWeapon : Weapon
    {
        const string STR_BUGBOT_WEAPON = "BugBotWeapon";

        bool firing = false;
        TimeSpan firingAcc = TimeSpan.Zero;

        public BugBotWeapon(
            WeaponManager owner,
            bool isEnabled
            ) : base(owner, 25, STR_BUGBOT_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(100))
        {
            // The base ammo is multiplied by 200, and that total becomes the cap.
            Ammo *= 200;
            MaxAmmo = Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The weapon stays idle while the owner's Body mesh is not fully opaque.
            if (Owner.Master.Model["Body"].Opacity < 1)
            {
                return;
            }

            firingAcc += gameTime.ElapsedGameTime;
            if (firingAcc > TimeSpan.FromSeconds(2))
            {
                firingAcc = TimeSpan.Zero;
                firing = !firing;
            }

            if (AccumulatedFireTime > FireRate &&
                firing)
            {
                // The timer resets even when the player is out of range, so that shot is skipped,
                // not saved.
                AccumulatedFireTime = TimeSpan.Zero;
                if (Owner.Master.DistanceFromPlayer < 20)
                {
                    // The shot spawns two units forward of the owner but aims from the owner's
                    // centre toward the player.
                    Vector3 position = Owner.Master.Position + (Vector3.Forward*2);
                    Vector3 direction = Vector3.Normalize
                        (OwnerScene.PlayerShip.Position - Owner.Master.Position);
                    OwnerScene.Projectiles.Shoot(ProjectileType.BugBotWeapon, ref position, direction, 0);
                    OwnerScene.Sounds.Play("GravikRelease", 1);
                }
            }
        }
    }

}
