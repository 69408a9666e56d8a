/*
 * Player weapon with a 20-round magazine that fires PlayerNovaBetty projectiles along the owner's
 * facing. Update clamps ammo and stops once it runs out. It recomputes the forward vector only
 * when the owner's RotationY changes. While ShootIsClicked is set on a player weapon, each update
 * shoots, plays a sound, vibrates the controller and spends one round.
 */
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;
using System;

namespace Obvofen.Core.Factories.Weapons
{
    public class PlayerNovaBettyWeapon : Weapon
    {
        const string STR_PLASMA = "Plasma";

        const string STR_PLAYER_PLASMA_CANNON = "PlayerNovaBetty";

        /// <summary>
        /// Starts at 0.01 so that it differs from a RotationY of 0, forcing rot (initially zero) to
        /// be computed on the first update.
        /// </summary>
        float thisRotationY;
        Vector3 rot = Vector3.Zero;
        Vector3 scale = Vector3.One * 1.5f;

        public PlayerNovaBettyWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 20, "Nova Betty", isEnabled, true, true, TimeSpan.FromMilliseconds(1000))
        {
            Ammo = 20;
            MaxAmmo = Ammo;

            this.thisRotationY = 0.01f;
            this.ProjectileIndex = 15;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            //ammo
            if (Ammo < 0)
            {
                Ammo = 0;
            }
            // With no ammo, nothing else runs, including the heading cache.
            if (Ammo == 0)
            {
                return;
            }

            if (thisRotationY != Owner.Master.RotationY)
            {
                thisRotationY = Owner.Master.RotationY;
                // Rotates Forward (0,0,-1) about Y: a RotationY of 0 keeps (0,0,-1), and 90 gives
                // (-1,0,0).
                rot = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
            }

            if (IsPlayerWeapon && ShootIsClicked)
            {
                // The PlayerNovaBetty group (14) is fired here, not the ProjectileIndex value of 15
                // set in the constructor.
                this.OwnerScene.Projectiles.Shoot(ProjectileType.PlayerNovaBetty, ref this.Owner.Master.Position, ref rot, Owner.Master.RotationY, ref scale);
                OwnerScene.Sounds.Play("GravikRelease", 1f);
                Engine.Input.Vibrate(1.6f, 1.6f);
                Ammo--;
                if (Ammo < 0)
                {
                    Ammo = 0;
                }
            }
        }
    }
}
