/*
 * Builds the in-world object for a map pickup. The pickup's type picks which model to load and how
 * its first mesh is tinted, and the entity is placed at the pickup's position. Each update spins
 * it, and hides and disables it once HasPickedUp is set. The ObvofenMapPickup is kept so that flag
 * can be read every frame.
 */
using System;
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    public class PickupEntity : DiagramEntity
    {
        public ObvofenMapPickup Pickup;

        /// <summary>
        /// Loads the model for the pickup type and sets Diffuse and Opacity on Meshes[0], so each
        /// of these model assets needs at least one mesh. A type not listed leaves model null, and
        /// that null is what the base constructor receives.
        /// </summary>
        private static DiagramModel PickDiagram(PlayScene owner, ObvofenMapPickup pickup)
        {
            DiagramModel model = null;
            switch (pickup.Type)
            {
                case ObvofenMapPickupType.RecoverShield:
                    model = owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Pickups/health");
                    model.Meshes[0].Diffuse = Color.BlueViolet;
                    model.Meshes[0].Opacity = 1.0f;
                    break;
                case ObvofenMapPickupType.RecoverSuperWeaponAmmo:
                    model = owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Pickups/ammo");
                    model.Meshes[0].Diffuse = Color.BlueViolet;
                    model.Meshes[0].Opacity = 1.0f;
                    break;
                case ObvofenMapPickupType.FullAmmoSuperWeapon:
                    model = owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Pickups/star");
                    model.Meshes[0].Diffuse = Color.Orange;
                    model.Meshes[0].Opacity = 1.0f;
                    break;

                // All eight directional types share the weapon model with Opacity 0, while PowerUp
                // below uses the same model at full opacity.
                case ObvofenMapPickupType.FrontA:
                case ObvofenMapPickupType.FrontB:
                case ObvofenMapPickupType.LeftRrontA:
                case ObvofenMapPickupType.LeftRrontB:
                case ObvofenMapPickupType.RightRrontA:
                case ObvofenMapPickupType.RightRrontB:
                case ObvofenMapPickupType.RearA:
                case ObvofenMapPickupType.RearB:
                    model = owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Pickups/weapon");
                    model.Meshes[0].Diffuse = Color.Purple;
                    model.Meshes[0].Opacity = 0.0f;
                    break;
                case ObvofenMapPickupType.PowerUp:
                    model = owner.Content.Load<Pipeline.Lib.DiagramModelContent>("Models/Pickups/weapon");
                    model.Meshes[0].Diffuse = Color.Purple;
                    model.Meshes[0].Opacity = 1.0f;
                    break;
            }

            return model;
        }

        public PickupEntity(PlayScene owner, ObvofenMapPickup pickup) : base(owner, PickDiagram(owner, pickup))
        {
            this.Position = pickup.Position;
            this.Pickup = pickup;
        }

        public override void Update(GameTime gameTime)
        {
            // Adds 2 on every update, so the spin speed follows the update rate.
            this.RotationY += 2.0f;

            // Recomputed every frame from the pickup, so clearing HasPickedUp brings the entity
            // back.
            IsVisible = IsEnabled = !Pickup.HasPickedUp;

            base.Update(gameTime);
        }
    }
}
