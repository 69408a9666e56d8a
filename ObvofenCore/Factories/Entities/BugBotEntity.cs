/*
 * A boss ship that sways left and right around its spawn X and animates by switching which model
 * meshes are visible. On death it explodes, makes its reward pickup collectable and opens the
 * level's unkeyed exit door. The constructor places it at the map enemy's position, adds its
 * weapon and, only when the player profile lacks the rapid pulveriser, creates a locked pickup at
 * the same spot. Update keeps the bounds on the position, then advances both animations and the
 * sway unless the ship is frozen.
 */
using System;
using System.Linq;
using TalreNo;
using Obvofen.Core;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Weapons;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Factories.Entities
{
    public class BugBotEntity : ShipEntity
    {
        /// <summary>
        /// Time gathered toward the next frame of each animation; a frame advances once more than
        /// 300 ms has built up.
        /// </summary>
        TimeSpan animationA_Elapsed = TimeSpan.Zero;
        TimeSpan animationB_Elapsed = TimeSpan.Zero;

        int animationA_Index;
        int animationB_Index;
		
		const string MODEL_ASSET = @"Models/Bosses/BugBot";
		
        bool moveRight = true;

        /// <summary>
        /// Centre of the sway; the ship stays within about 2 units either side of it.
        /// </summary>
        float baseX;

        /// <summary>
        /// Scratch sphere of radius 3 used only by CanMove; its centre is moved to the tested
        /// position on each call.
        /// </summary>
        BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 3f);
		
		/// <summary>
		/// Stays null when the profile already has the rapid pulveriser, so Die has to check it.
		/// </summary>
		PickupEntity reward;

        public BugBotEntity(PlayScene owner, ObvofenMapEnemy baddie)
            : base(owner, MODEL_ASSET, .7f * .1f, .5f)
        {
            Position = baddie.Position;
            baseX = baddie.Position.X;

            Bounds.Radius = 2f;
            
            AnimationA(new GameTime());
            AnimationB(new GameTime());

            Health = 600;

            this.Weapons.Add(new BugBotWeapon(this.Weapons, true));
			
			if(!Engine.PlayerProfile.HasRapidPulveriser)
			{
		        ObvofenMapPickup pickup = new ObvofenMapPickup(baddie.Position, ObvofenMapPickupType.RapidPulveriser);
		        // The pickup's radius is scaled by 1.5, so a radius of 1 becomes 1.5, keeping its
		        // centre.
		        pickup.Bounds = new BoundingSphere(pickup.Bounds.Center, pickup.Bounds.Radius * 1.5f);
		        // Locked until Die unlocks it, so the reward cannot be collected while the boss
		        // lives.
		        pickup.CanPickup = false;
                // The pickup is registered both as a scene entity and on the map.
                owner.Entities.Add(reward = new PickupEntity(owner, pickup));
		        owner.Level.Model.Map.AddPickup(pickup);
			}
        }

        public override void Update(GameTime gameTime)
        {
            // Bounds are moved before base.Update so that the base logic sees this frame's
            // position.
            Bounds.Center = Position;

            base.Update(gameTime);

            if (IsFrozen) return;

            AnimationA(gameTime);
            AnimationB(gameTime);

            UpdateMovement();
        }

        private void AnimationA(GameTime gameTime)
        {
            animationA_Elapsed += gameTime.ElapsedGameTime;

            // The timer resets to zero rather than subtracting 300, so any time past the threshold
            // is dropped.
            if (animationA_Elapsed.TotalMilliseconds > 300)
            {
                animationA_Elapsed = TimeSpan.Zero;

                animationA_Index += 1;

                // The index cycles 0 to 4, and exactly one of the five circle meshes is opaque at
                // a time.
                if (animationA_Index > 4)
                {
                    animationA_Index = 0;
                }

                Model["Circle.001"].Opacity = animationA_Index == 0 ? 1 : 0;
                Model["Circle.002"].Opacity = animationA_Index == 1 ? 1 : 0;
                Model["Circle.003"].Opacity = animationA_Index == 2 ? 1 : 0;
                Model["Circle.004"].Opacity = animationA_Index == 3 ? 1 : 0;
                Model["Circle.005"].Opacity = animationA_Index == 4 ? 1 : 0;
            }
        }

        private void AnimationB(GameTime gameTime)
        {
            animationB_Elapsed += gameTime.ElapsedGameTime;

            if (animationB_Elapsed.TotalMilliseconds > 300)
            {
                animationB_Elapsed = TimeSpan.Zero;

                animationB_Index += 1;

                // The index cycles 0 to 3, but Antenna.001 is shown at both 1 and 3, so the
                // antenna plays 000, 001, 002, 001 and repeats.
                if (animationB_Index > 3)
                {
                    animationB_Index = 0;
                }

                Model["Antenna.000"].Opacity = animationB_Index == 0 ? 1 : 0;
                Model["Antenna.001"].Opacity = (animationB_Index == 1 || animationB_Index == 3) ? 1 : 0;
                Model["Antenna.002"].Opacity = animationB_Index == 2 ? 1 : 0;
            }
        }

        /// <summary>
        /// The ship moves 0.02 per update, and the direction flips on the update that finds it past
        /// a limit, without moving then. With baseX 10 it walks to 12 in about 100 updates, pauses
        /// one update, then walks back toward 8.
        /// </summary>
        private void UpdateMovement()
        {
            if (moveRight)
            {
                if (Position.X < baseX + 2)
                {
                    Position += new Vector3(.02f, 0, 0);
                }
                else
                {
                    moveRight = false;
                }
            }
            else
            {
                if (Position.X > baseX - 2)
                {
                    Position -= new Vector3(.02f, 0, 0);
                }
                else
                {
                    moveRight = true;
                }
            }
        }

        /// <summary>
        /// Returns true only if the level reports no collision in that direction and the player's
        /// position, shifted one unit back toward the ship, is not inside the radius-3 sphere
        /// around the tested position. Any direction other than East or West gives false.
        /// </summary>
        bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            this.sphere.Center = position;

            switch (direction)
            {
                case Direction.East:
                    return !Owner.Level.TestCollision(ref position, Vector3.Right, radius, maxDist, false, true) && sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) != ContainmentType.Contains;
                case Direction.West:
                    return !Owner.Level.TestCollision(ref position, Vector3.Left, radius, maxDist, false, true) && sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) != ContainmentType.Contains;
            }

            return false;
        }

        public override void Die()
        {
            base.Die();

            Owner.Explode(3, ref this.Position, 5f);
            Owner.Explode(3, ref this.Position, 10f);
            Owner.Explode(3, ref this.Position, 15f);
			
			// Null when no pickup was created because the player already owned the item.
			if(reward != null)
			{
				// Makes the pickup's first mesh fully opaque and lets the player collect it.
				reward.Model.Meshes[0].Opacity = 1;
				reward.Pickup.CanPickup = true;
			}
			
			Owner.Messages.Show("Boss Defeated: Bug Bot", TimeSpan.FromSeconds(3));
			Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }
    }
}
