/*
 * A player weapon with five shots that fires a proxy projectile from the owning ship each time
 * shoot is pressed while ammo remains.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Managers;

namespace Obvofen.Core.Factories.Weapons
{
    public class PlayerProxyWeapon : Weapon
    {
        private Vector3 rot = Vector3.Forward;
        private Vector3 scale = Vector3.One * 0.4f;

        public PlayerProxyWeapon(WeaponManager owner, bool isEnabled)
            : base(owner,
            5,
            "Proxy",
            isEnabled,
            true,
            true,
            System.TimeSpan.FromMilliseconds(100))
        {
            this.Ammo = 5;
            MaxAmmo = Ammo;
            this.ProjectileIndex = 13;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Ammo is kept at zero or above, and once it is empty the weapon does nothing until
            // ammo is raised elsewhere.
            if (Ammo < 0)
                Ammo = 0;
            if (Ammo == 0)
                return;

            if (IsPlayerWeapon && ShootIsClicked)
            {
                // Resets the base class's fire timer after each shot.
                AccumulatedFireTime = TimeSpan.Zero;
                // The projectile starts at the ship's position with a forward direction, the
                // ship's Y rotation and a scale of 0.4.
                OwnerScene.Projectiles.Shoot(ProjectileType.PlayerProxy, ref Owner.Master.Position, ref rot, Owner.Master.RotationY, ref scale);
                Ammo--;

                if (Ammo < 0)
                    Ammo = 0;
            }
        }
    }
}
