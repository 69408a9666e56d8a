/*
 * Drives a ship drawn from a diagram model. Move turns a movement kind into a step along the
 * ship's facing and applies it only when the level reports no collision. Update counts down any
 * freeze, runs weapons when the player is close enough, keeps the bounding sphere on the ship and
 * calls Die once health reaches zero. TakeDamage only lowers Health, so death follows on the next
 * unfrozen Update. Dying hides and disables the ship and starts an explosion, which for the
 * player's ship then aborts the level.
 */
using System;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Obvofen.Pipeline.Lib;
using TalreNo.Legacy;


namespace Obvofen.Core.Factories.Entities {
	public class ShipEntity : DiagramEntity {
		private const string STR_EXPLOSION = "Explosion";
		private const string STR_PLAYER = "player";

		private Vector3 moveVec = Vector3.Zero;

		internal float pathWeight;

		public Action Bump { get; set; }
		public BoundingSphere Bounds;
		public float DistanceFromPlayer = 100f;
		public float MaxShootRange = 10f;
		public DiagramPath AttachedPath;
		public WeaponManager Weapons;
		public float Health;
		public bool IsAlive;
		public bool IsComputer;
		private TimeSpan FrozenTime = TimeSpan.Zero;

		internal bool IsFrozen {
			get {
				return this.FrozenTime > TimeSpan.Zero;
			}
		}

		public ShipEntity(PlayScene owner, string diagramAsset, float lineThickness, float scale) :
			base(owner, owner.Content.Load<DiagramModelContent>(diagramAsset)) {
				this.Scale = new Vector3(scale);
			this.Weapons = new WeaponManager(this, new Weapon[] { });
			this.Health = 100;
			this.IsAlive = true;
			this.IsComputer = true;
			this.Bounds = new BoundingSphere(this.Position, 0.3f);
		}

		private void Move(ShipMovement type, float value, GameTime gameTime) {
			Vector3 forward = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(this.RotationY)));
			switch (type) {
				case ShipMovement.Forward:
					moveVec = forward * value;
					break;
				case ShipMovement.Backward:
					var backward = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(MathHelper.ToRadians(this.RotationY)));
					moveVec = backward * value;
					break;
				case ShipMovement.StrafeLeft:
					// Strafing turns the facing by +90 degrees for left and -90 degrees for right.
					// The two rotate cases only change RotationY and return before any collision
					// test.
					var left = Vector3.Transform(forward, Matrix.CreateRotationY(MathHelper.ToRadians(90)));
					moveVec = left * value;
					break;
				case ShipMovement.StrafeRight:
					var right = Vector3.Transform(forward, Matrix.CreateRotationY(MathHelper.ToRadians(-90)));
					moveVec = right * value;
					break;
				case ShipMovement.RotateLeft:
					this.RotationY += value;
					return;
				case ShipMovement.RotateRight:
					this.RotationY -= value;
					return;
				default:
					break;
			}
			var projected = this.Position + moveVec;
			// When the projected position collides, the whole step is skipped and the ship does
			// not move on this call.
			if (Owner.Level.TestCollision(ref projected, moveVec, this == Owner.PlayerShip)) {
				return;
			}
			this.Position += moveVec;
		}


		public override void Update(GameTime gameTime) {
			// A frozen ship skips everything below, including its weapons and the death check.
			if (this.FrozenTime > TimeSpan.Zero) {
				this.FrozenTime -= gameTime.ElapsedGameTime;
				return;
			}

			base.Update(gameTime);
			this.DistanceFromPlayer = Vector3.Distance(this.Position, Owner.PlayerShip.Position);
			// The player's own ship is at distance 0, so under the default MaxShootRange of 10 its
			// weapons update on every unfrozen frame.
			if (this.DistanceFromPlayer < this.MaxShootRange) {
				this.Weapons.Update(gameTime);
			}
			this.Bounds.Center = this.Position;
			if (Health <= 0) {
				this.Die();
			}
		}

		public virtual void Die() {
			this.Owner.Sounds.Play(STR_EXPLOSION);
			this.IsAlive = false;
			// Only the player's ship passes a callback to Explode, which aborts the level.
			if (this.UID == Owner.PlayerShip.UID) {
				this.IsVisible = false;
				this.IsEnabled = false;
				this.Owner.Explode(ref Position, 2.0f,
					() => {
						this.Owner.Rules.AbortLevel();
					}
				);
				return;
			}

			this.IsVisible = false;
			this.IsEnabled = false;
			this.Owner.Explode(ref Position, 2.0f);
		}

		internal virtual void TakeDamage(float Damage, DamageSource source) {
			this.Health -= Damage;
		}

		internal void Freeze(TimeSpan timeSpan) {
			// Starts a five-second freeze, which Update counts down by elapsed game time.
			this.FrozenTime = TimeSpan.FromSeconds(5);
		}
	}
}
