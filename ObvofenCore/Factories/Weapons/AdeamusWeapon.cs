/*
 * Runs the Adeamus boss's attacks once the boss screen has flashed and while the scene rules are
 * not complete. About once per second it fires an aimed AdeBoss shot at the player. While the boss
 * is exploding, each base fire interval sends one AdeExploder outward from every intact segment
 * and hides the shield; in any other state the shield is fully visible. The weapon reads the
 * boss's state, segment flags and mesh rotations through adeEnt.
 */
using System;
using Obvofen.Core.Factories.Entities;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    public class AdeamusWeapon : Weapon
    {
        private AdeamusEntity adeEnt;
        private float segRadians = 0.0f;
        private Vector3 segDirection = Vector3.Zero;
        private Vector3 segPos = Vector3.Zero;
        private Vector3 projScale = Vector3.One * 2;
        private TimeSpan laserAcc = TimeSpan.Zero;
        private TimeSpan laserRate = TimeSpan.FromSeconds(1);

        public AdeamusWeapon(Managers.WeaponManager owner, bool isEnabled)
            : base(owner, 5, "AdeamusWeapon", isEnabled, false, true, TimeSpan.FromMilliseconds(1000))
        {
            // Scales the base ammo by 1000 and makes that the cap.
            Ammo *= 1000;
            MaxAmmo = Ammo;
            // The as cast yields null unless the manager's master is an AdeamusEntity.
            adeEnt = owner.Master as AdeamusEntity;
            // π/4 spacing spreads the 8 segments evenly round a full circle.
            segRadians = MathHelper.PiOver4;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            // Base update runs first, so the base fire timer keeps advancing even before the
            // flash.
            if (!Owner.Master.Owner.bossScreen.HasFlashed)
                return;

            if (OwnerScene.Rules.IsComplete)
                return;

            // This timer runs separately from the base fire time; crossing one second resets it to
            // zero.
            laserAcc += gameTime.ElapsedGameTime;
            if (laserAcc > laserRate)
            {
                laserAcc = TimeSpan.Zero;


                var shootMe = Vector3.Normalize(OwnerScene.PlayerShip.Position - Owner.Master.Position);
                var angle = (float)Math.Atan2(Owner.Master.Position.Z - OwnerScene.PlayerShip.Position.Z, OwnerScene.PlayerShip.Position.X - Owner.Master.Position.X);



                // The projectile's rotation is the aim angle in degrees plus 90.
                OwnerScene.Projectiles.Shoot(ProjectileType.AdeBoss, ref Owner.Master.Position, shootMe, MathHelper.ToDegrees(angle) + 90);
                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }

            if (adeEnt.AD_State == AdeamusState.Exploding)
            {
                if (AccumulatedFireTime > FireRate)
                {
                    AccumulatedFireTime = TimeSpan.Zero;
                    OwnerScene.Sounds.Play("GravikRelease", 1.0f);

                    for (int i = 0; i < 8; i++)
                    {
                        if (!adeEnt.isDestroyed[i])
                        {
                            // Worked case for i = 2 with mesh yaw 0: Forward rotated by π/2 is
                            // Left, times 1.5 gives (-1.5, 0, 0), so the shot spawns 3 units to
                            // the left of the boss.
                            segDirection = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(segRadians * i + adeEnt.Model.Meshes[i].RotationY)) * 1.5f;
                            segPos = adeEnt.Position + (segDirection * 2);
                            //Ensure explosion path is within the level bounds - we don't want them popping up outside
                            if (OwnerScene.Level.Model.Map.Bounds.Contains(segPos + segDirection) != ContainmentType.Disjoint)
                                OwnerScene.Projectiles.Shoot(ProjectileType.AdeExploder, ref segPos, segDirection, 0.0f, ref projScale);
                        }
                    }
                }

                // The shield is hidden for as long as the boss is exploding, whether or not a
                // volley fired this frame.
                adeEnt.Model["Shield"].Opacity = 0;
            }
            else
                adeEnt.Model["Shield"].Opacity = 1f;
        }
    }
}
