/*
 * Drives a boss tank that creeps across the level in half-unit steps, aims a main turret and four
 * minor turrets at the player, and holds back a reward pickup until it dies. The constructor sets
 * health, weapons and turrets and picks a first step. Update runs only after the boss screen has
 * flashed and the first mesh is fully opaque. Each unfrozen update within 25 units of the player
 * moves the body along the current step, turns it toward that step's heading, and re-aims every
 * turret. Die reveals the reward and opens the exit door.
 */
using System;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class DeathTankEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Bosses/DeathTank_Real";

        /// <summary>
        /// lastPos and nextPos are the two ends of the current half-unit step, and Position is
        /// interpolated between them.
        /// </summary>
        private Vector3 lastPos;
        private Vector3 nextPos;

        /// <summary>
        /// movementFract runs from 0 to 1 along the current step; lastDir (0 N, 1 E, 2 S, 3 W) is
        /// the direction tried first for the next step, so the tank keeps heading one way until it
        /// is blocked.
        /// </summary>
        private float movementFract;
        private int lastDir;

        /// <summary>
        /// Stays null when the player profile already has the plasma burner, and Die checks for
        /// that.
        /// </summary>
        private PickupEntity reward;

        internal DeathTankTurret[] Turrets;
        private Direction body_direction;
        /// <summary>
        /// Radius-3 sphere that each CanMove call recentres on the tank, used to check whether the
        /// player stands in the way.
        /// </summary>
        private BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 3f);

        public DeathTankEntity(PlayScene owner, ObvofenMapEnemy enemy)
            : base(owner, MODEL_ASSET, 0.05f, 1.5f)
        {
            Position = lastPos = nextPos = enemy.Position;
            // A random starting direction; NextDirection then fills lastPos, nextPos and
            // body_direction from it.
            lastDir = Engine.Randomizer.Next(4);
            NextDirection();
            Health = 20000f;
            Bounds.Radius = 2.5f;
            MaxShootRange = 30;

            //Create minor turrets
            Turrets = new DeathTankTurret[4];

            for (int i = 0; i < 4; i++)
            {
                // Produces MinorTurret.000 to MinorTurret.003, the four names DeathTankTurret maps
                // to fixed offsets.
                string meshName = String.Format("MinorTurret.00{0}", i);
                Turrets[i] = new DeathTankTurret(this, meshName);
            }
            
            //Create weapons
            Weapons.Add(new DeathTankWeapon(Weapons, true));

            if (!Engine.PlayerProfile.HasPlasmaBurner)
            {
                var tempPickup = new ObvofenMapPickup(enemy.Position, ObvofenMapPickupType.PlasmaBurner);
                // The reward's bounds are enlarged 1.5 times, and it cannot be collected until Die
                // sets CanPickup.
                tempPickup.Bounds = new BoundingSphere(tempPickup.Bounds.Center, tempPickup.Bounds.Radius * 1.5f);
                tempPickup.CanPickup = false;
                owner.Entities.Add(reward = new PickupEntity(owner, tempPickup));
                owner.Level.Model.Map.AddPickup(tempPickup);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Until the boss screen has flashed and the model is fully opaque, even the base
            // update is skipped.
            if (!Owner.bossScreen.HasFlashed || Model.Meshes[0].Opacity < 1.0f)
                return;
            
            base.Update(gameTime);

            if (IsFrozen)
                return;

            // Base update has already run, but beyond 25 units the tank neither moves nor aims.
            if (DistanceFromPlayer > 25)
                return;

            UpdateMovement();
            UpdateMajorTurretRotation();
        }

        private void UpdateMovement()
        {
            // A finished step is replaced before interpolating, so this frame starts the new step
            // at fraction 0.
            if (movementFract >= 1)
            {
                NextDirection();
            }

            Position = Vector3.Lerp(lastPos, nextPos, movementFract);
            // With 0.04 added per update, one half-unit step takes about 25 updates.
            movementFract += 0.04f;

            UpdateBodyRotation();
            // Minor turrets are re-aimed only here, so they track the player only on frames when
            // the tank moves.
            UpdateMinorTurretRotations();
        }

        /// <summary>
        /// Checks the current lastDir first and rolls a random one after each blocked try, allowing
        /// up to 100 tries (a repeated blocked direction still counts as a try). If every try
        /// fails, lastPos and nextPos keep their old values with movementFract at 0.
        /// </summary>
        private void NextDirection()
        {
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
                        valid = CanMove(ref Position, Direction.North, 2f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + (Vector3.Forward * 0.5f);
                            body_direction = Direction.North;
                        }
                        break;
                    case 1: //E
                        valid = CanMove(ref Position, Direction.East, 2f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + (Vector3.Right * 0.5f);
                            body_direction = Direction.East;
                        }
                        break;
                    case 2: //S
                        valid = CanMove(ref Position, Direction.South, 2f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + (Vector3.Backward * 0.5f);
                            body_direction = Direction.South;
                        }
                        break;
                    case 3: //W
                        valid = CanMove(ref Position, Direction.West, 2f, 0.5f);
                        if (valid)
                        {
                            found = true;
                            lastPos = Position;
                            nextPos = Position + (Vector3.Left * 0.5f);
                            body_direction = Direction.West;
                        }
                        break;
                }

                if (!found)
                    lastDir = Engine.Randomizer.Next(4);
            }
        }

        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            // Checks a 2-radius sweep of 0.5 units against level geometry. Worked case for North:
            // the player point shifted one unit Backward lies inside the radius-3 sphere exactly
            // when the player is within 3 units of the spot one unit north of the tank, so the
            // tank will not step toward a player that close.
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

        private void UpdateBodyRotation()
        {
            // Moves RotationY by 1 degree per update toward 270 (West), 0 (South), 90 (East) or
            // 180 (North). There is no wrap-around, so turning from 270 to 0 takes 270 steps.
            if (body_direction == Direction.West && RotationY > 270)
            {
                RotationY -= 1;
            }
            if (body_direction == Direction.West && RotationY < 270)
            {
                RotationY += 1;
            }

            if (body_direction == Direction.South && RotationY > 0)
            {
                RotationY -= 1;
            }
            if (body_direction == Direction.South && RotationY < 0)
            {
                RotationY += 1;
            }

            if (body_direction == Direction.East && RotationY > 90)
            {
                RotationY -= 1;
            }
            if (body_direction == Direction.East && RotationY < 90)
            {
                RotationY += 1;
            }

            if (body_direction == Direction.North && RotationY > 180)
            {
                RotationY -= 1;
            }
            if (body_direction == Direction.North && RotationY < 180)
            {
                RotationY += 1;
            }
        }

        private void UpdateMajorTurretRotation()
        {
            var sourcePosition = Position;
            var targetPosition = Owner.PlayerShip.Position;
            // The angle to the player in radians on the XZ plane, with -Z as the positive axis: a
            // player due east gives 0, due north gives π/2. Subtracting the body's yaw makes the
            // mesh rotation relative to the hull.
            var angle = (float)Math.Atan2(sourcePosition.Z - targetPosition.Z, targetPosition.X - sourcePosition.X);
            Model["MainTurret"].RotationY = angle - MathHelper.ToRadians(RotationY);
        }

        private void UpdateMinorTurretRotations()
        {
            for (int i = 0; i < Turrets.Length; i++)
            {
                Turrets[i].Update();
            }
        }

        public override void Die()
        {
            base.Die();

            Owner.Explode(3, ref Position, 5);
            Owner.Explode(3, ref Position, 10);
            Owner.Explode(3, ref Position, 15);

            // The hidden reward becomes visible and collectable only when this boss dies.
            if (reward != null)
            {
                reward.Model.Meshes[0].Opacity = 1.0f;
                reward.Pickup.CanPickup = true;
            }
            
            Owner.Messages.Show("Boss Defeated: DeathTank", TimeSpan.FromSeconds(3));
            // Looks up the door by its map name, so the map must contain Door.UnkeyedExit.
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }
    }
}
