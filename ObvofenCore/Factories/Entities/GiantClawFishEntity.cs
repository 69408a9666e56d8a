/*
 * Runs the Giant ClawFish boss, which has 2000 health and stays still until the boss screen has
 * flashed and faded out. While recently hit, or when between 0.1 and 10 units from the player, it
 * creeps toward the player. Otherwise it wanders in one-unit grid steps chosen by NextDirection.
 * Face sets a target heading, and Update moves RotationY toward it in 5-unit steps. If the profile
 * lacks the Gravik Pulsar, the constructor places a locked weapon pickup at the spawn point; Die
 * unlocks it, sets off explosions and opens the exit door.
 */
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Obvofen.Core.Factories.Entities
{
    public class GiantClawFishEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Enemies/ClawFish";

        private Vector3 lastPos;
        private Vector3 nextPos;
        private float movementFract;
        private int lastDir;
        /// <summary>
        /// Target heading set by Face, in the same units that Update steps RotationY by 5.
        /// </summary>
        private float desiredRotationY;

        private BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 1f);
        /// <summary>
        /// Countdown restarted by TakeDamage; while it is positive the boss chases the player
        /// regardless of distance.
        /// </summary>
        public TimeSpan TakingDamage = TimeSpan.Zero;

        /// <summary>
        /// True while the boss is chasing the player, false while it wanders.
        /// </summary>
        public bool InRange;

        /// <summary>
        /// Stays null when the player already has the Gravik Pulsar, so Die has nothing to unlock.
        /// </summary>
        PickupEntity reward;

        public GiantClawFishEntity(PlayScene owner, ObvofenMapEnemy baddie)
            : base(owner, MODEL_ASSET, 0.07f, 1f)
        {
            this.Position = baddie.Position;
            this.lastPos = baddie.Position;
            this.nextPos = baddie.Position;
            this.Health = 2000f;
            // Widens the collision bounds by half again, on top of whatever radius the base
            // constructor set.
            this.Bounds.Radius *= 1.5f;

            // lastDir is still 0 here, so the first attempt is North.
            this.NextDirection();

            Weapons.Add(new GiantClawFishWeapon(Weapons, true));

            if (!Engine.PlayerProfile.HasGravikPulsar)
            {
                var pu = new ObvofenMapPickup(baddie.Position, ObvofenMapPickupType.WeaponGiantClaw);
                // The pickup gets bounds 1.5 times larger. It cannot be collected yet, but it is
                // registered with both the scene's entities and the map.
                pu.Bounds = new BoundingSphere(pu.Bounds.Center, pu.Bounds.Radius * 1.5f);
                pu.CanPickup = false;
                owner.Entities.Add(this.reward = new PickupEntity(owner, pu));
                owner.Level.Model.Map.AddPickup(pu);
            }
        }

        internal override void TakeDamage(float Damage, DamageSource source)
        {
            base.TakeDamage(Damage, source);
            // Each hit resets the countdown to a full 500 ms rather than adding to it.
            TakingDamage = TimeSpan.FromMilliseconds(500);
        }

        public override void Update(GameTime gameTime)
        {
            if (Owner.SceneTime < TimeSpan.FromSeconds(2))
            {
                return;
            }

            base.Update(gameTime);

            if (IsFrozen)
            {
                return;
            }

            // Movement and rotation wait until the boss screen has flashed and its opacity has
            // reached 0.
            if (Owner.bossScreen.HasFlashed && Owner.bossScreen.Opacity <= 0f)
            {
                if (TakingDamage > TimeSpan.Zero)
                {
                    // The countdown can go below zero; the next update then takes the
                    // distance-based branch.
                    TakingDamage -= gameTime.ElapsedGameTime;
                    InRange = true;
                    this.Face(ref Owner.PlayerShip.Position);
                    // Each update covers 0.2% of the remaining gap: from 10 units away that is
                    // 0.02 units, and the step shrinks as the boss closes in.
                    var nextPos = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.002f);
                    // Uses a 0.30 collision radius here, compared with 0.6 in the ordinary chase
                    // below.
                    if (this.CanMove(ref nextPos, 0.30f, 0.6f))
                    {
                        // Updating lastPos and nextPos as well means that when wandering resumes,
                        // an unfinished step interpolates between equal points instead of pulling
                        // the boss back.
                        this.Position = this.lastPos = this.nextPos = nextPos;
                    }
                }
                else
                {

                    // At 0.1 units or less the boss stops chasing and falls through to wandering.
                    if (DistanceFromPlayer < 10f && DistanceFromPlayer > 0.1f)
                    {
                        InRange = true;
                        this.Face(ref Owner.PlayerShip.Position);
                        var nextPos = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.002f);
                        if (this.CanMove(ref nextPos, 0.6f, 0.6f))
                        {
                            this.Position = this.lastPos = this.nextPos = nextPos;
                        }
                    }
                    else
                    {
                        InRange = false;
                        if (this.movementFract >= 1f)
                        {
                            this.NextDirection();
                            // Turns the boss toward the newly chosen grid step.
                            this.Face(ref this.nextPos);
                        }
                        this.Position = Vector3.Lerp(this.lastPos, this.nextPos, this.movementFract);
                        this.movementFract += 0.01f;
                    }
                }

                if (this.desiredRotationY != this.RotationY)
                {
                    // Snaps to the target heading once it is within 10; after the snap, neither of
                    // the following branches runs. From 0 toward 40: 5, 10, … 30, 35, then a snap
                    // to 40.
                    if (MathHelper.Distance(this.desiredRotationY, RotationY) < 10)
                    {
                        RotationY = this.desiredRotationY;
                    }
                    if (this.desiredRotationY < this.RotationY)
                    {
                        RotationY -= 5f;
                    }
                    if (this.desiredRotationY > this.RotationY)
                    {
                        RotationY += 5f;
                    }
                }
            }
        }

        private void Face(ref Vector3 p1)
        {
            var p0 = Position;
            // Same angle convention as the tank turret: 0° means the target lies along +X, 90°
            // means it lies toward -Z.
            var at = (float)Math.Atan2(p0.Z - p1.Z, p1.X - p0.X);

            // A target along +X therefore gives a desired heading of -270.
            this.desiredRotationY = MathHelper.ToDegrees(at) - 270f;
        }

        private void NextDirection()
        {
            this.movementFract = 0f;
            var foundNext = false;
            var valueGenerationCount = 0;
            while (!foundNext && valueGenerationCount < 100)
            {
                valueGenerationCount++;
                var canMove = false;
                switch (this.lastDir)
                {
                    case 0:
                        canMove = CanMove(ref Position, Direction.North, 0.5f, 0.5f);
                        if (canMove)
                        {
                            foundNext = true;
                            this.lastPos = this.Position;
                            this.nextPos = this.Position + Vector3.Forward;
                        }
                        break;
                    case 1:
                        canMove = CanMove(ref Position, Direction.East, 0.5f, 0.5f);
                        if (canMove)
                        {
                            foundNext = true;
                            this.lastPos = this.Position;
                            this.nextPos = this.Position + Vector3.Right;
                        }
                        break;
                    case 2:
                        canMove = CanMove(ref Position, Direction.South, 0.5f, 0.5f);
                        if (canMove)
                        {
                            foundNext = true;
                            this.lastPos = this.Position;
                            this.nextPos = this.Position + Vector3.Backward;
                        }
                        break;
                    case 3:
                        canMove = CanMove(ref Position, Direction.West, 0.5f, 0.5f);
                        if (canMove)
                        {
                            foundNext = true;
                            this.lastPos = this.Position;
                            this.nextPos = this.Position + Vector3.Left;
                        }
                        break;
                }
                if (!foundNext)
                {
                    this.lastDir = Engine.Randomizer.Next(0, 4);
                }
            }
        }

        /// <summary>
        /// Chase check: the level is tested from the current Position along the unit direction
        /// toward nextPos. The move is refused if the player, offset by that direction, falls
        /// inside sphere.
        /// </summary>
        private bool CanMove(ref Vector3 nextPos, float radius, float maxDist)
        {
            var dir = Vector3.Normalize(nextPos - Position);
            if (Owner.Level.TestCollision(ref this.Position, dir, radius, maxDist, false, true)) { return false; }
            if (sphere.Contains(Owner.PlayerShip.Position + dir) == ContainmentType.Contains) { return false; }
            return true;
        }

        /// <summary>
        /// Grid-step check, the same as the tank's: it refuses a blocked direction or one whose
        /// next cell lies within 1 unit of the player.
        /// </summary>
        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            switch (direction)
            {
                case Direction.North:
                    if (Owner.Level.TestCollision(ref position, Vector3.Forward, radius, maxDist, false, true)) { return false; }
                    return sphere.Contains(Owner.PlayerShip.Position + Vector3.Backward) != ContainmentType.Contains;
                case Direction.South:
                    if (Owner.Level.TestCollision(ref position, Vector3.Backward, radius, maxDist, false, true)) { return false; }
                    return sphere.Contains(Owner.PlayerShip.Position + Vector3.Forward) != ContainmentType.Contains;
                case Direction.East:
                    if (Owner.Level.TestCollision(ref position, Vector3.Right, radius, maxDist, false, true)) { return false; }
                    return sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) != ContainmentType.Contains;
                case Direction.West:
                    if (Owner.Level.TestCollision(ref position, Vector3.Left, radius, maxDist, false, true)) { return false; }
                    return sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) != ContainmentType.Contains;
            }
            return false;
        }

        public override void Die()
        {
            base.Die();

            // The three explosions differ only in their last argument: 5, 10 and 15.
            Owner.Explode(3, ref this.Position, 5f);
            Owner.Explode(3, ref this.Position, 10f);
            Owner.Explode(3, ref this.Position, 15f);

            if (reward != null)
            {
                // Reveals the held-back reward by making its first mesh opaque and allowing it to
                // be collected.
                reward.Model.Meshes[0].Opacity = 1f;
                reward.Pickup.CanPickup = true;
            }

            Owner.Messages.Show("Boss Defeated: Giant ClawFish", TimeSpan.FromSeconds(3));
            // Opens the map door with the key "Door.UnkeyedExit".
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Opening;
        }
    }
}
