/*
 * Keeps up to 60 small drifting, fading particles, all drawn with the scene's shared circle model.
 * ActivateSlot starts the first inactive slot at an origin with a direction and a random scale.
 * Update moves every active slot along its direction and lowers its opacity until it deactivates.
 * Draw sets the opacity of the circle's first mesh for each slot, then draws the circle with that
 * slot's world matrix, so after Draw that mesh keeps the last drawn slot's opacity.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Pooling
{
    public sealed class TrailPool
    {
        public class TrailSlot
        {
            public Vector3 Position;
            public Vector3 Trajectory;
            public float RotationY;
            public float Opacity;
            public Matrix World;
            public bool Activated;

            public TrailSlot()
            {
                Position = Vector3.Zero;
                Trajectory = Vector3.Zero;
                RotationY = 0f;
                Opacity = 0f;
                World = Matrix.Identity;
                Activated = false;
            }

            public void Activate(ref Vector3 origin, ref Vector3 trajectory)
            {
                Position = origin;
                Trajectory = trajectory;
                RotationY = 0f;
                Opacity = 1f;
                Activated = true;
                // A random uniform scale between 0 and 0.2; the translation is filled in on the
                // first Update.
                World = Matrix.CreateScale((float)(Engine.Randomizer.NextDouble() * 0.2f));
            }

            public void Update()
            {
                RotationY += 5f;
                // Each update moves the slot by 2 percent of its trajectory and lowers opacity by
                // 0.01, so a slot lives about 100 updates.
                Position += Trajectory * 0.02f;
                World.Translation = Position;
                Opacity -= 0.01f;
                if (Opacity <= 0f)
                    Activated = false;
            }
        }

        private const int INSTANCE_CAPACITY = 60;
        private TimeSpan UpdateAccumulation;
        private TimeSpan UpdateInterval;
        public readonly TrailSlot[] Slots;
        public readonly PlayScene Owner;

        public TrailPool(PlayScene owner)
        {
            UpdateAccumulation = TimeSpan.Zero;
            UpdateInterval = TimeSpan.FromMilliseconds(50d);
            Owner = owner;
            Slots = new TrailSlot[INSTANCE_CAPACITY];
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
                Slots[i] = new TrailSlot();
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
                if (Slots[i].Activated)
                    Slots[i].Update();
        }

        public void Draw(GameTime gameTime)
        {
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
                if (Slots[i].Activated)
                {
                    // Every slot shares the circle model, so its opacity is overwritten before
                    // each draw.
                    Owner.Circle.Meshes[0].Opacity = Slots[i].Opacity;
                    Owner.Circle.Draw(ref Slots[i].World, ref Owner.Camera);
                }
        }

        private TrailSlot NextFreeSlot()
        {
            return Slots.FirstOrDefault(t => !t.Activated);
        }

        /// <summary>
        /// When all 60 slots are active, the request is dropped.
        /// </summary>
        public void ActivateSlot(ref Vector3 origin, ref Vector3 trajectory)
        {
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
                if (!Slots[i].Activated)
                {
                    Slots[i].Activate(ref origin, ref trajectory); return;
                }
        }
    }
}
