/*
 * Runs a boss ship that does nothing until the boss screen has flashed. After that it rocks its
 * jaw mesh, sways sideways while its weapon is in the projectile-shooting state, and keeps three
 * turret hit spheres following the turret meshes. A hit on a turret mesh splits the damage between
 * that turret's own health and the ship's, and hides the turret once its health runs out. Death
 * sets off explosions, shows a message and opens a door in the level's map.
 */
namespace Obvofen.Core.Factories.Entities
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Obvofen.Core.Factories.Scenes;
    using Obvofen.Core.Factories.Weapons;
    using Obvofen.Core.Managers;

    public class ArmouredQueenEntity : ShipEntity
    {
        #region Constant Strings

        private const string STR_MODEL_PATH = "Models/Bosses/ArmouredQueen";

        #endregion

        #region Meshes Health

        /// <summary>
        /// Indexed in step with the meshes Turret.000, Turret.001 and Turret.002, and so are
        /// turretSpheres.
        /// </summary>
        public float[] turretHealths = new float[] { 2000, 2000, 2000 };

        /// <summary>
        /// Update moves only the centers, so each radius stays at 1.
        /// </summary>
        public BoundingSphere[] turretSpheres = new BoundingSphere[] { new BoundingSphere(Vector3.Zero, 1f), new BoundingSphere(Vector3.Zero, 1f), new BoundingSphere(Vector3.Zero, 1f) };
    
        #endregion

        #region Jaw

        private Matrix jawMatrix;

        /// <summary>
        /// True while the jaw is moving toward positive Z.
        /// </summary>
        private bool jawDown = true;

        #endregion

        #region Movement

        private bool movingRight = true;

        /// <summary>
        /// Sway limits, set to 1.2 units either side of the spawn X.
        /// </summary>
        private float minX;

        private float maxX;

        #endregion

        private ArmouredQueenWeapon weapon;

        private Vector3 meshPos;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArmouredQueenEntity"/> class.
        /// </summary>
        public ArmouredQueenEntity(PlayScene owner, TalreNo.ObvofenMapEnemy baddie)
            : base(owner, STR_MODEL_PATH, 0.03f, 1.2f)
        {
            Position = baddie.Position;

            minX = baddie.Position.X - 1.2f;
            maxX = baddie.Position.X + 1.2f;

            MaxShootRange = 100f;
            Bounds.Radius = 3f;
            Health = 26000f;
            jawMatrix = Matrix.CreateTranslation(0f, 0f, 0f);
            
            Weapons.Add(weapon = new ArmouredQueenWeapon(Weapons, true), true);
            RotationY = 0.001f;
        }

        private void AnimateJaw(GameTime gameTime)
        {
            // The jaw reverses once Z passes 0 going up or -0.4 going down, so it swings between
            // about -0.4 and 0. Each call moves it 0.02 regardless of elapsed time: starting at 0
            // it steps to 0.02 and then turns back.
            if (jawMatrix.Translation.Z > 0f && jawDown)
            {
                jawDown = false;
            }

            if (jawMatrix.Translation.Z < -0.4f && !jawDown)
            {
                jawDown = true;
            }

            jawMatrix.Translation += (this.jawDown ? Vector3.Backward : Vector3.Forward) * 0.02f;

            this.Model["Jaw"].Transform = jawMatrix;
        }

        private void AnimateMovement()
        {
            // The ship sways only while its weapon is shooting projectiles; in every other state
            // it stays where it is.
            if (weapon.State != QueenState.ShootingProjectiles)
            {
                return;
            }

            // The limits are checked before the step, so X can pass a limit by one 0.01 step
            // before it turns.
            if (movingRight && Position.X > maxX)
            {
                movingRight = false;
            }

            if (!movingRight && Position.X < minX)
            {
                movingRight = true;
            }

            Position.X += movingRight ? 0.01f : -0.01f;
        }

        public override void Update(GameTime gameTime)
        {
            if (Owner.bossScreen.HasFlashed)
            {
                base.Update(gameTime);

                AnimateJaw(gameTime);

                AnimateMovement();

                // Mesh centers are taken in model space and moved by the world matrix, so the
                // spheres follow both the sway and the model's placement.
                turretSpheres[0].Center = Vector3.Transform(Model["Turret.000"].Center, World);
                turretSpheres[1].Center = Vector3.Transform(Model["Turret.001"].Center, World);
                turretSpheres[2].Center = Vector3.Transform(Model["Turret.002"].Center, World);
            }
        }

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="gameTime">
        /// The game time.
        /// </param>
        public override void Draw(GameTime gameTime)
        {
            if (!Owner.bossScreen.HasFlashed)
            {
                return;
            }

            // Applied again on every draw so that destroyed turrets stay hidden.
            if (turretHealths[0] <= 0)
            {
                Model["Turret.000"].Opacity = 0f;
            }

            if (turretHealths[1] <= 0)
            {
                Model["Turret.001"].Opacity = 0f;
            }

            if (turretHealths[2] <= 0)
            {
                Model["Turret.002"].Opacity = 0f;
            }
        
            base.Draw(gameTime);
            weapon.DrawLasers();
        }

        public override void Die()
        {
            base.Die();
            Owner.Explode(3, ref this.Position, 5f);
            Owner.Explode(3, ref this.Position, 10f);
            Owner.Explode(3, ref this.Position, 15f);

            Owner.Messages.Show("Boss Defeated: Armoured Queen", TimeSpan.FromSeconds(3));
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = TalreNo.ObvofenMapDoorState.Open;
        }

        internal void TakeDamage(int damage, string meshName)
        {
            // Explosion point for a hit: the mesh center added to the ship position, without the
            // rotation or scale of the world matrix used for the hit spheres.
            meshPos = Position + Model[meshName].Center;

            // A turret hit takes half the damage from that turret and half from the ship. For
            // example, 100 damage on Turret.000 drops it from 2000 to 1950 and the ship's health
            // by 50, so 40 such hits destroy a turret. A hit on any other mesh passes the full
            // damage to the ship.
            switch (meshName)
            {
                case "Turret.000":
                    turretHealths[0] -= damage / 2f;
                    base.TakeDamage(damage / 2f, DamageSource.Player);
                    Owner.Sounds.Play("Explosion", 0.7f);
                    // Once this turret's health is at or below zero, it is hidden and two larger
                    // explosions play with a louder sound.
                    if (turretHealths[0] <= 0)
                    {
                        Model[meshName].Opacity = 0f;
                        Owner.Explode(ref meshPos, 2f);
                        Owner.Explode(ref meshPos, 4f);
                        Owner.Sounds.Play("Explosion", 1f);
                    }
                    break;
                case "Turret.001":
                    turretHealths[1] -= damage / 2f;
                    base.TakeDamage(damage / 2f, DamageSource.Player);
                    Owner.Sounds.Play("Explosion", 0.7f);
                    if (turretHealths[1] <= 0)
                    {
                        Model[meshName].Opacity = 0f;
                        Owner.Explode(ref meshPos, 2f);
                        Owner.Explode(ref meshPos, 4f);
                        Owner.Sounds.Play("Explosion", 1f);
                    }
                    break;
                case "Turret.002":
                    turretHealths[2] -= damage / 2f;
                    base.TakeDamage(damage / 2f, DamageSource.Player);
                    Owner.Sounds.Play("Explosion", 0.7f);
                    if (turretHealths[2] <= 0)
                    {
                        Model[meshName].Opacity = 0f;
                        Owner.Explode(ref meshPos, 2f);
                        Owner.Explode(ref meshPos, 4f);
                        Owner.Sounds.Play("Explosion", 1f);
                    }
                    break;
                default:
                    base.TakeDamage(damage, DamageSource.Player);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the base first, then each of the weapon's lasers when managed resources are
            // being disposed.
            base.Dispose(disposing);
            if (disposing)
            {
                for (int a = 0; a < weapon.Lasers.Length; a++)
                {
                    weapon.Lasers[a].Dispose(disposing);
                }
            }
        }
    }
}
