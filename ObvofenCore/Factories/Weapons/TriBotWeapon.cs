using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    /// <summary>
    /// The tri bot's gun: while the bot is in range of the player it fires a spread of three shots
    /// along its facing every second.
    /// </summary>
    public class TriBotWeapon : Weapon
    {
        private const string STR_TRIBOT_WEAPON = "TriBotWeapon";
        private const float SPREAD = MathHelper.Pi / 12;

        public TriBotWeapon(WeaponManager owner, bool isEnabled)
            : base(owner, 5, STR_TRIBOT_WEAPON, isEnabled, false, true, TimeSpan.FromMilliseconds(1000d))
        {
            this.Ammo *= 100;
            this.MaxAmmo = this.Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            var bot = Owner.Master as TriBotEntity;
            if (!bot.InRange) return;

            if (AccumulatedFireTime > this.FireRate)
            {
                AccumulatedFireTime = TimeSpan.Zero;

                if (OwnerScene.Rules.IsComplete) return;

                // The bot turns its RotationY toward the player while in range.
                float facing = MathHelper.ToRadians(bot.RotationY);
                for (int i = -1; i <= 1; i++)
                {
                    Vector3 trajectory = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(facing + SPREAD * i));
                    OwnerScene.Projectiles.Shoot(ProjectileType.EnemyProjectile, ref Owner.Master.Position, trajectory, bot.RotationY);
                }
                OwnerScene.Sounds.Play("EnemyShoot", 0.8f);
            }
        }
    }
}
