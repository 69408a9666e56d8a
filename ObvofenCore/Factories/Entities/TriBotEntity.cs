/*
 * Drives a small enemy that stays invisible and idle for the scene's first two seconds, then fades
 * out over time. It wanders the level in one-unit grid steps, chases the player when within 6
 * units, and flashes back into view and lunges when hit. TakeDamage starts a 500 ms window that
 * Update counts down. Face sets a target yaw, and the end of Update eases RotationY toward it. Two
 * CanMove overloads check level collision and the player's position: one for grid steps, one for
 * free movement toward a look-ahead point.
 */
using System;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class TriBotEntity : ShipEntity
    {
        /// <summary>
        /// Time left in the post-hit window; zero or less means it is not reacting to damage.
        /// </summary>
        public System.TimeSpan TakingDamage = System.TimeSpan.Zero;
        private const string MODEL_ASSET = "Models/Enemies/TriBot";

        private Vector3 lastPos;
        private Vector3 nextPos;
        private float movementFract;
        private int lastDir;
        /// <summary>
        /// Target yaw in degrees, set by Face and approached 5 degrees per update.
        /// </summary>
        private float desiredRotationY;

        private BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 1.0f);

        public bool InRange;

        public void IncreaseOpacity(float opacity)
        {
            // Opacity is clamped to 0..1 after each change, so repeated fades or flashes never
            // overshoot.
            Model.Meshes[0].Opacity += opacity;
            Model.Meshes[0].Opacity = MathHelper.Clamp(Model.Meshes[0].Opacity, 0, 1);
        }

        public TriBotEntity(PlayScene owner, ObvofenMapEnemy enemy)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            Position = enemy.Position;
            lastPos = enemy.Position;
            nextPos = enemy.Position;
            // Doubles whatever health the base constructor set.
            Health *= 2;
            // lastDir is still 0 here, so north is tried first.
            NextDirection();

            //Create weapons
            Weapons.Add(new TriBotWeapon(Weapons, true));
        }

        internal override void TakeDamage(float Damage, DamageSource source)
        {
            base.TakeDamage(Damage, source);

            // Each hit resets the window to 500 ms rather than adding to it.
            TakingDamage = System.TimeSpan.FromMilliseconds(500);
        }

        public override void Update(GameTime gameTime)
        {
            if (Owner.SceneTime < TimeSpan.FromSeconds(2))
                return;

            base.Update(gameTime);

            if (IsFrozen)
                return;

            // Fades by 0.005 per update; during the damage window the +0.1 below gives a net gain
            // of 0.095.
            IncreaseOpacity(-0.005f);

            if (TakingDamage > System.TimeSpan.Zero)
            {
                TakingDamage -= gameTime.ElapsedGameTime;

                InRange = true;
                Face(ref Owner.PlayerShip.Position);
                // Steps 0.5% of the remaining distance toward the player, and only when the
                // look-ahead move is clear.
                var lookAhead = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.005f);
                if (CanMove(ref lookAhead, 0.3f, 0.6f))
                {
                    Position = lastPos = nextPos = lookAhead;
                }
                IncreaseOpacity(0.1f);
            }
            // This is not an else branch of the damage check, so in one update the damaged bot can
            // lunge and also chase at 1%.
            if (DistanceFromPlayer < 6 && DistanceFromPlayer > 0.2f)
            {
                InRange = true;
                Face(ref Owner.PlayerShip.Position);
                var lookAhead = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.01f);
                if (CanMove(ref lookAhead, 0.3f, 0.6f))
                {
                    Position = lastPos = nextPos = lookAhead;
                }
            }
            else
            {
                InRange = false;
                // Wandering: a new grid step is chosen, and faced, only after the previous one
                // completes.
                if (movementFract >= 1)
                {
                    NextDirection();

                    Face(ref nextPos);
                }

                Position = Vector3.Lerp(lastPos, nextPos, movementFract);
                // At 0.01 per update, one unit step takes about 100 updates.
                movementFract += 0.01f;
            }

            // Worked case with the target at 90 and RotationY at 0: 5, 10 … 80 (a gap of exactly
            // 10 is not below 10), then 85, then the gap of 5 snaps it to 90.
            if (desiredRotationY != RotationY)
            {
                if (MathHelper.Distance(desiredRotationY, RotationY) < 10f)
                    RotationY = desiredRotationY;

                if (desiredRotationY < RotationY)
                    RotationY -= 5;

                if (desiredRotationY > RotationY)
                    RotationY += 5;
            }
        }

        private void Face(ref Vector3 p1)
        {
            var p0 = Position;
            var angle = (float)Math.Atan2(p0.Z - p1.Z, p1.X - p0.X);
            // Due east gives atan2 0, so the target is -90; due north (-Z) gives 90 degrees, so
            // the target is 0.
            desiredRotationY = MathHelper.ToDegrees(angle) - 90f;
        }

        private void NextDirection()
        {
            // Same scheme as the boss tank: keep lastDir while open, reroll randomly, up to 100
            // tries. Here the sweep radius is 0.5 and each step is a whole unit.
            movementFract = 0;
            var found = false;
            var attempts = 0;
            while (!found && attempts < 100)
            {
                attempts++;
                var valid = false;

                switch (lastDir)
                {
                    case 0: //N
                        valid = CanMove(ref Position, Direction.North, 0.5f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Forward;
                        }
                        break;
                    case 1: //E
                        valid = CanMove(ref Position, Direction.East, 0.5f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Right;
                        }
                        break;
                    case 2: //S
                        valid = CanMove(ref Position, Direction.South, 0.5f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Backward;
                        }
                        break;
                    case 3: //W
                        valid = CanMove(ref Position, Direction.West, 0.5f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Left;
                        }
                        break;
                }

                if (!found)
                    lastDir = Engine.Randomizer.Next(4);
            }
        }

        private bool CanMove(ref Vector3 nextPos, float radius, float maxDist)
        {
            // The chase branch only runs when the player is more than 0.2 away, so this direction
            // has nonzero length there.
            var dir = Vector3.Normalize(nextPos - Position);
            // The sweep starts from the current Position along dir; the look-ahead point itself
            // only supplies the direction.
            var vecMove = !Owner.Level.TestCollision(ref Position, dir, radius, maxDist, false, true);
            var playerThere = sphere.Contains(Owner.PlayerShip.Position + dir) == ContainmentType.Contains;
            return vecMove && !playerThere;
        }

        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            switch (direction)
            {
                case Direction.North:
                    return !Owner.Level.TestCollision(ref position, Vector3.Forward, radius, maxDist, false, true)
                        && sphere.Contains(Owner.PlayerShip.Position + Vector3.Backward) != ContainmentType.Contains;
                case Direction.South:
                    return !Owner.Level.TestCollision(ref position, Vector3.Backward, radius, maxDist, false, true)
                       && sphere.Contains(Owner.PlayerShip.Position + Vector3.Forward) != ContainmentType.Contains;
                case Direction.East:
                    return !Owner.Level.TestCollision(ref position, Vector3.Right, radius, maxDist, false, true)
                        && sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) != ContainmentType.Contains;
                case Direction.West:
                    return !Owner.Level.TestCollision(ref position, Vector3.Left, radius, maxDist, false, true)
                        && sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) != ContainmentType.Contains;
            }

            return false;
        }
    }
}
