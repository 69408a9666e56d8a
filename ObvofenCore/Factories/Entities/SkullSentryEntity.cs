/*
 * Runs a boss that steps around the level in half-unit moves, turns to face the player and fires a
 * cannon shot about once a second. It also cycles through a timed attack pattern: it spawns a ring
 * of sixteen skull sprites, spins the ring, flings the skulls outward, fades out and fades back
 * in. SkullSentryEntity owns movement, shooting and the state machine, and drives its SkullMini
 * instances every update. SkullMini keeps its quad buffers and sprite shader in static fields
 * shared by all minis, so LoadMinis must run before Draw, and DisposeMinis releases them. Killing
 * the boss reveals an optional NovaBetty pickup and opens the unkeyed exit door.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvofen.Core.Factories.Scenes;
using TalreNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// Boss
    /// </summary>
    public class SkullSentryEntity : ShipEntity
    {
        private const string STR_MODEL_PATH = "Models/Bosses/SkullSentry";

        /// <summary>
        /// Scratch sphere for CanMove, recentred on the boss on each call; its 2-unit radius sets
        /// how close the player may be to the next step before that step is refused.
        /// </summary>
        private BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 2f);
        /// <summary>
        /// lastPos and nextPos are the ends of the current half-unit step, and movementFract runs
        /// along it from 0 to 1, rising by 0.06 per update, so one step takes 17 updates (0.06 × 17
        /// = 1.02).
        /// </summary>
        private Vector3 lastPos;
        private Vector3 nextPos;
        private float movementFract;
        /// <summary>
        /// Direction index read by NextDirection; it is kept while that way stays open, which gives
        /// straight runs.
        /// </summary>
        private int lastDir;

        /// <summary>
        /// Time since the last shot; it only grows while the boss is not cloaking, and a shot fires
        /// once it exceeds shootInterval.
        /// </summary>
        private TimeSpan shootAcc = TimeSpan.Zero;
        private TimeSpan shootInterval = TimeSpan.FromMilliseconds(1000);
        private Vector3 shootScale = Vector3.One * 0.5f;

        /// <summary>
        /// Created only when the profile lacks NovaBetty and null otherwise, which Die checks.
        /// </summary>
        private PickupEntity reward;

        /// <summary>
        /// Not set in the constructor, so it starts at the enum's default value.
        /// </summary>
        public SkullSentryState State;
        /// <summary>
        /// Time spent in the current State; every transition resets it to zero.
        /// </summary>
        public TimeSpan StateTime = TimeSpan.Zero;
        /// <summary>
        /// Angle of the skull ring; minis read it to place themselves around the boss.
        /// </summary>
        public float RingRotationDegrees;
        public Texture2D MiniSkullSprite;
        public SkullMini[] Minis;

        public SkullSentryEntity(PlayScene owner, ObvofenMapEnemy enemy
            ) : base(owner, STR_MODEL_PATH, 0.07f, 0.5f)
        {
            // All three positions start at the spawn point, so for the first 17 updates the boss
            // lerps between equal points and stands still until NextDirection picks its first
            // step.
            Position = nextPos = lastPos = enemy.Position;
            Bounds.Radius = 2;
            Health = 15000;
            MiniSkullSprite = owner.Content.Load<Texture2D>("Sprites/Projectiles/Skull");
            Minis = SkullMini.LoadMinis(this);

            // The reward sits at the boss's spawn point with a pickup radius 1.5 times the
            // default, and it can't be collected until Die enables it.
            if (!Engine.PlayerProfile.HasNovaBetty)
            {
                ObvofenMapPickup mapPickup = new ObvofenMapPickup(enemy.Position, ObvofenMapPickupType.NovaBetty);
                mapPickup.Bounds = new BoundingSphere(
                    mapPickup.Bounds.Center,
                    mapPickup.Bounds.Radius * 1.5f);
                mapPickup.CanPickup = false;
                // Registered both as a scene entity and as a pickup in the level map.
                owner.Entities.Add(reward = new PickupEntity(owner, mapPickup));
                owner.Level.Model.Map.AddPickup(mapPickup);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Health <= 0)
            {
                Die();
            }

            if (IsFrozen)
            { 
                return;
            }

            // Beyond 25 units everything stops, including StateTime and the shot timer, so the
            // pattern resumes where it left off when the player comes back.
            if (DistanceFromPlayer > 25)
            {
                return;
            }

            // The boss acts only after the boss intro screen has flashed and faded to zero
            // opacity; until then it is kept invisible.
            if (Owner.bossScreen.HasFlashed &&
                 Owner.bossScreen.Opacity <= 0)
            {

                UpdateMovement();

                Face(ref Owner.PlayerShip.Position);

                // The shot timer is paused, not reset, while cloaking, so time carried over counts
                // toward the first shot after the boss reappears.
                if (State != SkullSentryState.eCloaking)
                {
                    shootAcc += gameTime.ElapsedGameTime;

                    if (shootAcc > shootInterval)
                    {
                        shootAcc = TimeSpan.Zero;
                        Shoot();
                    }
                }

                UpdateStateMachine(gameTime);
            }
            else
            {
                SetOpacity(0);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // SkullMini.Draw reads Minis[0], so the array must hold at least one mini.
            SkullMini.Draw(ref Minis);
        }

        public override void Die()
        {
            // Update calls Die on every update while Health stays at or below zero; this check
            // makes the later calls return early.
            if (!IsAlive)
            {
                return;
            }

            base.Die();
            Owner.Explode(3, ref Position, 5);
            Owner.Explode(3, ref Position, 10);
            Owner.Explode(3, ref Position, 15);

            // The reward is revealed and unlocked only when the constructor created one.
            if (reward != null)
            {
                reward.Model.Meshes[0].Opacity = 1;
                reward.Pickup.CanPickup = true;
            }

            // notify
            Owner.Messages.Show("Boss Defeated: Skull Sentry", TimeSpan.FromSeconds(3));
            // unlock the exit.
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }

        /// <summary>
        /// Moves the boss along the current step; once the fraction has reached 1, NextDirection
        /// starts a new step from the current position and resets the fraction to 0.
        /// </summary>
        private void UpdateMovement()
        {
            if (movementFract >= 1)
            {
                NextDirection();
            }
            // The lerp runs before the increment, so the first update of a step puts the boss
            // exactly at lastPos.
            Position = Vector3.Lerp(lastPos, nextPos, movementFract);
            movementFract += 0.06f;
        }

        /// <summary>
        /// Keeps going in lastDir while CanMove allows it, and after each blocked try it rolls a
        /// new direction and tries again, up to 100 attempts. Only a successful try rewrites
        /// lastPos and nextPos, with the new target half a unit from the current position.
        /// </summary>
        private void NextDirection()
        {
            movementFract = 0;
            bool chosen = false;
            int attempt = 0;

            while (!chosen && attempt < 100)
            {
                attempt++;
                bool canMove = false;

                switch (lastDir)
                {
                    case 0: // north
                        canMove = CanMove(ref Position, Direction.North, 3.5f, 0.5f);
                        if (canMove)
                        {
                            chosen = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Forward * 0.5f;
                        }
                        break;
                    case 1: // east
                        canMove = CanMove(ref Position, Direction.East, 3.5f, 0.5f);
                        if (canMove)
                        {
                            chosen = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Right * 0.5f;
                        }
                        break;
                    case 2: // south
                        canMove = CanMove(ref Position, Direction.South, 3.5f, 0.5f);
                        if (canMove)
                        {
                            chosen = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Backward * 0.5f;
                        }
                        break;
                    case 3: // west
                        canMove = CanMove(ref Position, Direction.West, 3.5f, 0.5f);
                        if (canMove)
                        {
                            chosen = true;
                            lastPos = Position;
                            nextPos = Position + Vector3.Left * 0.5f;
                        }
                        break;
                }

                if (!chosen)
                {
                    // A blocked direction can be rolled again; it simply fails on the next
                    // attempt.
                    lastDir = Engine.Randomizer.Next(4);
                }
            }
        }

        /// <summary>
        /// Sets every mesh of the model to the same opacity, to hide the boss outright or snap it
        /// fully visible.
        /// </summary>
        private void SetOpacity(float opacity)
        {
            for (int i = 0; i < Model.Meshes.Length; i++)
            {
                Model.Meshes[i].Opacity = opacity;
            }
        }

        /// <summary>
        /// Adds a delta to every mesh's opacity; the cloak and reappear states pass -0.05 or 0.05
        /// per update, so a full fade takes about 20 updates.
        /// </summary>
        private void IncreaseOpacity(float opacity)
        {
            for (int i = 0; i < Model.Meshes.Length; i++)
            {
                Model.Meshes[i].Opacity += opacity;
            }
        }

        /// <summary>
        /// Advances the attack cycle: aDisabled waits for the player, bSpawning fills the ring,
        /// cRotatingSkulls spins it, dShooting launches the skulls, eCloaking fades out and
        /// fReapears fades back in before spawning starts again. StateTime counts time in the
        /// current state, and every mini is updated after the switch on each call.
        /// </summary>
        private void UpdateStateMachine(GameTime gameTime)
        {
            StateTime += gameTime.ElapsedGameTime;

            switch (State)
            {
                case SkullSentryState.aDisabled:
                    // Once the player first comes within 15 units, the boss goes straight to
                    // fading in; until then it is forced invisible.
                    if (DistanceFromPlayer < 15)
                    {
                        StateTime = TimeSpan.Zero;
                        State = SkullSentryState.fReapears;
                    }
                    else
                    {
                        SetOpacity(0);
                    }
                    break;
                case SkullSentryState.bSpawning:
                    // The next hidden mini is looked up on every update but spawned only after 300
                    // ms. With all 16 hidden, the ring fills in about 4.8 s, and the next tick
                    // that finds no hidden mini moves on to rotation.
                    SkullMini nextSkull = Minis.FirstOrDefault(t => t.State == SkullMiniState.Hidden);
                    if (StateTime.TotalMilliseconds > 300)
                    {
                        StateTime = TimeSpan.Zero;
                        if (nextSkull != null)
                        {
                            nextSkull.Spawn();
                        }
                        else
                        {
                            State = SkullSentryState.cRotatingSkulls;
                        }
                    }
                    // keep them aligned as they spawn.
                    foreach (SkullMini mini in Minis)
                    {
                        mini.UpdatePosition();
                    }
                    break;
                case SkullSentryState.cRotatingSkulls:
                    // The ring turns 2 degrees per update and wraps to 0 after passing 360.
                    RingRotationDegrees += 2;
                    if (RingRotationDegrees > 360)
                    {
                        RingRotationDegrees = 0;
                    }

                    // TimeSpan.Seconds is the whole-seconds component, so this becomes true once 3
                    // full seconds have passed.
                    if (StateTime.Seconds > 2)
                    {
                        StateTime = TimeSpan.Zero;
                        State = SkullSentryState.dShooting;
                    }
                    break;
                case SkullSentryState.dShooting:
                    // SetState writes only State and leaves Opacity as it is; from the next update
                    // each mini flies out along the ring direction it last had.
                    SkullSpanHelper.SetState(Minis, SkullMiniState.Ejecting);
                    State = SkullSentryState.eCloaking;
                    break;
                case SkullSentryState.eCloaking:
                    // Fades out by 0.05 per update while the first mesh is still visible; after 5
                    // s, opacity is forced to exactly 0 before the switch to fReapears.
                    if (Model.Meshes[0].Opacity > 0)
                    {
                        IncreaseOpacity(-0.05f);
                    }
                    if (StateTime > TimeSpan.FromSeconds(5))
                    {
                        SetOpacity(0);
                        StateTime = TimeSpan.Zero;
                        State = SkullSentryState.fReapears;
                    }
                    break;
                case SkullSentryState.fReapears:
                    // Mirror of cloaking: fades in, then after 5 s forces full opacity and starts
                    // spawning again.
                    if (Model.Meshes[0].Opacity < 1)
                    {
                        IncreaseOpacity(0.05f);
                    }
                    if (StateTime > TimeSpan.FromSeconds(5))
                    {
                        SetOpacity(1);
                        StateTime = TimeSpan.Zero;
                        State = SkullSentryState.bSpawning;
                    }
                    break;
            }
            // Runs in every state, so launched minis keep flying while the boss cloaks and
            // reappears.
            SkullMini.Update(ref Minis, ref gameTime);
        }

        /// <summary>
        /// A step is allowed only if the level reports no collision that way and the player is not
        /// within 2 units of the point one unit ahead of the boss in that direction. Testing the
        /// player position shifted one unit the opposite way against the boss-centred sphere is the
        /// same check. Any other direction returns false.
        /// </summary>
        private bool CanMove(ref Vector3 position, Direction direction, float radius, float maxDist)
        {
            sphere.Center = position;
            switch (direction)
            {
                case Direction.North:
                    return !Owner.Level.TestCollision(ref position, Vector3.Forward, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Backward) != ContainmentType.Contains;
                case Direction.South:
                    return !Owner.Level.TestCollision(ref position, Vector3.Backward, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Forward) != ContainmentType.Contains;
                case Direction.East:
                    return !Owner.Level.TestCollision(ref position, Vector3.Right, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Left) != ContainmentType.Contains;
                case Direction.West:
                    return !Owner.Level.TestCollision(ref position, Vector3.Left, radius, maxDist, false, true) &&
                        sphere.Contains(Owner.PlayerShip.Position + Vector3.Right) != ContainmentType.Contains;
            }

            return false;
        }

        /// <summary>
        /// Turns the boss toward p1 around the Y axis. For example, with the player due east at the
        /// same Z, Atan2(0, positive) is 0, so RotationY becomes -270; Shoot then rotates
        /// Vector3.Forward by -90 degrees, which gives (1, 0, 0), pointing east at the player.
        /// </summary>
        private void Face(ref Vector3 p1)
        {
            Vector3 position = Position;
            float angle = (float)Math.Atan2(position.Z - p1.Z, p1.X - position.X);
            RotationY = MathHelper.ToDegrees(angle) - 270;
        }

        /// <summary>
        /// Adds 180 degrees to RotationY to get the direction toward the player, and the shot
        /// starts one unit from the boss's centre along that direction.
        /// </summary>
        private void Shoot()
        {
            Vector3 direction = Vector3.Transform(
                Vector3.Forward,
                Matrix.CreateRotationY(MathHelper.ToRadians(RotationY + 180)));
            Vector3 position = Position + direction;

            Owner.Projectiles.Shoot(ProjectileType.WallTurretCannon, ref position, ref direction, 0, ref shootScale);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // The mini buffers and shader are static, so disposing any boss releases the ones
                // all minis share.
                SkullMini.DisposeMinis(disposing);
            }
        }
    }

    /// <summary>
    /// One skull sprite in the boss's ring; each mini keeps its own angle offset, state, opacity
    /// and world matrix, while geometry, shader and the player hit sphere are static and shared.
    /// </summary>
    public class SkullMini
    {
        /// <summary>
        /// Unrotated offset of length 1.5; rotated, it becomes a mini's Direction, which is scaled
        /// by 1.5 again for placement, so ring minis sit 2.25 units from the boss.
        /// </summary>
        static Vector3 BaseDirection = Vector3.Forward * 1.5f;

        const string STR_SPRITE_SHADER_PATH = "Shaders/Shader_Sprite";

        /// <summary>
        /// Scratch rotation matrix shared by every mini's update.
        /// </summary>
        static Matrix tempTransform;
        static SpriteEffect Shader;
        static VertexBuffer Vertices;
        static IndexBuffer Indices;
        /// <summary>
        /// Radius-1 sphere moved onto the player once per static Update; an ejected mini that
        /// touches it hits the player.
        /// </summary>
        static BoundingSphere playerTarget = new BoundingSphere(Vector3.Zero, 1);

        public readonly SkullSentryEntity Owner;
        public readonly short Index;
        /// <summary>
        /// 22.5 degrees times Index, so 16 minis space evenly around 360 degrees; mini 4 sits at 90
        /// degrees.
        /// </summary>
        public readonly float RelativeRotationDegrees;

        public Matrix World;
        public Vector3 Position;
        public Vector3 Direction;
        public SkullMiniState State;
        public float Opacity = 0;
        /// <summary>
        /// Ring angle last applied, which lets Update skip the transform when the ring has not
        /// turned.
        /// </summary>
        private float lastRingRotationDegrees;

        /// <summary>
        /// Builds the shared 1×1 quad lying flat in the XZ plane with a two-triangle index list,
        /// and the sprite shader with the scene camera's projection and a far plane of 10, then
        /// creates 16 minis. Each call replaces the static buffers and shader.
        /// </summary>
        public static SkullMini[] LoadMinis(SkullSentryEntity owner)
        {
            // build the shared quad
            VertexPositionTexture[] vertices = new VertexPositionTexture[]
            {
                new VertexPositionTexture(new Vector3(-0.5f, 0, -0.5f), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(0.5f, 0, -0.5f), new Vector2(1, 0)),
                new VertexPositionTexture(new Vector3(0.5f, 0, 0.5f), new Vector2(1, 1)),
                new VertexPositionTexture(new Vector3(-0.5f, 0, 0.5f), new Vector2(0, 1))
            };
            Vertices = new VertexBuffer(Engine.Device,
                typeof(VertexPositionTexture),
                4, BufferUsage.WriteOnly);
            Vertices.SetData(vertices);

            Indices = new IndexBuffer(Engine.Device,
                IndexElementSize.SixteenBits,
                6, BufferUsage.WriteOnly);
            Indices.SetData(new short[] { 0, 1, 2, 2, 3, 0 });

            Shader = new SpriteEffect(Engine.SharedContent.Load<Effect>(STR_SPRITE_SHADER_PATH));
            Shader.Projection = owner.Owner.Camera.ProjectionMatrix;
            Shader.FarPlane = 10f;

            List<SkullMini> minis = new List<SkullMini>();
            for (short i = 0; i < 16; i++)
            {
                minis.Add(new SkullMini(owner, i));
            }

            return minis.ToArray();
        }

        /// <summary>
        /// Releases the static buffers and shader and nulls them, so a second call does nothing;
        /// Draw needs LoadMinis to run again after this.
        /// </summary>
        public static void DisposeMinis(bool disposing)
        {
            if (disposing)
            {
                if (Vertices != null)
                {
                    Vertices.Dispose();
                    Vertices = null;
                }
                if (Indices != null)
                {
                    Indices.Dispose();
                    Indices = null;
                }
                if (Shader != null)
                {
                    Shader.shader.Dispose();
                    Shader.shader = null;
                    Shader = null;
                }
            }
        }

        public SkullMini(SkullSentryEntity owner, short index)
        {
            Owner = owner;
            Index = index;
            RelativeRotationDegrees = 22.5f * (float)index;
            Position = owner.Position;
            Direction = Vector3.Zero;
            State = SkullMiniState.Hidden;
            // Taking the current ring angle means Update does not place the mini until the ring
            // turns; until then it sits at the boss centre with a zero direction.
            lastRingRotationDegrees = owner.RingRotationDegrees;
            World = Matrix.CreateTranslation(owner.Position);
        }

        /// <summary>
        /// Hidden and spinning minis follow the ring: when its angle has changed, Direction becomes
        /// the base offset rotated by the mini's own angle plus the ring angle, and the mini is
        /// placed 2.25 units from the boss. Ejecting minis fly outward instead.
        /// </summary>
        public void Update(ref GameTime gameTime)
        {
            switch (State)
            {
                case SkullMiniState.Hidden:
                case SkullMiniState.Spinning:
                    if (lastRingRotationDegrees != Owner.RingRotationDegrees)
                    {
                        lastRingRotationDegrees = Owner.RingRotationDegrees;
                        tempTransform = Matrix.CreateRotationY(
                            MathHelper.ToRadians(RelativeRotationDegrees + Owner.RingRotationDegrees));
                        Vector3.Transform(ref BaseDirection, ref tempTransform, out Direction);
                        World = Matrix.CreateTranslation(Position = Owner.Position + (Direction * 1.5f));
                    }
                    break;
                case SkullMiniState.Ejecting:
                    // Direction has length 1.5, so an ejected mini moves 0.3 units per update in a
                    // straight line.
                    Position += Direction * 0.2f;
                    World = Matrix.CreateTranslation(Position);

                    // Hitting the level or reaching the player puts the mini back in Hidden, which
                    // makes it available to the next spawning phase.
                    if (Owner.Owner.Level.TestCollision(ref Position, Direction, false))
                    {
                        Destroy();
                    }
                    if (playerTarget.Contains(Position) != ContainmentType.Disjoint)
                    {
                        // kaboom! and dead...
                        Destroy();
                        Owner.Owner.PlayerShip.TakeDamage(20, DamageSource.Boss);
                    }
                    break;
            }
        }

        public static void Update(ref SkullMini[] minis, ref GameTime gameTime)
        {
            // The cast requires the current scene to be a PlayScene.
            playerTarget.Center = (Engine.Scenes.CurrentScene as PlayScene).PlayerShip.Position;

            foreach (var mini in minis)
            {
                mini.Update(ref gameTime);
            }
        }

        /// <summary>
        /// Binds the shared buffers, view, texture and player position once, then draws each mini's
        /// quad with its own world matrix and opacity; hidden minis are still drawn, at opacity 0.
        /// It reads minis[0], so the array must not be empty, and it leaves the device blend state
        /// set to AlphaBlend.
        /// </summary>
        public static void Draw(ref SkullMini[] minis)
        {
            Shader.View = minis[0].Owner.Owner.Camera.ViewMatrix;
            Engine.Device.BlendState = BlendState.AlphaBlend;
            Engine.Device.SetVertexBuffer(Vertices);
            Engine.Device.Indices = Indices;
            Shader.ShipPosition = minis[0].Owner.Owner.PlayerShip.Position;
            Shader.Texture = minis[0].Owner.MiniSkullSprite;
            Shader.DiffuseColor = Color.White;

            for (int i = 0; i < minis.Length; i++)
            {
                Shader.World = minis[i].World;
                Shader.Opacity = minis[i].Opacity;
                Shader.Apply();
                // 4 vertices and 2 triangles: the quad built in LoadMinis.
                Engine.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            }
        }

        internal void Spawn()
        {
            Opacity = 1;
            State = SkullMiniState.Spinning;
        }

        /// <summary>
        /// Unlike SkullSpanHelper.SetState, this also makes the mini fully opaque.
        /// </summary>
        internal void Eject()
        {
            Opacity = 1;
            State = SkullMiniState.Ejecting;
        }

        /// <summary>
        /// Hides the mini, returns it to the hidden pool for the next spawning phase and triggers
        /// an explosion at its position.
        /// </summary>
        internal void Destroy()
        {
            Opacity = 0;
            State = SkullMiniState.Hidden;
            Owner.Owner.Explode(ref Position);
        }

        /// <summary>
        /// Unconditional form of the ring placement in Update; it also records the ring angle, so
        /// Update won't redo it until the ring turns.
        /// </summary>
        internal void UpdatePosition()
        {
            lastRingRotationDegrees = Owner.RingRotationDegrees;
            tempTransform = Matrix.CreateRotationY(
                MathHelper.ToRadians(RelativeRotationDegrees + Owner.RingRotationDegrees));
            Vector3.Transform(ref BaseDirection, ref tempTransform, out Direction);
            World = Matrix.CreateTranslation(Position = Owner.Position + (Direction * 1.5f));
        }
    }

    public static class SkullSpanHelper
    {
        /// <summary>
        /// Inclusive range test on ticks, so 2 s counts as between 1 s and 2 s.
        /// </summary>
        public static bool IsBetween(
            this TimeSpan src,
            ref TimeSpan min,
            ref TimeSpan max)
        {
            return src.Ticks >= min.Ticks && src.Ticks <= max.Ticks;
        }

        /// <summary>
        /// Sets the state of every mini without touching opacity or position.
        /// </summary>
        public static void SetState(this SkullMini[] minis, SkullMiniState state)
        {
            for (int i = 0; i < minis.Length; i++)
            {
                minis[i].State = state;
            }
        }
    }
}
