/*
 * An enemy ship that spins about its vertical axis and, through its Bump callback, deals 2 enemy
 * damage to the player and sparks at the player's position. Draw builds its own world matrix from
 * that rotation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Factories.Entities
{
    public class SpinDevilEntity : ShipEntity
    {
		TimeSpan pInc = TimeSpan.Zero;
		Vector3 pPos = Vector3.Zero;
		
		const string STR_MODEL_PATH = "Models/Enemies/SpinDevil";
		
        public SpinDevilEntity(PlayScene owner, Vector3 position)
            : base(owner, STR_MODEL_PATH, .7f * .1f, .5f)
        {
            this.Position = position;

            Bump = new Action(() =>
            {
                owner.PlayerShip.TakeDamage(2, DamageSource.Enemy);
                owner.Spark(ref owner.PlayerShip.Position, Color.White);
            });
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsFrozen) return;

            // This adds 4 degrees per frame, so the speed depends on frame rate.
            this.RotationY += 4f;
        }

        public override void Draw(GameTime gameTime)
        {
            // RotationY is kept in degrees. Rotation comes before translation, so the model spins
            // about its own origin and is then placed at Position.
            Matrix matrix =
                Matrix.CreateRotationY(MathHelper.ToRadians(RotationY)) *
                Matrix.CreateTranslation(this.Position);

			Model.Draw(ref matrix, ref Owner.Camera);
        }
    }
}
