/*
 * Defines an enemy that closes in on the player once within 3 units and that, when bumped, deals 7
 * damage to the player and dies.
 */
using Obvofen.Core.Factories.Scenes;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// Represents an enemy that collides and dies against the player
    /// </summary>
    public class JumperEntity : ShipEntity
    {
        const string STR_MODEL_PATH = "Models/Enemies/Jumper";

        /// <summary>
        /// Called on Init
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="enemy"></param>
        public JumperEntity(PlayScene owner, ObvofenMapEnemy enemy
            ) : base(owner, STR_MODEL_PATH, 0.7f, 0.5f)
        {
            Position = enemy.Position;
            // Bump is the collision callback: the player takes 7 damage tagged as enemy damage,
            // then the jumper dies.
            Bump = () =>
                {
                    owner.PlayerShip.TakeDamage(7, DamageSource.Enemy);
                    Die();
                };

            Model.Meshes[0].Diffuse = Color.BlueViolet;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsFrozen) 
            {
                return; 
            }

            if (DistanceFromPlayer < 3)
            {
                // Each update closes 30% of the remaining gap, so a player 2 units away is 1.4
                // away after one update and 0.98 after the next if they stand still.
                Position = Vector3.Lerp(Position, Owner.PlayerShip.Position, 0.3f);
            }
        }
    }
}
