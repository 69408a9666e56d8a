/*
 * Player laser that fires along the ship's facing. It fires every 100 ms while a trigger is held,
 * or at once when a trigger is released, and uses one ammo per shot.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core;
using Obvofen.Core.Factories.Entities;

namespace Obvofen.Core.Factories.Weapons {
	public class PlayerLaser : Weapon {

		private const string PLAYER_LASER = "PlayerLaser";
		private const string LASER = "Laser";

		private float thisRotationY;
		private Vector3 rot = Vector3.Zero;

		public PlayerLaser(Managers.WeaponManager owner, bool isEnabled)
			: base(owner, 5, "Laser", isEnabled, true, true, TimeSpan.FromMilliseconds(100)) {
			// The base constructor sets Ammo to 100, so this gives 800 shots, and that number is
			// also kept as MaxAmmo.
			this.Ammo *= 8;
			this.MaxAmmo = this.Ammo;
			this.thisRotationY = 0.01f;
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);

			if (Ammo < 0)
				Ammo = 0;
			if (Ammo == 0)
				return;

			// The firing direction is recomputed only when the ship's rotation has changed.
			if (thisRotationY != Owner.Master.RotationY) {
				thisRotationY = Owner.Master.RotationY;
				rot = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
			}

			if (ShootIsDown && AccumulatedFireTime > FireRate) {
				AccumulatedFireTime = TimeSpan.Zero;
				OwnerScene.Projectiles.Shoot(ProjectileType.PlayerLaser, ref Owner.Master.Position, ref rot, Owner.Master.RotationY);
				Owner.Master.Owner.Sounds.Play(LASER, 1f, 0, 0.3f);
				Ammo--;
				if (Ammo < 0) {
					Ammo = 0;
					return;
				}
			} else if (ShootIsClicked) {
				AccumulatedFireTime = TimeSpan.Zero;
				OwnerScene.Projectiles.Shoot(ProjectileType.PlayerLaser, ref Owner.Master.Position, ref rot, Owner.Master.RotationY);
				Owner.Master.Owner.Sounds.Play(LASER, 1f, 0, 0.3f);
				Ammo--;
				if (Ammo < 0)
					Ammo = 0;
			}
		}
	}
}
