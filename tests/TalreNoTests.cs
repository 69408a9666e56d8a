/*
 * Tests the TalreNo map code: GMF save and load, OBJ import with an optional _init.lev beside it,
 * diagram files, compiling meshes into geometry, building colliders and the rules read from mesh
 * names. Each test instance makes its own temp folder when it is built, and Dispose, which xUnit
 * calls after each test, deletes it with its contents. WriteFile drops fixture text there. Tests
 * that touch number text run under InCommaCulture, so any read or write following the current
 * culture would break them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using TalreNo;
using TalreNo.Legacy;
using TalreNo.Modelling;
using Xunit;

namespace Obvofen.Tests
{
    public class TalreNoTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("talreno").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A 4 by 4 square on the XZ plane: WorldMesh pairs indices into its four edges as a closed
        /// loop, and Door.Red reuses the edge from (4, 0, 0) to (4, 0, 4).
        /// </summary>
        private static ObvofenMap Square()
        {
            var map = new ObvofenMap { Name = "Square Room", Author = "Tester" };
            map.Positions = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(0, 0, 4) };
            map.Meshes = new[]
            {
                new ObvofenMapMesh("WorldMesh", 0, 1, 1, 2, 2, 3, 3, 0),
                new ObvofenMapMesh("Door.Red", 1, 2)
            };
            return map;
        }

        /// <summary>
        /// Runs the action on a machine whose culture writes decimals with a comma.
        /// </summary>
        internal static void InCommaCulture(Action action)
        {
            // The culture is restored in finally, so a failing action does not leave de-DE in
            // place for later tests.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                action();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GmfWriterAndReaderRoundTripEveryTag() => InCommaCulture(() =>
        {
            var map = Square();
            map.Keys = new[] { new ObvofenMapKey("Key.Red", new Vector3(1.5f, 0, 3)) { DoorName = "Door.Red", Color = new Color(255, 128, 0) } };
            map.AddEnemy(new ObvofenMapEnemy("Serpentine", "Path.A", ObvofenMapEntityDirection.Backward, new Vector3(2, 0, 1)));
            map.AddSpawnPoint(new Vector3(1, 0, 1));
            map.AddPickup(new ObvofenMapPickup(new Vector3(3, 0, 3), ObvofenMapPickupType.BossTrigger));
            map.FinishPoint = new BoundingSphere(new Vector3(3, 0, 1), 0.5f);

            var path = Path.Combine(folder, "room.gmf");
            // Saved and loaded under de-DE, so values such as 1.5 and 0.5 must be written and read
            // with a point.
            map.Save(path);
            var read = ObvofenMap.Load(path);

            Assert.Equal("Square Room", read.Name);
            Assert.Equal("Tester", read.Author);
            Assert.Equal(map.Positions, read.Positions);
            // Meshes come back with Door.Red before WorldMesh, not in the order they were given,
            // and the comparison counts on that order.
            Assert.Equal(new[] { "Door.Red", "WorldMesh" }, read.Meshes.Select(m => m.Name));
            Assert.Equal(map["WorldMesh"].Indices, read["WorldMesh"].Indices);
            var key = Assert.Single(read.Keys);
            Assert.Equal(("Key.Red", new Vector3(1.5f, 0, 3), "Door.Red", new Color(255, 128, 0)), (key.Name, key.Position, key.DoorName, key.Color));
            var enemy = Assert.Single(read.Enemies);
            Assert.Equal(("Serpentine", "Path.A", ObvofenMapEntityDirection.Backward, new Vector3(2, 0, 1)), (enemy.Type, enemy.Constraint, enemy.Direction, enemy.Position));
            Assert.Equal(new Vector3(1, 0, 1), Assert.Single(read.SpawnPoints).Position);
            var pickup = Assert.Single(read.Pickups);
            Assert.Equal((ObvofenMapPickupType.BossTrigger, new Vector3(3, 0, 3)), (pickup.Type, pickup.Position));
            Assert.Equal(map.FinishPoint, read.FinishPoint);
        });

        [Fact]
        public void UnknownGmfTagFailsTheRead()
        {
            // wall is a tag the reader does not know; any ArgumentException, derived types
            // included, passes.
            var path = WriteFile("bad.gmf", "@@VERSION_1_0\ntitle Bad\nwall 0 1\n");
            Assert.ThrowsAny<ArgumentException>(() => ObvofenMap.Load(path));
        }

        [Fact]
        public void ImportObjSplitsKeysOutByNameAndPairsThemWithDoors()
        {
            // Six vertices, the last two, (1,0,1) and (3,0,3), forming the key's only face; OBJ's
            // one-based face numbers become zero-based indices, so f 1 2 gives 0, 1.
            var path = WriteFile("level.obj",
                "v 0 0 0\nv 4 0 0\nv 4 0 4\nv 0 0 4\nv 1 0 1\nv 3 0 3\n" +
                "o WorldMesh\nf 1 2\nf 2 3\nf 3 4\nf 4 1\n" +
                "o Door.A\nf 2 3\n" +
                "o KeyA\nf 5 6\n");

            var map = new ObvofenMap();
            map.ImportObj(path);

            // KeyA is taken out of the meshes and made a key, leaving Door.A ahead of WorldMesh.
            Assert.Equal(new[] { "Door.A", "WorldMesh" }, map.Meshes.Select(m => m.Name));
            Assert.Equal(new short[] { 0, 1, 1, 2, 2, 3, 3, 0 }, map["WorldMesh"].Indices);
            var key = Assert.Single(map.Keys);
            Assert.Equal("KeyA", key.Name);
            // The key sits at the middle of its two vertices: ((1,0,1) + (3,0,3)) / 2 = (2,0,2).
            Assert.Equal(new Vector3(2, 0, 2), key.Position);
            // No _init.lev beside it: the key is paired with the first door, and a finish guessed.
            Assert.Equal(("Door.A", Color.Red), (key.DoorName, key.Color));
            Assert.Equal(new BoundingSphere(Vector3.Zero, 2), map.FinishPoint);
        }

        [Fact]
        public void ImportObjPairsMoreKeysAndDoorsThanThereAreColours()
        {
            // Seven door and key pairs, Door.0 to Door.6 and Key0 to Key6, all on the same two
            // vertices.
            var lines = "v 0 0 0\nv 1 0 0\n" + string.Concat(Enumerable.Range(0, 7).Select(i => "o Door." + i + "\nf 1 2\no Key" + i + "\nf 1 2\n"));
            var map = new ObvofenMap();
            map.ImportObj(WriteFile("level.obj", lines));

            Assert.Equal(7, map.Keys.Length);
            // The seventh key, index 6, gets Red again, the colour the single key in the test
            // above takes, and still pairs with Door.6.
            Assert.Equal(("Door.6", Color.Red), (map.Keys[6].DoorName, map.Keys[6].Color));
        }

        [Fact]
        public void DiagramFileReadsPointDecimalsAndCrlfLines() => InCommaCulture(() =>
        {
            // Face numbers are one-based as in OBJ, so f 1 2 gives indices 0, 1; the point decimal
            // must survive the comma culture.
            var file = new DiagramFile(WriteFile("model.diagram", "o Body\r\nv 1.5 0 2\r\nv 0 0 0\r\nf 1 2\r\n"));

            Assert.Equal(new Vector3(1.5f, 0, 2), file.Positions[0]);
            Assert.True(file.ContainsMeshName("Body"));
            Assert.Equal(new short[] { 0, 1 }, file["Body"].Indices);
        });

        [Fact]
        public void ImportObjReadsTheLevFileBesideIt()
        {
            var obj = WriteFile("level.obj", "v 0 0 0\nv 4 0 0\nv 1 0 1\nv 3 0 3\no WorldMesh\nf 1 2\no KeyA\nf 3 4\n");
            // _init.lev sits in the same folder as the OBJ; its two-number positions map to X and
            // Z with Y zero, so spawn 1,2 becomes (1, 0, 2).
            WriteFile("_init.lev",
                "<level name=\"Imported\"><head><author>Old</author></head>" +
                "<spawns><spawn>1,2</spawn></spawns>" +
                "<entities><key meshtag=\"KeyA\" door=\"Door.B\" color=\"00FF00\"/>" +
                "<enemy type=\"WallTurret\" position=\"3,1\" direction=\"Left\"/>" +
                "<fpoint position=\"2,3\" radius=\"1.5\"/></entities></level>");

            var map = new ObvofenMap();
            map.ImportObj(obj);

            Assert.Equal(("Imported", "Old"), (map.Name, map.Author));
            Assert.Equal(new Vector3(1, 0, 2), Assert.Single(map.SpawnPoints).Position);
            // The lev entry's door and colour take the place of the Door.A and Red the import
            // gives without one.
            Assert.Equal(("Door.B", new Color(0, 255, 0)), (map.Keys[0].DoorName, map.Keys[0].Color));
            var enemy = Assert.Single(map.Enemies);
            // With no constraint attribute the enemy's Constraint is empty, and its position 3,1
            // becomes (3, 0, 1).
            Assert.Equal(("WallTurret", ObvofenMapEntityDirection.Left, new Vector3(3, 0, 1), ""), (enemy.Type, enemy.Direction, enemy.Position, enemy.Constraint));
            Assert.Equal(new BoundingSphere(new Vector3(2, 0, 3), 1.5f), map.FinishPoint);
        }

        [Fact]
        public void CompilingAMapGivesEachEdgeABodyAndTwoCaps()
        {
            // Compiled with 0.1 as the second argument; the bounds below let the geometry reach no
            // more than 0.051 past the square's 0 to 4 span in X.
            var model = new ObvofenMapModel(Square(), 0.1f);

            Assert.Equal(2, model.Meshes.Length);
            var walls = model["WorldMesh"];
            // 4 edges, each a body of 2 triangles and two caps of 8: 18 triangles, 54 corners.
            Assert.Equal(4 * 18, walls.PrimitiveCount);
            Assert.Equal(4 * 54, walls.Vertices.Length);
            Assert.Equal(4 * 54, walls.Indices.Length);
            Assert.Equal(walls.Vertices.Length, walls.VertexCount);
            // The geometry follows the edge: nothing strays further than the caps reach.
            Assert.All(walls.Vertices, v => Assert.InRange(v.Position.X, -0.051f, 4.051f));
            Assert.Contains(walls.Vertices, v => v.Position.X < -0.04f);
            // Door.Red, a single edge, compiles to one edge's 54 corners.
            Assert.Equal(54, model["Door.Red"].Vertices.Length);
        }

        [Fact]
        public void CollidersFollowTheMeshEdges()
        {
            var map = Square();
            // Two more meshes are added before BuildColliders so the traits their names give can
            // be checked.
            map.Meshes = map.Meshes.Concat(new[] { new ObvofenMapMesh("Wall.Outer", 0, 1), new ObvofenMapMesh("Floor.Inner", 1, 2) }).ToArray();
            map.BuildColliders();

            var walls = map["WorldMesh"].Colliders;
            // This sphere's centre is 0.3 from the edge along Z = 0, with radius 0.2, and counts
            // as a hit; the one at the centre, 2 units from every edge with radius 0.5, does not.
            Assert.True(walls.TestCollision(new BoundingSphere(new Vector3(2, 0, 0.3f), 0.2f), 1f));
            Assert.False(walls.TestCollision(new BoundingSphere(new Vector3(2, 0, 2), 0.5f), 1f));
            // A ray from the middle reaches the nearest edge, 2 units away, only when allowed to.
            var ray = new Ray(new Vector3(2, 0, 2), Vector3.Forward);
            Assert.True(walls.TestCollision(ray, 3f));
            Assert.False(walls.TestCollision(ray, 1f));
            // Door.Red's traits must be exactly Door.
            Assert.Equal(ObvofenMapCollisionTrait.Door, map["Door.Red"].Colliders.Traits);
            // Walls are solid, and floors are no doors.
            Assert.Equal(ObvofenMapCollisionTrait.Contact, map["Wall.Outer"].Colliders.Traits);
            Assert.False(map["Floor.Inner"].Colliders.Traits.HasFlag(ObvofenMapCollisionTrait.Door));
        }

        [Fact]
        public void MeshTypeDoorStateAndTrapComeFromTheName()
        {
            // Only names are given; type, door state and trap flag are all read from them.
            var world = new ObvofenMapMesh("WorldMesh");
            var trap = new ObvofenMapMesh("Door.Trap");
            var path = new ObvofenMapMesh("PathA");
            var other = new ObvofenMapMesh("Wall");

            Assert.Equal((ObvofenMapMeshType.WorldMesh, ObvofenMapDoorState.NotDoor, false), (world.Type, world.DoorState, world.DoorIsTrap));
            // Door.Trap is a closed door and a trap; PathA reads as a path, and a bare Wall falls
            // to Other with no door.
            Assert.Equal((ObvofenMapMeshType.Door, ObvofenMapDoorState.Closed, true), (trap.Type, trap.DoorState, trap.DoorIsTrap));
            Assert.Equal(ObvofenMapMeshType.Path, path.Type);
            Assert.Equal((ObvofenMapMeshType.Other, ObvofenMapDoorState.NotDoor), (other.Type, other.DoorState));
        }

        [Fact]
        public void KeyColourRoundTripsAsHex()
        {
            // ToHex writes six lower-case digits and no alpha.
            Assert.Equal("ff8000", GMFWriter.ToHex(new Color(255, 128, 0)));
            // A minimal GMF with two positions, the world mesh and one key whose last field,
            // 1e90ff, is the colour read back.
            var path = WriteFile("key.gmf", "positions 0,0 1,1\nmesh WorldMesh 0 1\nkey Key.A 0,0 Door.A 1e90ff\n");
            Assert.Equal(Color.DodgerBlue, ObvofenMap.Load(path).Keys[0].Color);
        }
    }
}
