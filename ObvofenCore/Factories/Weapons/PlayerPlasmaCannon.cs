/*
 * Fires plasma projectiles at a fixed rate. For the player, shots go along the master's facing
 * while shoot is held. For an enemy master, shots go straight at the player ship, but only while
 * the master is fully opaque and within 6 units. Only player shots use ammo and play the cannon
 * sound.
 */
namespace Obvofen.Core.Factories.Weapons
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Obvofen.Core.Managers;
    using Obvofen.Core.Factories.Scenes;

    public class PlayerPlasmaCannon : Weapon
    {
        #region Constant Strings

        private const string STR_PLASMA = "Plasma";
        
        private const string STR_PLAYER_PLASMA_CANNON = "PlayerPlasmaCannon";

        #endregion

        #region Fields

        private float thisRotationY;

        private Vector3 rot = Vector3.Zero;
        
        #endregion

        public PlayerPlasmaCannon(WeaponManager owner, bool isEnabled, bool isPlayerWeapon)
            : base(owner, 10, "Plasma Cannon", isEnabled, isPlayerWeapon, true, TimeSpan.FromMilliseconds(50))
        {
            // Doubles the ammo set by the base constructor and makes that the maximum.
            Ammo *= 2;
            MaxAmmo = Ammo;
            thisRotationY = 0.01f;
            ProjectileIndex = 1;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Ammo < 0)
            {
                Ammo = 0;
            }

            // With no ammo the weapon does nothing, in either mode.
            if (Ammo == 0)
            {
                return;
            }

            if (thisRotationY != Owner.Master.RotationY)
            {
                thisRotationY = Owner.Master.RotationY;
                // RotationY is in degrees; rot is recomputed only when the rotation changes.
                rot = Vector3.Transform(Vector3.Forward, Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
            }

            if (IsPlayerWeapon)
            {
                // Shoot must be held and AccumulatedFireTime must be past FireRate, which is 50 ms
                // here. Resetting the timer on each shot spaces the shots by at least that
                // interval.
                if (ShootIsDown && AccumulatedFireTime > FireRate)
                {
                    AccumulatedFireTime = TimeSpan.Zero;
                    // Shoot the plasma projectile.
                    this.OwnerScene.Projectiles.Shoot(ProjectileType.PlayerPlasmaCannon, ref this.Owner.Master.Position, ref rot, this.Owner.Master.RotationY);
                    // Play the Cannon's sound effect.
                    this.Owner.Master.Owner.Sounds.Play(STR_PLASMA, 1f, 0, 0.2f);

                    Ammo--;

                    if (Ammo < 0)
                    {
                        Ammo = 0;
                        return;
                    }
                }
            }
            else
            {
                // An enemy master whose first mesh is below full opacity does not fire.
                if (this.Owner.Master.Model.Meshes[0].Opacity < 1.0f)
                {
                    return;
                }

                if (AccumulatedFireTime > FireRate)
                {
                    // The timer is reset even when the player is out of range, so a shot happens
                    // only when a reset finds the player within 6 units.
                    AccumulatedFireTime = TimeSpan.Zero;
                    if (this.Owner.Master.DistanceFromPlayer < 6f)
                    {
                        // Aims from the master's position straight at the player ship, ignoring
                        // the master's facing.
                        Vector3 forward = Vector3.Normalize(OwnerScene.PlayerShip.Position - Owner.Master.Position);
                        // Shoot the plasma projectile.
                        this.OwnerScene.Projectiles.Shoot(ProjectileType.SkarKagePlasmaCannon, ref this.Owner.Master.Position, ref forward, this.Owner.Master.RotationY);
                    }
                }
            }
        }
    }
}
