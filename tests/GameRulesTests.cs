/*
 * Checks game rules that need no running game: enum values that must coincide, projectile ids that
 * shooters fire against the groups the pool registers, map direction names, ray tests against wall
 * segments, numeric menu options, and vector parsing under a comma culture. Unlike the other test
 * classes it joins no collection and builds its inputs directly.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Obvofen.Core;
using Obvofen.Core.Factories.Projectiles;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Helpers;
using TalreNo;
using Xunit;

namespace Obvofen.Tests
{
    public class GameRulesTests
    {
        /// <summary>
        /// Each case passes only if the boss drop and the ammo type share one enum value, so code
        /// that handles the ammo type also catches the drop.
        /// </summary>
        [Theory]
        [InlineData(ObvofenMapPickupType.RapidPulveriser, ObvofenMapPickupType.PulseAmmo)]
        [InlineData(ObvofenMapPickupType.PlasmaBurner, ObvofenMapPickupType.BurnerAmmo)]
        [InlineData(ObvofenMapPickupType.Proxy, ObvofenMapPickupType.ProxyAmmo)]
        [InlineData(ObvofenMapPickupType.WeaponGiantClaw, ObvofenMapPickupType.GravikAmmo)]
        public void BossDropReachesItsHandler(ObvofenMapPickupType drop, ObvofenMapPickupType handled)
        {
            Assert.Equal(handled, drop);
        }

        [Fact]
        public void EveryShotNamesARegisteredGroup()
        {
            // The groups ProjectilePool.Create registers, in its order.
            var registered = new[]
            {
                ProjectileType.PlayerLaser, ProjectileType.PlayerPlasmaCannon, ProjectileType.EyeBotPlasmaCannon,
                ProjectileType.QuadBotWeapon, ProjectileType.DuTankWeapon, ProjectileType.ClawFishWeapon,
                ProjectileType.LaserTurretWeapon, ProjectileType.BugBotWeapon, ProjectileType.PlayerRapidPulveriser,
                ProjectileType.PlayerGravikPulsar, ProjectileType.PlayerPlasmaBurner, ProjectileType.WallTurretCannon,
                ProjectileType.GiantClawFishWeapon, ProjectileType.AdeamusBlast, ProjectileType.PlayerProxy,
                ProjectileType.PlayerNovaBetty, ProjectileType.EnemyNovaBetty, ProjectileType.PlayerWarhead
            };
            // The list must hold distinct ids, so each Contains check below points at exactly one
            // group.
            Assert.Equal(registered.Length, registered.Distinct().Count());

            // Every id some shooter fires, whether named or literal, must be among the registered
            // groups.
            var shot = new short[]
            {
                ProjectileType.SkarKageLaser, ProjectileType.SkarKagePlasmaCannon, ProjectileType.EnemyProjectile,
                ProjectileType.AdeBoss, ProjectileType.AdeExploder,
                (short)ProjectileID.GiantClawFish, (short)ProjectileID.DeathTankCannon, (short)ProjectileID.DeathTankTurret,
                (short)ProjectileTemplate.Laser, (short)ProjectileTemplate.PlasmaCannon,
                (short)ProjectileTemplate.PlayerPlasmaCannon, (short)ProjectileTemplate.PlayerNovaBetty,
                // The literal ids weapons shoot: laser, bug bot, skull sentry, brain bot and queen, proxy, Nova Betty.
                0, 6, 10, 12, 13, 14
            };
            Assert.All(shot, id => Assert.Contains(id, registered));
            // The ids literal shooters use are the groups they are meant for.
            Assert.Equal(new short[] { ProjectileType.PlayerLaser, ProjectileType.BugBotWeapon, ProjectileType.PlayerProxy, ProjectileType.PlayerNovaBetty },
                new short[] { 0, 6, 13, 14 });
            // A weapon's HUD icon is a position in Create's order.
            Assert.Equal(ProjectileType.PlayerPlasmaBurner, registered[(int)ProjectileTemplate.PlasmaCannon]);
            Assert.Equal(ProjectileType.PlayerWarhead, registered[(int)ProjectileTemplate.NovaBetty]);
        }

        [Fact]
        public void MapDirectionsReadBackByName()
        {
            // Compass names map to relative ones: North is Forward, South is Backward, East is
            // Right and West is Left, while the relative names read as themselves.
            var names = new[] { "North", "South", "East", "West", "Forward", "Backward", "Left", "Right" };
            var expected = new[]
            {
                ObvofenMapEntityDirection.Forward, ObvofenMapEntityDirection.Backward, ObvofenMapEntityDirection.Right, ObvofenMapEntityDirection.Left,
                ObvofenMapEntityDirection.Forward, ObvofenMapEntityDirection.Backward, ObvofenMapEntityDirection.Left, ObvofenMapEntityDirection.Right
            };
            var path = Path.GetTempFileName();
            try
            {
                // Builds a map of two positions, one wall mesh over them and one wall turret per
                // name at (i, 1). The comparison relies on Load keeping the enemies in file order.
                File.WriteAllText(path, "positions 0,0 1,0\nmesh WorldMesh 0 1\n" +
                    string.Join("\n", names.Select((n, i) => string.Format("entity WallTurret {0},1 {1} ", i, n))));
                Assert.Equal(expected, ObvofenMap.Load(path).Enemies.Select(e => e.Direction));
            }
            finally
            {
                // Runs even when the load or the assert throws, so no temp file is left behind.
                File.Delete(path);
            }
        }
    

        [Fact]
        public void ARayHitsADiagonalWallOnlyWhereItCrossesTheSegment()
        {
            // The wall runs along x = z from (0, 0, 0) to (4, 0, 4).
            var v0 = new Vector3(0, 0, 0);
            var v1 = new Vector3(4, 0, 4);
            var wall = new BoundingLine(ref v0, ref v1);

            // Heading along +X at z = 3, the ray meets the wall at (3, 0, 3), 3 units out, which
            // is inside a reach of 10.
            var across = new Ray(new Vector3(0, 0, 3), Vector3.Right);
            Assert.True(wall.Intersects(ref across, 10));
            // Short of the crossing at x = 3.
            Assert.False(wall.Intersects(ref across, 2));
            // Through a corner of the wall's box, beside the wall itself.
            var beside = new Ray(new Vector3(-1, 0, 3), new Vector3(1, 0, 0.5f));
            // This ray enters the wall's bounding box at (0, 0, 3.5) and leaves it at (1, 0, 4),
            // above the line. It meets x = z only at (7, 0, 7), past the segment's end, so a box
            // test alone would report a hit.
            Assert.False(wall.Intersects(ref beside, 10));
        }

        [Fact]
        public void NumericOptionStepsThroughEveryValueFromItsMinimum()
        {
            // The option covers 5 to 10: setting 6 succeeds, and one step back reads 5.
            var option = new MainMenuOption("Level", null, 5, 10);
            Assert.True(option.SetCurrentValue(6));
            Assert.Equal(6, option.GetValue<int>());
            option.PreviousValue();
            Assert.Equal("5", option.GetValue());
            // An index far past the end reads as the highest value, 10, rather than failing.
            option.ValueIndex = 99;
            Assert.Equal("10", option.GetValue());
        }

        [Fact]
        public void VectorsParseWithAPointWhateverTheCulture() => TalreNoTests.InCommaCulture(() =>
        {
            // Under InCommaCulture the comma must still split the components and the point must
            // stay the decimal mark, giving (1.5, 2).
            Assert.Equal(new Vector2(1.5f, 2), XnaHelper.ParseVector2("1.5,2"));
        });
    }
}
