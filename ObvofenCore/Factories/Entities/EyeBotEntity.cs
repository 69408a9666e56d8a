using System;
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// A boss that, once its boss screen has flashed and faded, hovers toward the player while
    /// keeping its distance, faces the player and fires its plasma cannon at them. It leaves the
    /// Plasma Cannon behind when it dies.
    /// </summary>
    public class EyeBotEntity : ShipEntity
    {
        const string STR_MODEL_PATH = "Models/Bosses/EyeBot";

        PickupEntity reward;

        TimeSpan shootAcc = TimeSpan.Zero;
        TimeSpan shootInterval = TimeSpan.FromMilliseconds(600);

        public EyeBotEntity(PlayScene owner, ObvofenMapEnemy enemy)
            : base(owner, STR_MODEL_PATH, 0.07f, 0.5f)
        {
            Position = enemy.Position;
            Bounds.Radius = 2f;
            Health = 800f;

            // The reward starts hidden and unpickable and is released in Die.
            if (!Engine.PlayerProfile.HasPlasmaCannon)
            {
                ObvofenMapPickup pickup = new ObvofenMapPickup(enemy.Position, ObvofenMapPickupType.PlasmaAmmo);
                pickup.Bounds = new BoundingSphere(pickup.Bounds.Center, pickup.Bounds.Radius * 1.5f);
                pickup.CanPickup = false;
                owner.Entities.Add(reward = new PickupEntity(owner, pickup));
                owner.Level.Model.Map.AddPickup(pickup);
            }
        }

        public override void Update(GameTime gameTime)
        {
            Bounds.Center = Position;
            base.Update(gameTime);
            if (IsFrozen) return;

            if (!Owner.bossScreen.HasFlashed || Owner.bossScreen.Opacity > 0f || Owner.Rules.IsComplete)
                return;

            Face(ref Owner.PlayerShip.Position);

            // Closes in at 0.02 per frame until it is four units away, never through walls.
            if (DistanceFromPlayer > 4f)
            {
                var step = Vector3.Normalize(Owner.PlayerShip.Position - Position) * 0.02f;
                if (!Owner.Level.TestCollision(ref Position, step, 1.5f, 0.5f, false, true))
                    Position += step;
            }

            shootAcc += gameTime.ElapsedGameTime;
            if (shootAcc > shootInterval)
            {
                shootAcc = TimeSpan.Zero;
                Vector3 direction = Vector3.Normalize(Owner.PlayerShip.Position - Position);
                // Shots start one unit out so they leave the boss's own bounds.
                Vector3 start = Position + direction;
                Owner.Projectiles.Shoot(ProjectileType.EyeBotPlasmaCannon, ref start, ref direction, RotationY);
                Owner.Sounds.Play("EnemyShoot", 0.8f);
            }
        }

        public override void Die()
        {
            base.Die();
            Owner.Explode(3, ref Position, 5f);
            Owner.Explode(3, ref Position, 10f);
            Owner.Explode(3, ref Position, 15f);

            if (reward != null)
            {
                reward.Model.Meshes[0].Opacity = 1f;
                reward.Pickup.CanPickup = true;
            }

            Owner.Messages.Show("Boss Defeated: Eye Bot", TimeSpan.FromSeconds(3));
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }

        void Face(ref Vector3 p1)
        {
            Vector3 p0 = Position;
            // The -270 offset lines the model's facing up with the angle, as the Brain Bot's does.
            float angle = (float)Math.Atan2(p0.Z - p1.Z, p1.X - p0.X);
            RotationY = MathHelper.ToDegrees(angle) - 270f;
        }
    }
}
