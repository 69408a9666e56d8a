/*
 * Aims one minor turret mesh of the boss tank at the player. It keeps the mesh's fixed offset on
 * the hull and, on each Update, turns that offset into a world position. From there it computes
 * the yaw toward the player and writes both the relative yaw and the local offset back onto the
 * owner's model. RotationY here is in radians, while the owner's RotationY is in degrees.
 */
using System;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class DeathTankTurret
    {
        public DeathTankEntity Owner;

        public float RotationY;

        public string MeshName;

        public Vector3 Translation;
        public Vector3 WorldPos;

        public DeathTankTurret(DeathTankEntity owner, string meshName)
        {
            Owner = owner;
            RotationY = 0;
            MeshName = meshName;
            // Any mesh name other than these four leaves Translation at Vector3.Zero.
            switch (meshName)
            {
                case "MinorTurret.000":
                    Translation = new Vector3(-0.6f, 0, -1f);
                    break;
                case "MinorTurret.001":
                    Translation = new Vector3(-0.6f, 0, 1f);
                    break;
                case "MinorTurret.002":
                    Translation = new Vector3(0.5f, 0, 1f);
                    break;
                case "MinorTurret.003":
                    Translation = new Vector3(0.5f, 0, -1f);
                    break;
            }
        }

        internal void Update()
        {
            // The offset is rotated by the hull yaw, then scaled by the owner's scale, then moved
            // to the owner's position, so the aim starts from where the turret actually sits.
            WorldPos = Vector3.Transform(Translation, Matrix.CreateRotationY(MathHelper.ToRadians(Owner.RotationY)) * Matrix.CreateScale(Owner.Scale)) + Owner.Position;

            RotationY = (float)Math.Atan2(WorldPos.Z - Owner.Owner.PlayerShip.Position.Z, Owner.Owner.PlayerShip.Position.X - WorldPos.X);
            Owner.Model[MeshName].RotationY = RotationY - MathHelper.ToRadians(Owner.RotationY);

            // The mesh transform takes the unscaled local offset; the hull's own world transform
            // places it.
            Owner.Model[MeshName].Transform = Matrix.CreateTranslation(Translation);
        }
    }
}
