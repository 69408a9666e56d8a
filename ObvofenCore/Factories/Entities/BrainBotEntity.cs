/*
 * A boss ship that acts only once the player is within 25 units and the boss screen has flashed
 * and faded out. While active, it wanders in half-unit grid steps, turns to face the player, fires
 * a blast every second, and revives a dead ship from the shared collision list every three
 * seconds. When the player lacks a proxy, construction also places a locked Proxy pickup on the
 * boss. Die unlocks that pickup and opens the exit door.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Pooling;

namespace Obvofen.Core.Factories.Entities
{
    public class BrainBotEntity : ShipEntity
    {
        const string STR_MODEL_PATH = "Models/Bosses/BrainBot";

        Vector3 lastPos;
        Vector3 nextPos;
        float movementFract;
        /// <summary>
        /// Direction index 0 to 3 (North, East, South, West). It starts at 0, so the first step
        /// tries North.
        /// </summary>
        int lastDir;

        /// <summary>
        /// Set only when the constructor created a Proxy pickup; Die checks it for null.
        /// </summary>
        PickupEntity reward;
        /// <summary>
        /// Filled on the first active Update and never rebuilt, so ships added to the pool later
        /// are never revived.
        /// </summary>
        ShipEntity[] spawnables;
        ShipEntity entityToSpawn;

        /// <summary>
        /// Radius-2 sphere that CanMove recenters on the boss on each call.
        /// </summary>
        BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 2f);

        TimeSpan spawnAcc = TimeSpan.Zero;
        TimeSpan spawnInterval = TimeSpan.FromSeconds(3);

        TimeSpan shootAcc = TimeSpan.Zero;
        TimeSpan shootInterval = TimeSpan.FromMilliseconds(1000);
        Vector3 shootScale = Vector3.One;

        public BrainBotEntity(PlayScene owner, ObvofenMapEnemy enemy)
            : base(owner, STR_MODEL_PATH, 0.07f, 0.5f)
        {
            // All three positions start equal, so for the first 17 active frames the lerp runs
            // between one point and the boss stands still until the first NextDirection.
            Position = nextPos = lastPos = enemy.Position;
            Bounds.Radius = 2f;
            Health = 10000f;

            if (!Engine.PlayerProfile.HasProxy)
            {
                ObvofenMapPickup pickup = new ObvofenMapPickup(enemy.Position, ObvofenMapPickupType.Proxy);
                // The pickup's radius is enlarged by half, and it stays uncollectable until Die
                // re-enables it.
                pickup.Bounds = new BoundingSphere(pickup.Bounds.Center, pickup.Bounds.Radius * 1.5f);
                pickup.CanPickup = false;
                owner.Entities.Add(reward = new PickupEntity(owner, pickup));
                owner.Level.Model.Map.AddPickup(pickup);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (IsFrozen) return;
            // Beyond the base update, nothing happens while the boss is frozen or more than 25
            // units from the player.
            if (DistanceFromPlayer > 25f) return;

            if (Owner.bossScreen.HasFlashed && Owner.bossScreen.Opacity <= 0f)
            {
                UpdateMovement();

                shootAcc += gameTime.ElapsedGameTime;
                Face(ref Owner.PlayerShip.Position);
                // Uses strict greater-than and resets to zero. A shot therefore fires on the first
                // frame after more than one second of active time, and any overshoot is dropped.
                if (shootAcc > shootInterval)
                {
                    shootAcc = TimeSpan.Zero;
                    Shoot();
                }

                if (spawnables == null)
                {
                    // Excludes laser turrets, spin devils and the boss itself.
                    spawnables = ProjectilePool.collisionShips
                        .Where(t => !(t is LaserTurretEntity) && !(t is SpinDevilEntity) && t != this)
                        .ToArray();
                }

                spawnAcc += gameTime.ElapsedGameTime;
                if (spawnAcc > spawnInterval)
                {
                    spawnAcc = TimeSpan.Zero;
                    SpawnEntity();
                }
            }
        }

        internal override void TakeDamage(float Damage, DamageSource source)
        {
            base.TakeDamage(Damage, source);
        }

        public override void Die()
        {
            base.Die();
            Owner.Explode(3, ref Position, 5f);
            Owner.Explode(3, ref Position, 10f);
            Owner.Explode(3, ref Position, 15f);

            if (reward != null)
            {
                // Shows the pickup at full opacity and lets it be collected.
                reward.Model.Meshes[0].Opacity = 1f;
                reward.Pickup.CanPickup = true;
            }

            Owner.Messages.Show("Boss Defeated: Brain Bot", TimeSpan.FromSeconds(3));
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }

        void UpdateMovement()
        {
            // A move lasts about 17 frames at 0.06 per frame and ends on its target. Once
            // movementFract reaches 1, a new target is chosen from the current position.
            if (movementFract >= 1f)
                NextDirection();

            movementFract += 0.06f;
            Position = Vector3.Lerp(lastPos, nextPos, MathHelper.Min(movementFract, 1f));
        }

        void NextDirection()
        {
            // Keeps the previous direction while CanMove allows it. Otherwise it draws random
            // directions until one passes, giving up after 100 tries. An accepted step targets
            // half a unit from the current position.
            movementFract = 0f;
            bool found = false;
            int attempts = 0;

            while (!found && attempts < 100)
            {
                attempts++;

                Direction direction;
                Vector3 step;
                switch (lastDir)
                {
                    case 0: direction = Direction.North; step = Vector3.Forward; break;
                    case 1: direction = Direction.East; step = Vector3.Right; break;
                    case 2: direction = Direction.South; step = Vector3.Backward; break;
                    case 3: direction = Direction.West; step = Vector3.Left; break;
                    default: direction = Direction.North; step = Vector3.Zero; break;
                }

                if (lastDir >= 0 && lastDir <= 3 && CanMove(ref Position, direction, 1.5f, 0.5f))
                {
                    found = true;
                    lastPos = Position;
                    nextPos = Position + step * 0.5f;
                }

                if (!found)
                    lastDir = Engine.Randomizer.Next(4);
            }
        }

        /// <summary>
        /// A direction passes when the level test along it reports no hit and the player's
        /// position, shifted one unit against that direction, lies outside the 2-unit sphere around
        /// the boss. Example: with the boss at the origin moving North (-Z) and the player at
        /// (0,0,-2.5), the shifted point (0,0,-1.5) is 1.5 away and inside the sphere, so North is
        /// refused. A player at (0,0,2.5) does not block it.
        /// </summary>
        bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            switch (direction)
            {
                case Direction.North:
                    return !Owner.Level.TestCollision(ref position, Vector3.Forward, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Backward) != ContainmentType.Contains;
                case Direction.South:
                    return !Owner.Level.TestCollision(ref position, Vector3.Backward, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Forward) != ContainmentType.Contains;
                case Direction.East:
                    return !Owner.Level.TestCollision(ref position, Vector3.Right, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) != ContainmentType.Contains;
                case Direction.West:
                    return !Owner.Level.TestCollision(ref position, Vector3.Left, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) != ContainmentType.Contains;
                default:
                    return false;
            }
        }

        void SpawnEntity()
        {
            // Reuses the first dead ship in the list instead of creating one, and does nothing
            // when all are alive. The revived ship starts at the boss position with 100 health.
            entityToSpawn = spawnables.FirstOrDefault(t => !t.IsAlive);
            if (entityToSpawn == null) return;

            entityToSpawn.IsEnabled = true;
            entityToSpawn.IsVisible = true;
            entityToSpawn.IsAlive = true;
            entityToSpawn.Health = 100f;
            entityToSpawn.Position = Position;
        }

        void Face(ref Vector3 p1)
        {
            Vector3 p0 = Position;
            // Angle in the XZ plane with Z negated. Example: a player one unit east gives atan2(0,
            // 1) = 0, so RotationY becomes -270.
            float angle = (float)Math.Atan2(p0.Z - p1.Z, p1.X - p0.X);
            RotationY = MathHelper.ToDegrees(angle) - 270f;
        }

        void Shoot()
        {
            // Adds 180 degrees to the facing from Face. With RotationY -270, Forward rotated by
            // -90 degrees is (1,0,0), which points east at that player. The shot starts one unit
            // out along this direction.
            Vector3 direction = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(RotationY + 180f)));
            Vector3 start = Position + direction;
            Owner.Projectiles.Shoot(ProjectileType.AdeamusBlast, ref start, ref direction, 0f, ref shootScale);
        }
    }
}
