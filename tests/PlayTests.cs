/*
 * Drives whole levels of the running game and checks bosses, weapons and pickups against what the
 * player sees happen. Each test starts from a restarted GameHost and marks the profile levels it
 * needs complete. It then starts a level and moves the ship with FlyTo and TurnTo or the pad
 * sticks, polling with RunUntil under an upper bound. Game state is reached through host.Invoke,
 * which also returns the lambda's value. Entities captured once, such as the boss or the
 * SpinDevil, are polled later through those same references.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Obvofen.Core;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using Obvofen.Core.Pooling;
using TalreNo;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// Bosses, weapons and pickups in the running game, driven through the pad stand-in.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameHost host;

        public PlayTests(GameHost host)
        {
            this.host = host;
            // xUnit builds a new instance for each test, so this Restart runs before every test
            // and clears what the previous one left in the game.
            host.Restart();
        }

        /// <summary>
        /// Marks the given zero-based profile levels complete inside host.Invoke, before a level is
        /// started; Complete(0, 1, 2, 7) sets Levels[0] to Levels[2] and Levels[7].
        /// </summary>
        private void Complete(params int[] levels)
        {
            host.Invoke(() =>
            {
                foreach (var index in levels)
                    Engine.PlayerProfile.Levels[index].IsComplete = true;
            });
        }

        [Fact]
        public void BugBotLevelIsWonAndItsDropUnlocksTheRapidPulveriser()
        {
            // Levels 1 to 3 lead here; level 8's Plasma Cannon is the weapon at hand.
            Complete(0, 1, 2, 7);
            host.StartLevel(3);
            host.FlyTo(6, -14);
            // The boss is read once after arrival, so RunUntil can keep polling its IsAlive
            // through this reference.
            var boss = host.Invoke(() => host.Play.bossScreen.Boss);
            Assert.True(host.Invoke(() => host.Play.bossScreen.HasFlashed));
            // Reaching the arena flashes the boss screen and leaves the trap door anything but
            // open.
            Assert.NotEqual(ObvofenMapDoorState.Open, host.Invoke(() => host.Play.Level.Model.Map["Door.Trap"].DoorState));

            // Turn round to face the boss, then hold the trigger; the ship stands still in the
            // boss's fire, so it is given the health to outlast it.
            host.TurnTo(180);
            host.Invoke(() =>
            {
                host.Play.PlayerShip.Health = 1000;
                host.Pad.SetSticks(Vector2.Zero, Vector2.Zero, 0, 1);
            });
            // Stops as soon as the boss dies, or at the bound of 1500.
            host.RunUntil(() => !boss.IsAlive, 1500);
            // The trigger is let go before moving on, so the pad no longer holds it down while
            // flying to the drop.
            host.Invoke(() => host.Pad.Release());
            // With the boss dead, Door.UnkeyedExit must be open.
            Assert.Equal(ObvofenMapDoorState.Open, host.Invoke(() => host.Play.Level.Model.Map["Door.UnkeyedExit"].DoorState));

            // Flying back over the drop picks it up; the selected weapon switching to the Rapid
            // Pulveriser is the sign it was taken.
            host.FlyTo(6, -11);
            host.RunUntil(() => host.Play.PlayerShip.Weapons.SelectedWeapon is PlayerRapidPulveriser, 30);
            // The new weapon's message box closes at once.
            host.RunUntil(() => host.Play.State == PlayScene.PlaySceneState.Playing, 30);
            // Facing forward again, the ship goes through the exit in two legs, and the level must
            // then reach Complete.
            host.TurnTo(0);
            host.FlyTo(6, -20);
            host.FlyTo(6, -30);
            host.RunUntil(() => host.Play.State == PlayScene.PlaySceneState.Complete);
        }

        [Fact]
        public void EveryPlayerWeaponFiresAndHurts()
        {
            // These are the indices whose completion unlocks each weapon in
            // ProfileTests.StarsCountAndWeaponsUnlockByLevel; with them and the Warhead the ship
            // must hold nine weapons.
            Complete(3, 7, 11, 15, 19, 23, 26);
            host.StartLevel(0);
            var weapons = host.Invoke(() =>
            {
                // The Warhead comes only from its pickup; it is added as the pickup adds it.
                host.Play.PlayerShip.Weapons.Add(new PlayerWarhead(host.Play.PlayerShip.Weapons, true), false);
                return host.Play.PlayerShip.Weapons.Count;
            });
            Assert.Equal(9, weapons);
            // Level 0's collision ships must hold exactly one SpinDevil, since Single throws
            // otherwise; it is the target for every weapon.
            var devil = host.Invoke(() => ProjectilePool.collisionShips.OfType<SpinDevilEntity>().Single());

            for (int i = 0; i < weapons; i++)
            {
                // B steps the selection, so it is pressed until weapon i is the selected one.
                while (host.Invoke(() => host.Play.PlayerShip.Weapons.SelectedIndex) != i)
                    host.Press(Microsoft.Xna.Framework.Input.Buttons.B);
                var weapon = host.Invoke(() => host.Play.PlayerShip.Weapons.SelectedWeapon);
                // The Waver Charger's freeze wears off after five seconds.
                host.RunUntil(() => !devil.IsFrozen, 600);
                host.Invoke(() =>
                {
                    // The target is revived at 100 health each round, since an earlier weapon may
                    // have hurt or killed it and the check below compares against 100. Waiting out
                    // the freeze first matters too: a leftover freeze would pass that check at
                    // once.
                    devil.Health = 100;
                    devil.IsAlive = devil.IsEnabled = devil.IsVisible = true;
                    // Mines lie where they are dropped, so the ship drops them close by.
                    float distance = weapon is PlayerProxyWeapon ? 1.5f : 3f;
                    // Vector3.Backward is +Z in XNA, so the ship sits distance units on the
                    // devil's +Z side at RotationY 0, the same place and heading for each weapon.
                    host.Play.PlayerShip.Position = devil.Position + Vector3.Backward * distance;
                    host.Play.PlayerShip.RotationY = 0;
                    host.Pad.SetSticks(Vector2.Zero, Vector2.Zero, 0, 1);
                    // Frames run with the trigger held, inside the same Invoke; ShootIsUp then
                    // being false shows the weapon saw the trigger down.
                    host.Frames(30);
                    Assert.False(weapon.ShootIsUp);
                    host.Pad.Release();
                });
                host.RunUntil(() => devil.Health < 100 || devil.IsFrozen, 400);
                // The Waver Charger is judged by the freeze it causes and every other weapon by
                // lost health; the weapon's name labels a failure.
                Assert.True(weapon is PlayerWaverCharger ? devil.IsFrozen : devil.Health < 100, weapon.Name);
            }
        }

        [Fact]
        public void AWeaponPickupInALevelWithNoBossGivesItsWeapon()
        {
            host.StartLevel(0);
            // The pickup sits at (6, 0, -4) and FlyTo(6, -4) is aimed at its X and Z.
            host.Invoke(() => host.Play.Level.Model.Map.AddPickup(new ObvofenMapPickup(new Vector3(6, 0, -4), ObvofenMapPickupType.PulseAmmo)));
            host.FlyTo(6, -4);
            // Taking the PulseAmmo pickup must leave the Rapid Pulveriser selected.
            Assert.IsType<PlayerRapidPulveriser>(host.Invoke(() => host.Play.PlayerShip.Weapons.SelectedWeapon));
        }

        [Fact]
        public void AProxyMineGoesOffByItselfAfterTwentySeconds()
        {
            host.StartLevel(0);
            host.Invoke(() =>
            {
                // Dropped three units ahead of the ship, clear of walls and enemies.
                var pool = host.Play.Projectiles;
                var position = host.Play.PlayerShip.Position + Vector3.Forward * 3;
                pool.Shoot(ProjectileType.PlayerProxy, ref position, Vector3.Forward, 0);
                // The mine's slot is found as the first active slot in the PlayerProxy group.
                int slot = Array.FindIndex(pool.Slots, s => s.Activated && s.GroupID == ProjectileType.PlayerProxy);
                // Each Update is handed one second of elapsed time, so twenty calls bring the mine
                // to 20 seconds and it is still active; the twenty-first takes it past that and it
                // goes off.
                var second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
                for (int i = 0; i < 20; i++)
                    pool.Update(second);
                Assert.True(pool.Slots[slot].Activated);
                pool.Update(second);
                Assert.False(pool.Slots[slot].Activated);
            });
        }

        [Fact]
        public void AnEnemyShotThatReachesTheShipHurtsIt()
        {
            host.StartLevel(0);
            var health = host.Invoke(() =>
            {
                var ship = host.Play.PlayerShip;
                // The shot starts 0.3 units in front of the ship and flies Backward, the opposite
                // of Forward, back at it; two frames must be enough for it to land.
                var origin = ship.Position + Vector3.Forward * 0.3f;
                host.Play.Projectiles.Shoot(ProjectileType.EnemyProjectile, ref origin, Vector3.Backward, 0);
                host.Frames(2);
                return ship.Health;
            });
            Assert.True(health < 100, "health " + health);
        }

        [Fact]
        public void ThirtyStarsOpenTheWarheadDoorAndItsPickupUnlocksTheWarhead()
        {
            host.Invoke(() =>
            {
                // Every level gets its star and is complete, giving the thirty stars the name
                // refers to; level index 29 is then reopened before it is played.
                foreach (var level in Engine.PlayerProfile.Levels)
                    level.HasStar = level.IsComplete = true;
                Engine.PlayerProfile.Levels[29].IsComplete = false;
            });
            host.StartLevel(29);
            // The ship is put at X 7.5 and flown 3 units along X to 10.5, keeping Z at -32, across
            // the Warhead door.
            host.Invoke(() => host.Play.PlayerShip.Position = new Vector3(7.5f, 0, -32));
            host.FlyTo(10.5f, -32);
            Assert.Equal(ObvofenMapDoorState.Open, host.Invoke(() => host.Play.Level.Model.Map["Door.WarHead"].DoorState));
            // Once through the open door, the Warhead must become the selected weapon within 30.
            host.RunUntil(() => host.Play.PlayerShip.Weapons.SelectedWeapon is PlayerWarhead, 30);
        }
    }
}
