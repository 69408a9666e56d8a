/*
 * Base for weapons owned by a WeaponManager. Update adds elapsed game time to AccumulatedFireTime
 * while the weapon is enabled, and subclasses compare that total with FireRate to pace their
 * shots. The Shoot properties read the engine's input and treat either trigger as the fire
 * control.
 */
using System;
using Obvofen.Core.Managers;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace Obvofen.Core {
	public abstract class Weapon {
		internal static Vector3 BaseDirection = Vector3.Forward;

		internal int ProjectileIndex;
		public WeaponManager Owner;
		public string Name;
		public bool IsAutomatic;
		public bool IsEnabled;
		public TimeSpan FireRate;
		public TimeSpan AccumulatedFireTime;
		public int MaxAmmo;
		public int Ammo;
		public bool IsPlayerWeapon;
		public int Damage;

		/// <summary>
		/// Counts as held when the left trigger button is down or either trigger value is above
		/// zero.
		/// </summary>
		public bool ShootIsDown {
			get {
				return (
					Engine.Input.IsDown(Buttons.LeftTrigger)
					|| Engine.Input.LeftTrigger > 0f
					|| Engine.Input.RightTrigger > 0f
					);
			}
		}

		public bool ShootIsUp {
			get {
				return (
					Engine.Input.IsUp(Buttons.LeftTrigger)
					&& Engine.Input.LeftTrigger == 0f
					&& Engine.Input.RightTrigger == 0f
					);
			}
		}

		public bool ShootIsClicked {
			get {
				return (
					Engine.Input.LeftTriggerClicked
					|| Engine.Input.RightTriggerClicked
					);
			}
		}

		/// <summary>
		/// Goes through the managing ship's owner, so Owner and its Master must both be set before
		/// this is read.
		/// </summary>
		public PlayScene OwnerScene {
			get {
				return this.Owner.Master.Owner;
			}
		}

		/// <summary>
		/// Automatic weapons get a 100 ms fire rate and others get zero. Both constructors start
		/// with 100 of 100 ammo.
		/// </summary>
		public Weapon(WeaponManager owner, int damage, string name, bool isEnabled, bool isPlayerWeapon, bool isAuto) {
			this.Owner = owner;
			this.Damage = damage;
			this.Name = name;
			this.IsAutomatic = isAuto;
			this.IsEnabled = isEnabled;
			this.IsPlayerWeapon = isPlayerWeapon;
			this.FireRate = isAuto ? TimeSpan.FromMilliseconds(100) : TimeSpan.Zero;
			this.AccumulatedFireTime = TimeSpan.Zero;
			this.MaxAmmo = this.Ammo = 100;
		}

		public Weapon(WeaponManager owner, int damage, string name, bool isEnabled, bool isPlayerWeapon, bool isAuto, TimeSpan fireRate) {
			this.Owner = owner;
			this.Damage = damage;
			this.Name = name;
			this.IsAutomatic = isAuto;
			this.IsEnabled = isEnabled;
			this.IsPlayerWeapon = isPlayerWeapon;
			this.FireRate = fireRate;
			this.AccumulatedFireTime = TimeSpan.Zero;
			this.MaxAmmo = this.Ammo = 100;
		}


		public virtual void Update(GameTime gameTime) {
			if (!this.IsEnabled) {
				return;
			}
			this.AccumulatedFireTime += gameTime.ElapsedGameTime;
		}

		public virtual void ChangedFrom() {

		}

	}
}
