/*
 * Loads every level map and each model the entities use through the game's SharedContent on the
 * game thread, then checks the rules the play scene leans on. Levels are checked for their count
 * and names, wall clearance at the spawn, keys, the star, the finish and the boss setup, and that
 * each boss fights once in a fixed level. Models are checked for non-empty meshes and for the mesh
 * names their entities look up.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Obvofen.Core;
using TalreNo;
using TalreNo.Modelling;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// The levels and models load through the game's own content loading and obey the rules
    /// the play scene relies on.
    /// </summary>
    [Collection("Game")]
    public class LevelContentTests
    {
        /// <summary>
        /// Enemy type names counted as bosses; the level test expects each one in exactly one map.
        /// </summary>
        private static readonly string[] Bosses = { "BugBot", "EyeBot", "GiantClawFish", "Adeamus", "BrainBot", "SkullSentry", "DeathTank", "ArmouredQueen" };

        private readonly GameHost host;

        public LevelContentTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Projects p onto segment ab and clamps it to the segment's ends. For p = (2, 0, 1), a =
        /// (0, 0, 0) and b = (4, 0, 0), the dot product is 8, so t = 8 / 16 = 0.5, the closest
        /// point is (2, 0, 0) and the distance is 1.
        /// </summary>
        private static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var t = MathHelper.Clamp(Vector3.Dot(p - a, b - a) / Vector3.DistanceSquared(a, b), 0, 1);
            return Vector3.Distance(p, a + (b - a) * t);
        }

        [Fact]
        public void EveryLevelLoadsAndObeysThePlaySceneRules()
        {
            // The ToList runs the lazy Select inside Invoke, so every load happens on the game
            // thread that owns SharedContent.
            var maps = host.Invoke(() => ObvofenLevel.GetLevelPaths().Select(path =>
            {
                var model = Engine.SharedContent.Load<ObvofenMapModel>(path);
                // Each mesh of the loaded model must have a map entry of the same name.
                Assert.All(model.Meshes, mesh => Assert.NotNull(model.Map[mesh.Name]));
                return model.Map;
            }).ToList());

            Assert.Equal(30, maps.Count);
            // Path order must yield the names Level 1 to Level 30 in sequence, since the boss
            // check below indexes levels by position.
            Assert.Equal(Enumerable.Range(1, 30).Select(i => "Level " + i), maps.Select(m => m.Name));
            foreach (var map in maps)
            {
                // Wall indices come in pairs, and each pair is one segment.
                var walls = map["WorldMesh"].Indices;
                // The first spawn point must stand more than one unit from every wall segment.
                var spawn = map.SpawnPoints[0].Position;
                for (int i = 0; i < walls.Length; i += 2)
                    Assert.True(DistanceToSegment(spawn, map.Positions[walls[i]], map.Positions[walls[i + 1]]) > 1f, map.Name + ": spawn against a wall");
                Assert.InRange(map.Keys.Length, 0, 4);
                // Each key's DoorName must name a door mesh.
                Assert.All(map.Keys, key => Assert.Equal(ObvofenMapMeshType.Door, map[key.DoorName].Type));
                Assert.Single(map.Pickups, p => p.Type == ObvofenMapPickupType.OpenStar);
                Assert.True(map.FinishPoint.Radius > 0);

                var boss = map.Enemies.Where(e => Bosses.Contains(e.Type)).ToList();
                Assert.InRange(boss.Count, 0, 1);
                // A boss level also needs its trigger pickup, a trap door named Door.Trap and an
                // unkeyed exit door.
                if (boss.Count == 1)
                {
                    Assert.Contains(map.Pickups, p => p.Type == ObvofenMapPickupType.BossTrigger);
                    Assert.True(map["Door.Trap"].DoorIsTrap);
                    Assert.NotNull(map["Door.UnkeyedExit"]);
                }
            }
            // Each boss fights once, in the level whose completion unlocks its weapon.
            Assert.Equal(Bosses.OrderBy(b => b), maps.SelectMany(m => m.Enemies).Select(e => e.Type).Where(Bosses.Contains).OrderBy(b => b));
            // The indexes are zero-based, so the bosses sit in levels 4, 8, 12, 16, 20, 24, 27 and
            // 30.
            Assert.Equal(new[] { 3, 7, 11, 15, 19, 23, 26, 29 },
                Enumerable.Range(0, 30).Where(i => maps[i].Enemies.Any(e => Bosses.Contains(e.Type))));
        }

        /// <summary>
        /// Each case names an asset and the meshes its entity looks up by name; the params list may
        /// be empty.
        /// </summary>
        [Theory]
        [InlineData("Models/ObvofenShip")]
        [InlineData("Models/Key")]
        [InlineData("Models/BossKey")]
        [InlineData("Models/Circle_1x1")]
        [InlineData("Models/Enemies/ClawFish")]
        [InlineData("Models/Enemies/DuTank", "Turret")]
        [InlineData("Models/Enemies/Jumper")]
        [InlineData("Models/Enemies/LaserTurret", "Turret")]
        [InlineData("Models/Enemies/SpinDevil")]
        [InlineData("Models/Enemies/TriBot")]
        [InlineData("Models/Enemies/WallTurret")]
        [InlineData("Models/Enemies/QuadBot")]
        [InlineData("Models/Bosses/BugBot", "Body", "Circle.001", "Circle.002", "Circle.003", "Circle.004", "Circle.005", "Antenna.000", "Antenna.001", "Antenna.002")]
        [InlineData("Models/Bosses/BrainBot")]
        [InlineData("Models/Bosses/SkullSentry")]
        [InlineData("Models/Bosses/ArmouredQueen", "Jaw", "Turret.000", "Turret.001", "Turret.002")]
        [InlineData("Models/Bosses/DeathTank_Real", "MainTurret", "MinorTurret.000", "MinorTurret.001", "MinorTurret.002", "MinorTurret.003")]
        [InlineData("Models/Bosses/DeathTank")]
        [InlineData("Models/Bosses/EyeBot")]
        [InlineData("Models/Bosses/Adeamus", "Segment.000", "Segment.001", "Segment.002", "Segment.003", "Segment.004", "Segment.005", "Segment.006", "Segment.007", "Shield")]
        [InlineData("Models/Bosses/GiantClawFish")]
        [InlineData("Models/Pickups/health")]
        [InlineData("Models/Pickups/ammo")]
        [InlineData("Models/Pickups/star")]
        [InlineData("Models/Pickups/weapon")]
        public void EveryModelHasTheMeshesItsEntityLooksUp(string asset, params string[] meshes)
        {
            host.Invoke(() =>
            {
                DiagramModel model = Engine.SharedContent.Load<Obvofen.Pipeline.Lib.DiagramModelContent>(asset);
                Assert.NotEmpty(model.Meshes);
                // Every mesh must have at least one primitive to draw.
                Assert.All(model.Meshes, mesh => Assert.True(mesh.PrimitiveCount > 0));
                Assert.All(meshes, name => Assert.NotNull(model[name]));
                // Adeamus's weapon turns its segments by index.
                if (asset.EndsWith("Adeamus"))
                    Assert.Equal(meshes.Take(8), model.Meshes.Take(8).Select(mesh => mesh.Name));
            });
        }
    }
}
