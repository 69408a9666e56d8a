/*
 * Runs an enemy tank that walks the level one unit at a time and shoots at the player when close.
 * Update does nothing during the scene's first two seconds. After base.Update it also stops when
 * the tank is frozen or more than 10 units from the player. Otherwise it advances the walk, and
 * within 5 units it turns the turret toward the player and enables Weapons[0]. NextDirection picks
 * each step: it retries the remembered direction and rerolls at random until CanMove accepts one.
 * UpdateMovement then interpolates from lastPos to nextPos.
 */
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using Microsoft.Xna.Framework;
using System;

namespace Obvofen.Core.Factories.Entities
{
    public class DuTankEntity : ShipEntity
    {
        private const string TURRET = "Turret";
        private const string MODEL_ASSET = "Models/Enemies/DuTank";

        /// <summary>
        /// Endpoints of the current one-unit step; Position is interpolated between them.
        /// </summary>
        private Vector3 lastPos;
        private Vector3 nextPos;
        /// <summary>
        /// Progress along the step, from 0 toward 1, raised by 0.01 per update, so a step takes
        /// roughly 100 updates.
        /// </summary>
        private float movementFract;
        /// <summary>
        /// Direction index used by NextDirection: 0 North, 1 East, 2 South, 3 West; it is kept
        /// across steps, so the tank goes straight until blocked.
        /// </summary>
        private int lastDir;
        private bool isTrackingTarget;

        public float ShootAngle { get; private set; }
        /// <summary>
        /// Unit-radius sphere that CanMove recentres on the tested position before each
        /// player-proximity check.
        /// </summary>
        private BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 1f);

        public DuTankEntity(PlayScene owner, Vector3 origin)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            this.Position = origin;
            this.lastPos = origin;
            this.nextPos = origin;
            // Random.Next's upper bound is exclusive, so this yields 0 to 3.
            this.lastDir = Engine.Randomizer.Next(0, 4);
            // Sets up the first step before any update; if no direction is accepted, lastPos and
            // nextPos stay at origin.
            this.NextDirection();

            this.Weapons.Add(new DuTankWeapon(Weapons, true));

            this.Bump = () =>
            {
                owner.PlayerShip.TakeDamage(0.10f, DamageSource.Enemy);
            };
        }

        public override void Update(GameTime gameTime)
        {
            // During the first two seconds even base.Update is skipped.
            if (Owner.SceneTime < TimeSpan.FromSeconds(2))
            {
                return;
            }

            base.Update(gameTime);

            if (IsFrozen)
            {
                return;
            }

            // Beyond 10 units the tank neither moves nor aims, and Weapons[0].IsEnabled keeps
            // whatever it was last set to.
            if (DistanceFromPlayer > 10f)
            {
                return;
            }

            UpdateMovement();

            if (DistanceFromPlayer < 5f)
            {
                var origin = this.Position;
                var target = this.Owner.PlayerShip.Position;
                // Z is negated so the angle grows counter-clockwise from +X toward Forward (-Z). A
                // player 1 unit along +X gives 0°; a player 1 unit toward -Z gives 90°.
                var at = (float)Math.Atan2(origin.Z - target.Z, target.X - origin.X);
                ShootAngle = MathHelper.ToDegrees(at);
                Model[TURRET].RotationY = MathHelper.ToRadians(ShootAngle + 90f);
                this.isTrackingTarget = true;
            }
            else
            {
                // Out of tracking range the angle drifts by 0.5° per update, and the turret model
                // is left as it is.
                ShootAngle += 0.5f;
                this.isTrackingTarget = false;
            }

            Weapons[0].IsEnabled = this.isTrackingTarget;
        }

        private void UpdateMovement()
        {
            // When a step finishes, NextDirection resets the fraction to 0 and makes the current
            // Position the start of the next step.
            if (this.movementFract >= 1f)
            {
                this.NextDirection();
            }
            this.Position = Vector3.Lerp(this.lastPos, this.nextPos, this.movementFract);
            this.movementFract += 0.01f;
        }

        private void NextDirection()
        {
            this.movementFract = 0f;
            var foundNext = false;
            var valueGenerationCount = 0;
            // Gives up after 100 attempts; lastPos and nextPos then keep their previous values.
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
                    // The reroll may pick the same direction again.
                    this.lastDir = Engine.Randomizer.Next(0, 4);
                }
            }
        }

        /// <summary>
        /// Refuses a move when the level collision test along the direction hits something, or when
        /// the player is near the cell ahead; any other Direction value returns false.
        /// </summary>
        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            switch (direction)
            {
                case Direction.North:
                    if (Owner.Level.TestCollision(ref position, Vector3.Forward, radius, maxDist, false, true)) { return false; }
                    // Contains is true when |player + Backward − tank| ≤ 1, which means the player
                    // is within 1 unit of tank + Forward, the cell being entered.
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
    }
}
