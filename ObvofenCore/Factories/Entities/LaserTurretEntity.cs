/*
 * Drives a fixed laser turret that watches a radius-5 area in front of itself and swivels its
 * Turret mesh toward the player while the player is inside. The map entity's facing sets the body
 * yaw, an extra turret yaw offset, a shot angle offset and which way the watch area is pushed out.
 * Each unfrozen Update refreshes inRange and, when true, the turret angle.
 */
using System;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class LaserTurretEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Enemies/LaserTurret";

        private BoundingSphere targetArea;

        internal float turretOffset = 0;
        internal float shootOffset = 0;
        internal bool inRange = false;

        public LaserTurretEntity(PlayScene owner, ObvofenMapEnemy source)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            Position = source.Position;

            
            // The sphere starts on the turret and is then pushed out by its own radius, so its
            // near edge touches the turret.
            targetArea = new BoundingSphere(Position, 5);

            // Each facing sets RotationY in degrees and turretOffset (180 for West and East). It
            // also sets shootOffset in radians and pushes the area out along one axis. Any other
            // facing leaves all three at 0 and the area centred on the turret.
            switch (source.Direction)
            {
                case ObvofenMapEntityDirection.North:
                    RotationY = -90;
                    targetArea.Center += Vector3.Forward * targetArea.Radius;
                    break;
                case ObvofenMapEntityDirection.West:
                    RotationY = 180;
                    turretOffset = 180;
                    shootOffset = -MathHelper.PiOver2;
                    targetArea.Center += Vector3.Right * targetArea.Radius;
                    break;
                case ObvofenMapEntityDirection.East:
                    RotationY = 0;
                    turretOffset = 180;
                    targetArea.Center += Vector3.Left * targetArea.Radius;
                    shootOffset = MathHelper.PiOver2;
                    break;
                case ObvofenMapEntityDirection.South:
                    RotationY = 90;
                    targetArea.Center += Vector3.Backward * targetArea.Radius;
                    shootOffset = MathHelper.Pi;
                    break;
                default:
                    break;
            }

            //Create weapons
            Weapons.Add(new LaserTurretWeapon(Weapons, true));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsFrozen)
                return;

            // Contains is required, so a player only touching the sphere's surface does not count.
            if (targetArea.Contains(Owner.PlayerShip.Position) == ContainmentType.Contains)
            {
                inRange = true;

                var p0 = Position;
                var p1 = Owner.PlayerShip.Position;
                // Worked case for an East turret (RotationY 0, turretOffset 180): a player due
                // east gives atan2 0, plus 180 degrees in radians, so the mesh yaw is π.
                var angle = (float)Math.Atan2(p0.Z - p1.Z, p1.X - p0.X) + MathHelper.ToRadians(RotationY + turretOffset);
                Model["Turret"].RotationY = angle;
            }
            else
            {
                inRange = false;
            }
        }
    }
}
