using System;
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// Enemy that roams the grid one unit at a time and, while the player is within shooting
    /// range, fires its lasers along the four world axes.
    /// </summary>
    public class QuadBotEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Enemies/QuadBot";

        private static readonly Vector3[] Steps = { Vector3.Forward, Vector3.Right, Vector3.Backward, Vector3.Left };

        private Vector3 lastPos;
        private Vector3 nextPos;
        private float movementFract;
        private int lastDir;

        public QuadBotEntity(PlayScene owner, Vector3 origin)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            this.Position = origin;
            this.lastPos = origin;
            this.nextPos = origin;
            this.lastDir = Engine.Randomizer.Next(0, 4);
            this.NextDirection();

            this.Weapons.Add(new QuadBotWeapon(Weapons, true));

            // Contact with the bot does 0.10 damage to the player, as a tank's does.
            this.Bump = () =>
            {
                owner.PlayerShip.TakeDamage(0.10f, DamageSource.Enemy);
            };
        }

        public override void Update(GameTime gameTime)
        {
            if (Owner.SceneTime < TimeSpan.FromSeconds(2))
            {
                return;
            }

            base.Update(gameTime);

            if (IsFrozen)
            {
                return;
            }

            // A new grid step every 100 frames.
            if (this.movementFract >= 1f)
            {
                this.NextDirection();
            }
            this.Position = Vector3.Lerp(this.lastPos, this.nextPos, this.movementFract);
            this.movementFract += 0.01f;
        }

        private void NextDirection()
        {
            this.movementFract = 0f;
            // Keeps its heading while the way is open, otherwise up to 100 random tries; if none is
            // open the bot holds its place.
            for (var tries = 0; tries < 100; tries++)
            {
                var step = Steps[this.lastDir];
                if (!Owner.Level.TestCollision(ref Position, step, 0.5f, 0.5f, false, true))
                {
                    this.lastPos = this.Position;
                    this.nextPos = this.Position + step;
                    return;
                }
                this.lastDir = Engine.Randomizer.Next(0, 4);
            }
            this.lastPos = this.nextPos = this.Position;
        }
    }
}
