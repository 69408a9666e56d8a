/*
 * Drives the Armoured Queen boss's attack cycle and the beam lasers it draws. The weapon runs a
 * timed state machine: after five idle seconds it fires aimed projectiles, and it then switches
 * between projectiles and three laser beams every five seconds, but only while at least one turret
 * has health left. Each QueenLaser sits at a fixed offset from the boss and is paired by index
 * with a turret health, so a destroyed turret neither damages nor draws its beam. The quad
 * geometry and the pulsing Multiplier are static and shared by all lasers.
 */
using System;
using Microsoft.Xna.Framework;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Core.Factories.Entities;
using SyneRix;

namespace Obvofen.Core.Factories.Weapons
{
    public class ArmouredQueenWeapon : Weapon
    {
        public ArmouredQueenWeapon(WeaponManager manager, bool enable)
            : base(manager, 100, "ArmouredQueenWeapon", enable, false, true, TimeSpan.FromSeconds(1.0f))
        {
            // Index i of Lasers matches turretHealths[i] on the boss; the outer beams are 10.8
            // units long and the middle one 9.6.
            this.Lasers = new QueenLaser[3];
            this.Lasers[0] = new QueenLaser(this, 10.8f);
            this.Lasers[1] = new QueenLaser(this, 9.6f);
            this.Lasers[2] = new QueenLaser(this, 10.8f);

            // Offsets are relative to the boss in X and Z; the outer beams sit 3.8 units on either
            // side of centre.
            this.Lasers[0].SetPosition(-3.8f, 8.3f);
            this.Lasers[1].SetPosition(0.0f, 7.8f);
            this.Lasers[2].SetPosition(3.8f, 8.3f);
        }

        public QueenLaser[] Lasers;
        public QueenState State;
        public TimeSpan StateAccumulation;

        /// <summary>
        /// True while any of the three turrets has health above zero; the cast means the weapon's
        /// Owner.Master must be an ArmouredQueenEntity.
        /// </summary>
        private bool HasCannons
        {
            get
            {
                ArmouredQueenEntity queen = (ArmouredQueenEntity)this.Owner.Master;
                return queen.turretHealths[0] > 0.0f || queen.turretHealths[1] > 0.0f || queen.turretHealths[2] > 0.0f;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // StateAccumulation times the current state and is reset to zero on every transition.
            this.StateAccumulation += gameTime.ElapsedGameTime;

            switch (this.State)
            {
                case QueenState.None:
                    if (this.StateAccumulation > TimeSpan.FromSeconds(5.0f))
                    {
                        this.StateAccumulation = TimeSpan.Zero;
                        this.State = QueenState.ShootingProjectiles;
                    }
                    break;

                case QueenState.ShootingLaserBeams:
                    // The beam phase ends after five seconds, or at once when every turret is
                    // destroyed.
                    if (this.StateAccumulation > TimeSpan.FromSeconds(5.0f) || !this.HasCannons)
                    {
                        this.StateAccumulation = TimeSpan.Zero;
                        this.State = QueenState.ShootingProjectiles;
                        break;
                    }

                    float x = this.OwnerScene.PlayerShip.Position.X;
                    for (int i = 0; i < this.Lasers.Length; i++)
                    {
                        // A beam hits when the player's X lies within 0.5 of the beam's world X
                        // (boss X plus offset) and its turret is alive. Example: with the boss at
                        // X 10, laser 0 sits at 6.2, so a player X between 5.7 and 6.7 is hit.
                        if (x > this.Owner.Master.Position.X + this.Lasers[i].Position.X - 0.5f && 
                            x < this.Owner.Master.Position.X + this.Lasers[i].Position.X + 0.5f &&
                            ((ArmouredQueenEntity)this.Owner.Master).turretHealths[i] > 0.0f)
                        {
                            // The 0.5 damage and the sound are applied on every Update call while
                            // the player stays inside the band.
                            this.OwnerScene.PlayerShip.TakeDamage(0.5f, DamageSource.Enemy);
                            this.OwnerScene.Sounds.Play("Explosion");
                        }
                    }

                    break;

                case QueenState.ShootingProjectiles:
                    // Switching to beams needs both five seconds in this state and a live turret;
                    // otherwise projectiles continue indefinitely.
                    if (this.StateAccumulation > TimeSpan.FromSeconds(5.0f) && this.HasCannons)
                    {
                        this.StateAccumulation = TimeSpan.Zero;
                        this.State = QueenState.ShootingLaserBeams;
                        break;
                    }

                    if (this.AccumulatedFireTime > this.FireRate)
                    {
                        this.AccumulatedFireTime = TimeSpan.Zero;
                        // Velocity points from the boss towards the player with length 1.6,
                        // whatever the distance.
                        Vector3 speed = Vector3.Normalize(this.OwnerScene.PlayerShip.Position - this.Owner.Master.Position) * 1.6f;
                        Vector3 projScale = new Vector3(1.0f);
                        this.OwnerScene.Projectiles.Shoot(ProjectileType.AdeamusBlast, ref this.Owner.Master.Position, ref speed, 0.0f, ref projScale);
                    }

                    break;
            }
        }

        public void DrawLasers()
        {
            if (this.State == QueenState.ShootingLaserBeams)
            {
                QueenLaser.DrawBatch(ref this.Lasers);

                // The pulse value changes by 2 per call, and its direction flips only after a
                // limit has been passed. Starting from 1 it runs 1, 3, … 11, 13, then down to -1
                // and -3 and back up, so it stays between -3 and 13.
                if (QueenLaser.MultiplyPositive)
                {
                    if (QueenLaser.Multiplier > 10.0f)
                        QueenLaser.MultiplyPositive = false;
                    QueenLaser.Multiplier += 2.0f;
                }
                else
                {
                    if (QueenLaser.Multiplier < 0.0f)
                        QueenLaser.MultiplyPositive = true;
                    QueenLaser.Multiplier -= 2.0f;
                }
            }
        }
    }

    public class QueenLaser : IDisposable
    {
        private static VertexPositionTexture[] Vertices;
        private static short[] Indices = new short[] { 
            0, 1, 2, 
            2, 3, 0 };

        private ArmouredQueenWeapon Owner;
        public Vector3 Position;
        private Vector3 Scale;
        public static float Multiplier = 1.0f;
        public static bool MultiplyPositive = true;
        public Texture2D Texture;
        public Scene Scene;
        public Effect Shader;

        public QueenLaser(ArmouredQueenWeapon owner, float scaleZ)
        {
            this.Owner = owner;
            this.Scene = owner.OwnerScene;
            this.Scale = new Vector3(1.4f, 1.0f, scaleZ);
            this.Position = new Vector3(0.0f, 0.0f, 0.0f);
            this.Texture = owner.OwnerScene.Content.Load<Texture2D>("Sprites/Projectiles/QueenLaser");
            this.Shader = owner.OwnerScene.Content.Load<Effect>("Shaders/Shader_QueenLaser");

            QueenLaser.LoadBuffers(this.Scene);
        }

        private static void LoadBuffers(Scene scene)
        {
            // Vertices are built on the first construction only and shared by every laser.
            if (QueenLaser.Vertices != null)
                return;
            QueenLaser.Vertices = new VertexPositionTexture[4];
            // A unit quad on the XZ plane, centred on the origin, with the texture's V coordinate
            // running along Z.
            QueenLaser.Vertices[0] = new VertexPositionTexture(new Vector3(-0.5f, 0, -0.5f), new Vector2(0f, 0f));
            QueenLaser.Vertices[1] = new VertexPositionTexture(new Vector3(0.5f, 0, -0.5f), new Vector2(1f, 0f));
            QueenLaser.Vertices[2] = new VertexPositionTexture(new Vector3(0.5f, 0, 0.5f), new Vector2(1f, 1f));
            QueenLaser.Vertices[3] = new VertexPositionTexture(new Vector3(-0.5f, 0, 0.5f), new Vector2(0f, 1f));
        }

        public void SetPosition(float x, float z)
        {
            this.Position.X = x;
            this.Position.Z = z;
        }

        public static void DrawBatch(ref QueenLaser[] lasers)
        {
            for (int i = 0; i < lasers.Length; i++)
            {
                // Turret health is read through the first laser's owner, so every laser in the
                // array is expected to share one boss.
                if (((ArmouredQueenEntity)lasers[0].Owner.Owner.Master).turretHealths[i] <= 0.0f)
                    continue;

                QueenLaser laser = lasers[i];
                // The quad is scaled to the beam's size (1.4 wide in X, scaleZ long in Z) and
                // moved to its offset, then placed by the boss's World matrix, so the beams follow
                // the boss.
                Matrix world = Matrix.CreateScale(lasers[i].Scale) * Matrix.CreateTranslation(lasers[i].Position);
                laser.Shader.Parameters["View"].SetValue(laser.Scene.Camera.ViewMatrix);
                laser.Shader.Parameters["Projection"].SetValue(laser.Scene.Camera.ProjectionMatrix);
                laser.Shader.Parameters["Multiplier"].SetValue(QueenLaser.Multiplier);
                laser.Shader.Parameters["World"].SetValue(world * laser.Owner.Owner.Master.World);
                laser.Shader.Parameters["Texture"].SetValue(laser.Texture);
                laser.Shader.CurrentTechnique.Passes[0].Apply();
                // Two triangles from the shared index list cover the four vertices.
                Engine.Device.DrawUserIndexedPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, QueenLaser.Vertices, 0, 4, QueenLaser.Indices, 0, 2);
            }
        }

        #region Destructor

        public void Dispose()
        {
        }

        /// <summary>
        /// When disposing is true it releases the texture and shader and clears the fields, so a
        /// second call finds them null and does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.Texture != null)
                {
                    this.Texture.Dispose();
                    this.Texture = null;
                }
                if (this.Shader != null)
                {
                    this.Shader.Dispose();
                    this.Shader = null;
                }
            }
        }

        #endregion
    }
}
