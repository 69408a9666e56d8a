/*
 * Builds a fixed enemy turret from a map enemy record. It takes the record's position, turns to
 * face the record's direction, and is armed with one WallTurretWeapon that also receives that
 * direction.
 */
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class WallTurretEntity : ShipEntity
    {
        public WallTurretEntity(PlayScene owner, ObvofenMapEnemy source)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            Position = source.Position;
            // Each compass direction maps to a fixed RotationY value. Any other direction value
            // leaves RotationY as the base constructor set it.
            switch (source.Direction)
            {
                case ObvofenMapEntityDirection.West:
                    RotationY = -90;
                    break;
                case ObvofenMapEntityDirection.North:
                    RotationY = 180;
                    break;
                case ObvofenMapEntityDirection.South:
                    RotationY = 0;
                    break;
                case ObvofenMapEntityDirection.East:
                    RotationY = 90;
                    break;

            }

            // The weapon receives source.Direction, so its setup uses the same facing as the
            // model.
            Weapons.Add(new Weapons.WallTurretWeapon(Weapons, true, source.Direction));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        private const string MODEL_ASSET = "Models/Enemies/WallTurret";
    }
}
