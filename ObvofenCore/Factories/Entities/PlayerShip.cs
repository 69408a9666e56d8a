using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// Represents player avatar
    /// </summary>
    public class PlayerShip : ShipEntity
    {
        /// <summary>
        /// Called on Initialization.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="diagramAsset"></param>
        /// <param name="lineThickness"></param>
        /// <param name="scale"></param>
        public PlayerShip(
            PlayScene owner,
            string diagramAsset,
            float lineThickness,
            float scale
            ) : base(owner, diagramAsset, lineThickness, scale)
        {

        }

        /// <summary>
        /// Just passes through to the base, so player damage works like any other ship's.
        /// </summary>
        internal override void TakeDamage(float Damage, DamageSource source)
        {
            base.TakeDamage(Damage, source);
        }
    }
}
