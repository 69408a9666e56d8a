/*
 * Runs the play state of one loaded map. When built, it recolours keys and sets each door's
 * starting state. Each frame it fades doors open or shut, draws door meshes, the other non-world
 * meshes and every key not yet picked up, and answers movement collision probes. The owning
 * PlayScene supplies content, wall colliders, camera, sounds, messages and the boss screen. Door
 * state is the shared thread: TestCollision moves a bumped door from Locked to Closed to Opening
 * and sets the trap door Closing, Update finishes those fades, and Draw skips meshes whose opacity
 * has reached zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalreNo;
using TalreNo.Modelling;
using System.IO;
// ReSharper disable ReplaceWithSingleCallToFirstOrDefault

namespace Obvofen.Core
{
    public class ObvofenLevel
    {
        /// <summary>
        /// Scratch sphere reused by every TestCollision call; its centre and radius are overwritten
        /// at the start of each call, so its value only holds within one probe.
        /// </summary>
        private BoundingSphere testCollisionSphere;
        private const string STR_WORLD = "World";
        public const string STR_WORLD_MESH = "WorldMesh";
        private const string STR_GOT_KEY = "GotKey";
        private const string STR_DENIED = "Denied";
        private const string STR_PATH = "Path.";
        private const string STR_DOOR = "Door.";

        private Core.Factories.Scenes.PlayScene Owner;
        private DiagramModel KeyModel;
        private DiagramModel KeyBossModel;
        /// <summary>
        /// One world matrix shared by both key models: scaled to half size, with only its
        /// translation moved to each key as Draw walks the keys.
        /// </summary>
        private Matrix KeyWorld;
        /// <summary>
        /// Pickup sphere of radius 0.3, recentred on each key in turn during a player probe.
        /// </summary>
        private BoundingSphere KeyCollider;

        public ObvofenMapModel Model { get; internal set; }
        /// <summary>
        /// One trigger per BossTrigger pickup, built in the constructor.
        /// </summary>
        internal ObvofenLevelTrigger[] BossTriggers;

        public PlayerProfileLevel ProfileLevel { get; set; }

        /// <summary>
        /// Lists every level in the game folder's Content/NewLevels, sorted by path. Compiled .xnb files come back as
        /// content names without the extension; .gmf files come back as raw file paths. Any other
        /// file is skipped.
        /// </summary>
        public static string[] GetLevelPaths()
        {
            var paths = new List<string>();
            // The folder is resolved against the executable's base directory, so the current
            // working directory does not matter; if the folder is missing, Directory.GetFiles
            // throws.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content/NewLevels")))
            {
                var info = new FileInfo(file);
                // The extension is lower-cased with its dot removed, so ".Gmf" matches "gmf".
                switch (info.Extension.ToLower().Replace(".", ""))
                {
                    case "xnb":
                        // Builds a content-manager name, for example "Level1.xnb" becomes
                        // "NewLevels/Level1".
                        var contentPath = "NewLevels/" + info.Name.Replace(".xnb", "");
                        paths.Add(contentPath);
                        break;
                    case "gmf":
                        paths.Add(file);
                        break;
                    default: continue;
                }
            }

            // Content names and full .gmf file paths end up in one list, sorted as plain strings.
            return paths.OrderBy(t => t).ToArray();
        }

        public ObvofenLevel(ObvofenMapModel model, Core.Factories.Scenes.PlayScene owner)
        {
            Model = model;
            Owner = owner;
            // Both key models are loaded through the owning scene's content manager, so the
            // PlayScene's Content must be ready before a level is built.
            KeyModel = Owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Key");
            KeyBossModel = Owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/BossKey");

            // The translation starts at zero; Draw moves it to each key's position.
            KeyWorld = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(Vector3.Zero);
            KeyCollider = new BoundingSphere(Vector3.Zero, 0.3F);

            Model.Map.BuildColliders();
            // Each TestCollision call overwrites both centre and radius, so this initial radius of
            // 1 never reaches a query.
            testCollisionSphere = new BoundingSphere(Vector3.Zero, 1);

            int ix;
            // Pure blue keys are recoloured DodgerBlue, which is the colour the pickup message in
            // TestCollision checks to show "Blue Key Acquired".
            for (ix = 0; ix < model.Map.Keys.Length; ix++)
            {
                if (model.Map.Keys[ix].Color == Color.Blue)
                    model.Map.Keys[ix].Color = Color.DodgerBlue;
            }

            // Sets each door's starting state. A door named by a key is tinted that key's colour
            // and Locked. A door with no key is grey; a trap door is also made invisible and Open,
            // while "UnkeyedExit" doors and "Door.WarHead" start Locked. Any other unkeyed door
            // keeps the state the map gave it.
            foreach (var mesh in model.Meshes)
            {
                var map = model.Map[mesh.Name];
                if (map.Type == ObvofenMapMeshType.Door)
                {
                    // Only the first key naming this door is used.
                    var key = model.Map.Keys.FirstOrDefault(t => t.DoorName == mesh.Name);
                    if (key != null)
                    {
                        mesh.Diffuse = key.Color;
                        model.Map[mesh.Name].DoorState = ObvofenMapDoorState.Locked;
                    }
                    else
                    {
                        mesh.Diffuse = Color.Gray;
                        if (map.DoorIsTrap)
                        {
                            // At opacity 0 Draw skips the mesh until a Closing fade raises it
                            // again.
                            mesh.Opacity = 0;
                            model.Map[mesh.Name].DoorState = ObvofenMapDoorState.Open;
                        }
                        if (map.Name.Contains("UnkeyedExit"))
                        {
                            model.Map[mesh.Name].DoorState = ObvofenMapDoorState.Locked;
                        }
                        if (map.Name == "Door.WarHead")
                        {
                            model.Map[mesh.Name].DoorState = ObvofenMapDoorState.Locked;
                        }
                    }
                }
            }
            // Each BossTrigger pickup becomes a sphere of radius 1.5 centred on its position.
            BossTriggers = Model.Map.Pickups.Where(t => t.Type == ObvofenMapPickupType.BossTrigger).Select(t => new ObvofenLevelTrigger(t.Position, 1.5F)).ToArray();
        }

        /// <summary>
        /// Fades doors by 0.05 opacity per call. An Opening door starting at opacity 1 needs about
        /// 20 calls to reach 0, then becomes Open. Closing runs the other way and ends Locked, not
        /// Closed, so the door blocks again.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (var door in Model.Map.Meshes)
            {
                if (door.DoorState == ObvofenMapDoorState.Opening)
                {
                    // The state lives on the map entry, but Opacity lives on the drawn mesh of the
                    // same name, which Draw reads.
                    var model = Model[door.Name];
                    model.Opacity -= 0.05F;
                    if (model.Opacity <= 0)
                    {
                        door.DoorState = ObvofenMapDoorState.Open;
                    }
                }
                if (door.DoorState == ObvofenMapDoorState.Closing)
                {
                    var model = Model[door.Name];
                    model.Opacity += 0.05F;
                    if (model.Opacity >= 1)
                    {
                        door.DoorState = ObvofenMapDoorState.Locked;
                    }
                }
            }
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            // Counter-clockwise culling is set on the shared device at the start of every level
            // draw.
            Engine.Device.RasterizerState = RasterizerState.CullCounterClockwise;

            // Door meshes are drawn with this world matrix, shifted down by 0.005; the other
            // meshes use the given world unchanged.
            var mapWorld = world * Matrix.CreateTranslation(0, -0.005F, 0);

            // View and projection are set once on the shared static shader; World and DiffuseColor
            // are then set per mesh before each Apply.
            DiagramModel.Shader.View = view;
            DiagramModel.Shader.Projection = projection;

            // The first pass draws only meshes named "Door.", and the second pass draws every
            // other mesh, so doors are drawn before the rest. World-type meshes and meshes at
            // opacity 0 are skipped in both passes.
            for (var i = 0; i < Model.Meshes.Length; i++)
            {
                if (Model.Map[Model.Meshes[i].Name].Type == ObvofenMapMeshType.World) continue;
                if (Model.Meshes[i].Name.StartsWith(STR_DOOR) == false) continue;
                if (Model.Meshes[i].Opacity <= 0) continue;
                Engine.Device.SetVertexBuffer(Model.Meshes[i].VertexBuffer);
                Engine.Device.Indices = Model.Meshes[i].IndexBuffer;
                // The colour is scaled by opacity, alpha included: a DodgerBlue door at 0.5
                // opacity draws at about half of each channel, roughly (15, 72, 127).
                DiagramModel.Shader.DiffuseColor = Model.Meshes[i].Diffuse * Model.Meshes[i].Opacity;
                // Each mesh is turned about Y by its own RotationY, then placed by its transform
                // and the map world.
                DiagramModel.Shader.World = Matrix.CreateRotationY(Model.Meshes[i].RotationY) * Model.Meshes[i].Transform * mapWorld;
                DiagramModel.Shader.Apply();
                Engine.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Model.Meshes[i].VertexCount, 0, Model.Meshes[i].PrimitiveCount);
            }

            for (var i = 0; i < Model.Meshes.Length; i++)
            {
                if (Model.Map[Model.Meshes[i].Name].Type == ObvofenMapMeshType.World) continue;
                if (Model.Meshes[i].Name.StartsWith(STR_DOOR)) continue;
                if (Model.Meshes[i].Opacity <= 0) continue;
                Engine.Device.SetVertexBuffer(Model.Meshes[i].VertexBuffer);
                Engine.Device.Indices = Model.Meshes[i].IndexBuffer;
                DiagramModel.Shader.DiffuseColor = Model.Meshes[i].Diffuse * Model.Meshes[i].Opacity;
                DiagramModel.Shader.World = Matrix.CreateRotationY(Model.Meshes[i].RotationY) * Model.Meshes[i].Transform * world;
                DiagramModel.Shader.Apply();
                Engine.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Model.Meshes[i].VertexCount, 0, Model.Meshes[i].PrimitiveCount);
            }

            // Every key not yet picked up is drawn with the shared KeyWorld; names containing
            // ".Boss" use the boss key model.
            foreach (var key in Model.Map.Keys)
            {
                if (key.PickedUp) continue;
                if (key.Name.Contains(".Boss"))
                {
                    // The translation and mesh colour are only rewritten when this key's position
                    // differs from the one last written into KeyWorld.
                    if (KeyWorld.Translation != key.Position)
                    {
                        KeyWorld.Translation = key.Position;
                        KeyBossModel.Meshes[0].Diffuse = key.Color;
                    }
                    KeyBossModel.Draw(ref KeyWorld, ref Owner.Camera);
                }
                else
                {
                    if (KeyWorld.Translation != key.Position)
                    {
                        KeyWorld.Translation = key.Position;
                        KeyModel.Meshes[0].Diffuse = key.Color;
                    }
                    KeyModel.Draw(ref KeyWorld, ref Owner.Camera);
                }
            }
        }

        /// <summary>
        /// Default probe with radius 0.35 and distance 2. Non-player probes collide with the trap
        /// door; player probes don't use that flag.
        /// </summary>
        public bool TestCollision(ref Vector3 pos, Vector3 direction, bool playerTest)
        {
            return TestCollision(ref pos, direction, 0.35F, 2F, playerTest, !playerTest);
        }
        /// <summary>
        /// Returns true when a sphere of the given radius, centred at pos + direction, would hit
        /// something. A player probe also has side effects: boss triggers, door state changes,
        /// sounds, messages and key pickups. For example, pos (0,0,0) with direction (0,0,0.1) and
        /// radius 0.35 tests a sphere at (0,0,0.1).
        /// </summary>
        public bool TestCollision(ref Vector3 pos, Vector3 direction, float radius, float maxDistance, bool playerTest, bool enemiesCollideWithTraps)
        {
            testCollisionSphere.Center = pos + direction;
            testCollisionSphere.Radius = radius;

            // TEST FOR COLLISION BY WALLS
            if (Owner.Colliders.Intersects(ref testCollisionSphere)) return true;

            // TEST FOR COLLISION BY TRIGGERS
            if (playerTest)
            {
                // Triggers test pos itself, not the moved sphere. The first trigger that reports
                // true in this call sets "Door.Trap" to Closing, flashes the boss screen if one
                // exists, and stops the loop.
                foreach (var trigger in BossTriggers)
                {
                    if (trigger.HasTriggered(ref pos))
                    {
                        Model.Map["Door.Trap"].DoorState = ObvofenMapDoorState.Closing;
                        if (Owner.bossScreen != null)
                            Owner.bossScreen.Flash();
                        break;
                    }
                }
            }
            
          

            // TEST FOR COLLISION BY DOORS
            foreach (var door in Model.Map.Meshes.Where(t => t.Type == ObvofenMapMeshType.Door))
            {
                if (door.DoorState == ObvofenMapDoorState.Open) continue;
                // Door colliders are tested against the moved sphere with a fixed distance of 2.
                var doorCollision = door.Colliders.TestCollision(testCollisionSphere, 2F);
                // A Closing door never blocks here; once Update turns it Locked, it blocks again.
                if (doorCollision && door.DoorState != ObvofenMapDoorState.Closing)
                {
                    // Same first-match key lookup as the constructor.
                    var key = Model.Map.Keys.FirstOrDefault(t => t.DoorName == door.Name);
                    // DOOR COLLIDES WITH NON PLAYER ENTITIES
                    if (playerTest == false)
                    {
                        // TRAP DOORS COLLIDE WITH NON VISIBLE ENTITIES
                        if (enemiesCollideWithTraps == true && door.Name == "Door.Trap") return true;
                    }
                    // DOOR COLLIDES WITH PLAYER
                    if (playerTest)
                    {
                        // IS LOCKED AND HAS KEY
                        if (door.DoorState == ObvofenMapDoorState.Locked && key != null && key.PickedUp)
                        {
                            // Using the key only moves the door to Closed and still blocks this
                            // move; a later contact turns Closed into Opening.
                            door.DoorState = ObvofenMapDoorState.Closed;
                            return true;
                        }
                        // IS LOCKED AND IS WARHEAD DOOR
                        if (door.DoorState == ObvofenMapDoorState.Locked && door.Name == "Door.WarHead")
                        {
                            // Every level profile with a star counts. At least 30 are needed.
                            var collectedStars = Engine.PlayerProfile.Levels.Count(t => t.HasStar);
                            // The count covers every level profile with a star. With 29 the door
                            // stays Locked, and the denial message shows on each blocked contact.
                            if (collectedStars >= 30)
                            {
                                door.DoorState = ObvofenMapDoorState.Closed;
                                Owner.Messages.Show("30 Stars Collected, Access Granted", TimeSpan.FromSeconds(3), Color.Green);
                                return true;
                            }
                            Owner.Messages.Show("30 Stars Required, Access Denied", TimeSpan.FromSeconds(3), Color.Red);
                            return true;
                        }
                        // IS LOCKED AND HAS NO KEY
                        if (door.DoorState == ObvofenMapDoorState.Locked && key == null)
                        {
                            // A locked door that no key names, such as the trap door after it
                            // closes, blocks without any sound.
                            return true;
                        }
                        // IS LOCKED AND NEEDS KEY
                        if (door.DoorState == ObvofenMapDoorState.Locked && key != null && key.PickedUp == false)
                        {
                            // A keyed door whose key is still lying in the level plays the denied
                            // sound on every blocked contact.
                            Owner.Sounds.Play(STR_DENIED, 0.8F);
                            return true;
                        }
                        // IS CLOSED
                        if (door.DoorState == ObvofenMapDoorState.Closed)
                        {
                            // Contact with a Closed door starts the fade; once Update turns it
                            // Open, the door loop skips it.
                            door.DoorState = ObvofenMapDoorState.Opening;
                            Owner.Sounds.Play("OpenDoor", 0.5F);
                            return true;
                        }
                        // IS STILL OPENING
                        if (door.DoorState == ObvofenMapDoorState.Opening)
                        {
                            // The door keeps blocking until Update finishes the fade.
                            return true;
                        }
                        // IS A TRAP
                        if (door.DoorIsTrap && door.DoorState == ObvofenMapDoorState.Locked)
                        {
                            return true;
                        }
                        continue;
                    }
                    // Non-player probes reach here, so any door they touch that is neither Open
                    // nor Closing blocks them, trap door or not.
                    return true;
                }
            }

            if (playerTest)
            {
                // Only player probes collect keys, by testing the moved sphere against each key's
                // 0.3 radius sphere; keys already picked up are ignored.
                foreach (var k in Model.Map.Keys)
                {
                    KeyCollider.Center = k.Position;
                    if (KeyCollider.Intersects(testCollisionSphere) && k.PickedUp == false)
                    {
                        // The sound plays through the current scene rather than Owner. Only the
                        // six listed colours get a message; any other colour is collected with
                        // just the sound.
                        Engine.Scenes.CurrentScene.Sounds.Play(STR_GOT_KEY, 0.5F);
                        if (k.Color == Color.Red)
                        {
                            Owner.Messages.Show("Red Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        else if (k.Color == Color.Green)
                        {
                            Owner.Messages.Show("Green Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        else if (k.Color == Color.DodgerBlue)
                        {
                            Owner.Messages.Show("Blue Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        else if (k.Color == Color.Yellow)
                        {
                            Owner.Messages.Show("Yellow Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        else if (k.Color == Color.Orange)
                        {
                            Owner.Messages.Show("Orange Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        else if (k.Color == Color.Purple)
                        {
                            Owner.Messages.Show("Purple Key Acquired", TimeSpan.FromSeconds(2));
                        }
                        // Once PickedUp is set, Draw stops drawing the key and the door checks
                        // treat its door as unlockable.
                        k.PickedUp = true;
                    }
                }
            }

            // While a living boss's screen has flashed, this acts as an extra wall at the boss's Z
            // for every probe. In the ArmouredQueen fight, positions at or below the boss's Z
            // block; in the BugBot fight, positions at or above block. It tests pos itself, so
            // with the queen at Z 10 a probe from Z 9.8 is blocked whatever its direction.
            if (Owner != null && Owner.bossScreen != null && Owner.bossScreen.Boss != null && Owner.bossScreen.Boss.Health > 0)
            {
                if (Owner.bossScreen.Boss is Core.Factories.Entities.ArmouredQueenEntity)
                {
                    if (Owner.bossScreen.HasFlashed && pos.Z <= (Owner.bossScreen.Boss.Position.Z)) return true;
                }

                if (Owner.bossScreen.Boss is Core.Factories.Entities.BugBotEntity)
                {
                    if (Owner.bossScreen.HasFlashed && pos.Z >= (Owner.bossScreen.Boss.Position.Z)) return true;
                }
            }

            // Nothing blocked the move.
            return false;
        }
    }
}
