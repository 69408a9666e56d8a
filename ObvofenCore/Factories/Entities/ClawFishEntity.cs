/*
 * The creature waits until two seconds into the scene, and then each Update chooses one of three
 * modes. It chases for a while after being hit, chases while the player is between 0.2 and 6 units
 * away, and otherwise roams the grid. Both chase modes move 1% of the way toward the player each
 * frame. While roaming, Position is interpolated from lastPos to nextPos, and NextDirection picks
 * a new one-unit step each time the fraction reaches 1. Face only sets a target yaw, which Update
 * then turns RotationY toward. Both CanMove overloads recentre the shared sphere field before
 * testing level collision and the player's position.
 */
using Obvofen.Core.Factories.Scenes;
using TalreNo;
using Microsoft.Xna.Framework;
using System;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// Roams the map one unit at a time in grid directions, and chases the player when near or
    /// recently hit.
    /// </summary>
    public class ClawFishEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Enemies/ClawFish";

        /// <summary>
        /// Scratch sphere of radius 1; its centre is overwritten by every CanMove call, so its
        /// value between calls means nothing.
        /// </summary>
        BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 1);
        /// <summary>
        /// Endpoints of the current roaming step; Update lerps Position between them using
        /// movementFract.
        /// </summary>
        Vector3 lastPos, nextPos;
        /// <summary>
        /// Progress through a roaming step, from 0 to about 1, rising 0.01 per roaming frame, so a
        /// step takes roughly 100 frames.
        /// </summary>
        float movementFract = 0;
        /// <summary>
        /// Read by NextDirection as 0 north, 1 east, 2 south, 3 west; it starts at 0, so north is
        /// tried first.
        /// </summary>
        int lastDir;
        float desiredRotationY;
        public bool InRange;
        /// <summary>
        /// Remaining forced-chase time, reduced by each frame's elapsed game time.
        /// </summary>
        public TimeSpan TakingDamage = TimeSpan.Zero;
        public ClawFishEntity(PlayScene owner, Vector3 origin)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            Position = origin;
            lastPos = origin;
            nextPos = origin;
            Health *= 2f;
            // If no free direction is found, nextPos stays equal to origin and the creature sits
            // still until the next step is due.
            NextDirection();
            Weapons.Add(new Weapons.ClawFishWeapon(Weapons, true));
        }
        internal override void TakeDamage(float Damage, DamageSource source)
        {
            base.TakeDamage(Damage,source);
            // Being hit makes it chase the player for the next 500 ms, whatever the distance.
            TakingDamage = TimeSpan.FromMilliseconds(500);
        }

        private void StepAside()
        {
            Position += Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.PiOver2 + MathHelper.ToRadians(RotationY))) * 0.05f;
        }
        public override void Update(GameTime gameTime)
        {
            // Stays idle for the first two seconds of the scene.
            if(Owner.SceneTime<TimeSpan.FromSeconds(2))
            { return; }
            base.Update(gameTime);
            // base.Update still runs while frozen; only this entity's own movement and turning are
            // skipped.
            if (IsFrozen) return;

            if(TakingDamage>TimeSpan.Zero)
            {
                TakingDamage -= gameTime.ElapsedGameTime;
                InRange = true;
                Face(ref Owner.PlayerShip.Position);
                // With the player 5 units away, this target is 0.05 units closer.
                var playerPos = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.01f);
                // This chase tests with radius 0.3, while the proximity chase below uses 0.6.
                if (CanMove(ref playerPos, 0.3f, 0.6f))
                {
                    // All three positions are reset so roaming resumes from here without jumping
                    // back.
                    Position = lastPos = nextPos = playerPos;
                }
            }
            else if (DistanceFromPlayer < 6 && DistanceFromPlayer > 0.2f)
            {
                // At 0.2 units or closer, or at 6 or more, the creature falls through to roaming.
                InRange = true;
                Face(ref Owner.PlayerShip.Position);
                var playerPos = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.01f);
                if (CanMove(ref playerPos, 0.6f, 0.6f))
                {
                    Position = lastPos = nextPos = playerPos;
                }
            }
            else
            {
                InRange = false;
                // A step that has reached its end picks the next one before interpolating, so the
                // new step starts at its lastPos.
                if (movementFract >= 1)
                {
                    NextDirection();
                    Face(ref nextPos);
                }
                // The fraction is used before it is increased, so the first frame of a step sits
                // at lastPos.
                Position = Vector3.Lerp(lastPos, nextPos, movementFract);
                movementFract += 0.01f;
            }
            if (desiredRotationY != RotationY)
            {
                // Within 10 degrees it snaps to the target; otherwise it turns 5 degrees per
                // frame.
                if (MathHelper.Distance(desiredRotationY, RotationY) < 10f)
                {
                    RotationY = desiredRotationY;
                }
                // After a snap the angles are equal and neither branch runs; otherwise, from 0
                // toward 30 it goes 5, 10, 15, 20, 25, then snaps to 30. Angles are compared as
                // plain numbers, with no wrapping at 360.
                if (desiredRotationY < RotationY)
                {
                    RotationY -= 5f;
                }
                if (desiredRotationY > RotationY)
                {
                    RotationY += 5f;
                }
            }
        }
        private void Face(ref Vector3 p1)
        {
            var p2 = Position;
            // Z is subtracted the other way because Forward is -Z: a target due east gives 0
            // radians (yaw -270), and one due north gives pi/2 (yaw -180).
            float x = (float)Math.Atan2(p2.Z - p1.Z, p1.X - p2.X);
            // Converts the angle to the player or target into the model's yaw in degrees, offset
            // by 270.
            desiredRotationY = MathHelper.ToDegrees(x) - 270;
        }
        /// <summary>
        /// Tries up to 100 times to find a free grid direction, picking a new random one after each
        /// failure; if none is found, the targets stay unchanged.
        /// </summary>
        private void NextDirection()
        {
            // Reset even when no direction is found, so a failed search retries about 100 frames
            // later.
            movementFract = 0;
            bool found = false;
            int attempts = 0;
            while (!found && attempts < 100)
            {
                attempts++;
                bool canMove = false;
                // A successful step keeps lastDir, so roaming continues straight until blocked.
                switch (lastDir)
                {
                    case 0:
                        canMove = CanMove(ref Position, Direction.North, 0.5f, 0.5f);
                        if (canMove)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Forward;
                        }
                        break;
                    case 1:
                        canMove = CanMove(ref Position, Direction.East, 0.5f, 0.5f);
                        if (canMove)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Right;
                        }
                        break;
                    case 2:
                        canMove = CanMove(ref Position, Direction.South, 0.5f, 0.5f);
                        if (canMove)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Backward;
                        }
                        break;
                    case 3:
                        canMove = CanMove(ref Position, Direction.West, 0.5f, 0.5f);
                        if (canMove)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Left;
                        }
                        break;
                }
                if (!found)
                {
                    // Next(4) returns 0 to 3 and can repeat a direction that just failed.
                    lastDir = Engine.Randomizer.Next(4);
                }
            }
        }

        private bool CanMove(ref Vector3 nextPos, float radius, float maxDist)
        {
            // Unlike the directional overload, this one always tests from the current Position.
            sphere.Center = Position;
            // If nextPos equals Position, Normalize yields NaN components.
            var direction = Vector3.Normalize(nextPos - Position);
            var canMove1 = !Owner.Level.TestCollision( ref Position, direction, radius, maxDist, false, true);
            // Blocks a move when the player, shifted by the direction, lies inside the 1-unit
            // sphere around the creature.
            var canMove2 = !(sphere.Contains(Owner.PlayerShip.Position + direction) == Microsoft.Xna.Framework.ContainmentType.Contains);
            // A move needs both a clear path in the level and the player outside the shifted
            // sphere.
            return canMove1 && canMove2;
        }
        /// <summary>
        /// Sets the sphere around the tested position before checking.
        /// </summary>
        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            // Each case adds the opposite of its move vector to the player position; the other
            // overload adds the move direction itself.
            switch (direction)
            {
                case Direction.North:
                    return !Owner.Level.TestCollision(
                    ref position, Vector3.Forward, radius, maxDist, false, true)
                    && !(sphere.Contains(Owner.PlayerShip.Position + Vector3.Backward) == Microsoft.Xna.Framework.ContainmentType.Contains);
                case Direction.South:
                    return !Owner.Level.TestCollision(
                    ref position, Vector3.Backward, radius, maxDist, false, true)
                    && !(sphere.Contains(Owner.PlayerShip.Position + Vector3.Forward) == Microsoft.Xna.Framework.ContainmentType.Contains);
                case Direction.East:
                    return !Owner.Level.TestCollision(
                    ref position, Vector3.Right, radius, maxDist, false, true)
                    && !(sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) == Microsoft.Xna.Framework.ContainmentType.Contains);
                case Direction.West:
                    return !Owner.Level.TestCollision(
                    ref position, Vector3.Left, radius, maxDist, false, true)
                    && !(sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) == Microsoft.Xna.Framework.ContainmentType.Contains);
            }
            // A direction not matched above counts as blocked.
            return false;
        }
    }
}
