/*
 * Drives a boss tank's guns on each update. The main cannon, aimed at the player's ship, fires
 * every five seconds. Four turrets fire along their own facings whenever the accumulated fire time
 * passes the fire rate. Both stop once the scene's rules report completion, and the turrets are
 * read from the owner's master, which must be a DeathTankEntity for dte to be set.
 */
using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    public class DeathTankWeapon : Weapon
    {
        private const string STR_DEATHTANK_WEAPON = "DeathTankWeapon";
        private DeathTankEntity dte;

        private TimeSpan mainAccumulation = TimeSpan.Zero;

        public DeathTankWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 5, STR_DEATHTANK_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(1000d))
        {
            // Multiplies whatever Ammo the base constructor set by 2000 and makes that the
            // maximum.
            this.Ammo *= 2000;
            this.MaxAmmo = this.Ammo;
            this.dte = this.Owner.Master as DeathTankEntity;
        }

        Vector3 traA;
        float shootAngle;
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (OwnerScene.Rules.IsComplete) return;

            // Fire the tank cannon at the player's ship every 5 seconds
            mainAccumulation += gameTime.ElapsedGameTime;
            if (mainAccumulation > TimeSpan.FromSeconds(5.0d))
            {
                // Reset to zero rather than reduced by five seconds, so any overshoot is dropped
                // and the gap between shots is always more than five seconds.
                mainAccumulation = TimeSpan.Zero;

                // The Z difference is negated so that rotating Forward (0,0,-1) by angle minus 90
                // degrees points at the player. With the player straight along +X, angle is 0 and
                // the trajectory becomes (1,0,0), with a shot angle of -90.
                float angle = (float)Math.Atan2(
                    Owner.Master.Position.Z - OwnerScene.PlayerShip.Position.Z,
                    OwnerScene.PlayerShip.Position.X - Owner.Master.Position.X);
                traA = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(angle - MathHelper.PiOver2));

                OwnerScene.Projectiles.Shoot((Int16)ProjectileID.DeathTankCannon, ref Owner.Master.Position, traA, MathHelper.ToDegrees(angle) - 90.0f);
                OwnerScene.Sounds.Play("GravikRelease", 1.0f);
            }

            // when fire rate time has been breaked, then allow the 4 turrets to fire
            if (AccumulatedFireTime > this.FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;

                if (OwnerScene.Rules.IsComplete) return;

                // fire each turret on the top of the main body in the direction it faces
                for (int i = 0; i < 4; i++)
                {
                    // Where is the turret looking?
                    traA = Vector3.Transform(Vector3.Forward, 
                        Matrix.CreateRotationY(dte.Turrets[i].RotationY - MathHelper.ToRadians(90.0f)));

                    // Turrets use the same convention as the cannon: their RotationY in radians,
                    // less 90 degrees.
                    shootAngle = MathHelper.ToDegrees(dte.Turrets[i].RotationY) - 90.0f;
                    
                    OwnerScene.Projectiles.Shoot((Int16)ProjectileID.DeathTankTurret, ref (dte.Turrets[i].WorldPos), traA, shootAngle);
                }

                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }

        }
    }
}
