using System;
using Microsoft.Xna.Framework;
using Obvofen.Core;
using Obvofen.Core.Factories.Entities;

namespace Obvofen.Core.Factories.Weapons {
	/// <summary>
	/// The player's rapid-fire laser: while the trigger is held it shoots a fast, light shot along
	/// the ship's heading every 60 ms.
	/// </summary>
	public class PlayerRapidPulveriser : Weapon {

		private const string LASER = "Laser";

		private float thisRotationY;
		private Vector3 rot = Vector3.Zero;

		public PlayerRapidPulveriser(Managers.WeaponManager owner, bool isEnabled)
			: base(owner, 8, "Rapid Pulveriser", isEnabled, true, true, TimeSpan.FromMilliseconds(60)) {
			this.Ammo *= 5;
			this.MaxAmmo = this.Ammo;
			this.thisRotationY = 0.01f;
			// The HUD icon is the pulveriser's group, which sits after the Eye Bot's cannon.
			this.ProjectileIndex = ProjectileType.PlayerRapidPulveriser + 1;
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);

			if (Ammo < 0)
				Ammo = 0;
			if (Ammo == 0)
				return;

			if (thisRotationY != Owner.Master.RotationY) {
				thisRotationY = Owner.Master.RotationY;
				rot = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
			}

			if ((ShootIsDown && AccumulatedFireTime > FireRate) || ShootIsClicked) {
				AccumulatedFireTime = TimeSpan.Zero;
				OwnerScene.Projectiles.Shoot(ProjectileType.PlayerRapidPulveriser, ref Owner.Master.Position, ref rot, Owner.Master.RotationY);
				Owner.Master.Owner.Sounds.Play(LASER, 1f, 0, 0.6f);
				Ammo--;
			}
		}
	}
}
