/*
 * A charged player weapon. While shoot is held, it banks one charge each time the fire interval
 * has passed, up to five. When ShootIsClicked is set, it fires count + 1 projectiles, each costing
 * one ammo. The shot direction is cached from the master's Y rotation and rebuilt only when that
 * rotation changes.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Projectiles;
using Obvofen.Core;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Obvofen.Core.Factories.Weapons
{
    public class PlayerPlasmaBurner : Weapon
    {
        private const string STR_PLASMA = "Plasma";
        private const string STR_PLAYER_PLASMA_CANNON = "PlayerPlasmaCannon";
        float thisRotationY = 0;
        Vector3 rot = Vector3.Zero;
        int count = 0;
        Vector3 scale = Vector3.One * 1.5f;
        Vector3 scale2 = Vector3.One;
        Vector3 scale3 = Vector3.One * .7f;

        Vector3[] trail = new Vector3[2];
        public PlayerPlasmaBurner(Managers.WeaponManager owner, bool isEnabled)
            :base(
                owner,
                20,
                "Plasma Burner",
                isEnabled,
                true,
                true,
                TimeSpan.FromMilliseconds(1500))
        {
            Ammo *= 2;
            MaxAmmo = Ammo;
            // This nonzero start value makes the first Update compute rot, unless the master's
            // rotation happens to equal it.
            thisRotationY = .01f;
            ProjectileIndex = (byte)ProjectileTemplate.PlasmaCannon;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (Ammo < 0)
                Ammo = 0;

            // With no ammo, the weapon does nothing, and charging also stops.
            if (Ammo == 0)
            {
                return;
            }

            if (thisRotationY != Owner.Master.RotationY)
            {
                thisRotationY = Owner.Master.RotationY;
                rot = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
            }

            if (IsPlayerWeapon)
            {
                if (ShootIsDown && AccumulatedFireTime > FireRate)
                {
                    AccumulatedFireTime = TimeSpan.Zero;
                    count++;
                    OwnerScene.Sounds.Play(STR_PLASMA);
                }
                // Charge is clamped to five, so a single shot fires at most six projectiles.
                if (count > 5)
                    count = 5;

                if (ShootIsClicked)
                {
                    AccumulatedFireTime = TimeSpan.Zero;
                    // Example: three charges fire four projectiles and take four ammo. Ammo can go
                    // negative inside the loop, and the clamp below resets it to zero.
                    for (var i = 0; i < count + 1; i++)
                    {
                        OwnerScene.Projectiles.Shoot((short)ProjectileTemplate.PlayerPlasmaCannon, ref Owner.Master.Position, ref rot, Owner.Master.RotationY, ref scale);
                        Ammo--;
                    }
                    count = 0;
                    Owner.Master.Owner.Sounds.Play("GravikRelease", 1f, 0, .2f);
                    Engine.Input.Vibrate(1.6f, 1.6f);
                    if (Ammo < 0)
                        Ammo = 0;
                }
            }
        }

        /// <summary>
        /// Switching away from this weapon discards any banked charge.
        /// </summary>
        public override void ChangedFrom()
        {
            count = 0;
        }
    }
}
