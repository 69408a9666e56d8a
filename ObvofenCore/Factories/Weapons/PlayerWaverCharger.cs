/*
 * Implements the player's freeze pulse. On a click it plays two charger animations and a sound at
 * the ship, uses one charge, and freezes for 5 seconds every ship in the projectile pool's
 * collision list within 6 units of the player. Ammo starts at 30 times the base amount.
 */
using System;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Pooling;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Weapons
{
    public class PlayerWaverCharger : Weapon
    {
        public PlayerWaverCharger(Managers.WeaponManager manager)
            : base(manager, 0, "Waver Charger", true, true, false)
        {
            Ammo *= 30;
            MaxAmmo = Ammo;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (ShootIsClicked)
            {
                OwnerScene.Animations.Enqueue(Animations.AnimationTypes.WaverCharger, OwnerScene.PlayerShip.Position, 2, 0, true);
                OwnerScene.Animations.Enqueue(Animations.AnimationTypes.WaverCharger, OwnerScene.PlayerShip.Position, 6, 0, true);
                Ammo--;

                OwnerScene.Sounds.Play("WaverCharger");
                // Distance is measured in full 3D; at exactly 6 units a ship is not frozen.
                foreach (var enemy in ProjectilePool.collisionShips)
                {
                    if (Vector3.Distance(enemy.Position, OwnerScene.PlayerShip.Position) < 6f)
                        enemy.Freeze(TimeSpan.FromSeconds(5));
                }
            }
        }
    }
}
