/*
 * A single-shot player weapon. Each time ShootIsClicked is set, it fires one NovaBetty projectile
 * along the master's facing, plays a sound, vibrates the controller and spends one of its 20 ammo.
 * Once ammo reaches zero, Update returns early.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Projectiles;
using Obvofen.Core;

namespace Obvofen.Core.Factories.Weapons
{
    public class PlayerWarhead : Weapon
    {
        private const string STR_PLASMA = "Plasma";
        private const string STR_PLAYER_PLASMA_CANNON = "PlayerNovaBetty";
        float thisRotationY = 0;
        Vector3 rot = Vector3.Zero;
        Vector3 scale = Vector3.One * 1.5f;

        public PlayerWarhead(Managers.WeaponManager owner, bool isEnabled)
            :base(
                owner,
                20,
                "Warhead",
                isEnabled,
                true,
                true,
                TimeSpan.FromMilliseconds(1000))
        {
            // Ammo is set outright to 20, replacing whatever the base constructor set, and MaxAmmo
            // follows it.
            Ammo = 20;
            MaxAmmo = Ammo;
            // This nonzero seed makes the first Update compute rot when the master's rotation is
            // 0.
            thisRotationY = .01f;
            ProjectileIndex = (byte)ProjectileTemplate.NovaBetty;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (Ammo < 0)
                Ammo = 0;

            if (Ammo == 0)
            {
                return;
            }

            if (thisRotationY != Owner.Master.RotationY)
            {
                thisRotationY = Owner.Master.RotationY;
                // Rotates Forward about Y by the master's angle in degrees; at 90 degrees,
                // (0,0,-1) becomes (-1,0,0).
                rot = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
            }

            if (IsPlayerWeapon)
                if (ShootIsClicked)
                {
                    OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.PlayerNovaBetty, ref Owner.Master.Position, ref rot, Owner.Master.RotationY, ref scale);
                    OwnerScene.Sounds.Play("GravikRelease", 1);
                    Engine.Input.Vibrate(1.6f, 1.6f);
                    Ammo--;
                    if (Ammo < 0)
                        Ammo = 0;
                }
        }
    }
}
