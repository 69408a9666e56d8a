/*
 * Plays looping or one-shot sprite animations on flat quads from a fixed pool of 100 reusable
 * slots. The constructor loads one texture per asset name, indexed by its position, along with a
 * per-texture speed that defaults to 1. Enqueue claims the first free slot and activates it with a
 * texture index, position, scale and Y rotation, and does nothing when every slot is busy. Update
 * advances each active slot's frame unless the scene is paused. Draw renders every active slot
 * with one shared quad and the animation shader, passing the frame to the shader. Slots are never
 * removed, only switched inactive and reused.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Pooling
{
    public class AnimationPool : IDisposable
    {
        /// <summary>
        /// A pool slot that is created once and reused; Activate overwrites all its state so
        /// nothing carries over from its previous use.
        /// </summary>
        public class Animation
        {
            public bool IsInitialized;
            public bool IsActive;
            public float Frame;
            public int Texture;
            public Vector3 Position;
            public float Scale;
            public float RotationY;
            public bool PlayOnce;
            public Action AfterAnimation;

            /// <summary>
            /// Scale is applied first, then the Y rotation (given in degrees and converted to
            /// radians), then translation, so the quad turns about its own centre before it is
            /// placed.
            /// </summary>
            public Matrix World
            {
                get
                {
                    return Matrix.CreateScale(Scale) *
                        Matrix.CreateRotationY(MathHelper.ToRadians(RotationY)) *
                        Matrix.CreateTranslation(Position);
                }
            }

            public Animation()
            {
                IsInitialized = true;
                IsActive = false;
                Frame = 0;
                Texture = 0;
                Scale = 1f;
                RotationY = 0f;
                PlayOnce = true;
                AfterAnimation = null;
            }

            public void Activate(int texture, Vector3 position, float scale, float rotation, bool playOnce)
            {
                this.Texture = texture;
                IsActive = true;
                Frame = 0;
                Position = position;
                Scale = scale;
                RotationY = rotation;
                PlayOnce = playOnce;
                AfterAnimation = null;
            }

            /// <summary>
            /// Starts from a given frame instead of 0 and clears any callback.
            /// </summary>
            public void Activate(int texture, Vector3 position, float scale, float rotation, bool playOnce, int frame)
            {
                this.Texture = texture;
                IsActive = true;
                Frame = frame;
                Position = position;
                Scale = scale;
                RotationY = rotation;
                PlayOnce = playOnce;
                AfterAnimation = null;
            }

            public void Activate(int texture, Vector3 position, float scale, float rotation, bool playOnce, int startFrame, Action afterAnimation)
            {
                this.Texture = texture;
                IsActive = true;
                Frame = startFrame;
                Position = position;
                Scale = scale;
                RotationY = rotation;
                PlayOnce = playOnce;
                AfterAnimation = afterAnimation;
            }
        }

        private const int INSTANCE_CAPACITY = 100;
        /// <summary>
        /// Frames added per update for each texture index; it must have an entry for every texture
        /// index passed to Enqueue, or Update fails on the lookup.
        /// </summary>
        public float[] speeds;
        public PlayScene Owner;
        private Random randomizer = new Random();
        private GraphicsDevice device;
        private Effect shader;
        private Animation[] slots;
        private Texture2D[] textures;
        private VertexBuffer vbo;
        private IndexBuffer ibo;

        public AnimationPool(PlayScene scene, params string[] textureAssetNames)
        {
            this.Owner = scene;
            device = Engine.Device;
            shader = scene.Content.Load<Effect>("Shaders/Shader_Animation");
            slots = new Animation[INSTANCE_CAPACITY];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = new Animation();
            }
            textures = textureAssetNames.Select(t => scene.Content.Load<Texture2D>(t)).ToArray();
            BuildBuffers();
            speeds = new float[textureAssetNames.Length];
            for (int i = 0; i < speeds.Length; i++)
            {
                speeds[i] = 1f;
            }
        }

        private void BuildBuffers()
        {
            // A quad with sides of 1, lying flat in the XZ plane at y 0 and centred on the origin,
            // with texture coordinates spanning the whole image.
            VertexPositionTexture[] Quad = new VertexPositionTexture[] 
            {
                new VertexPositionTexture((Vector3.Left + Vector3.Forward) * 0.5f, new Vector2(0f, 0f)),       
                new VertexPositionTexture((Vector3.Right + Vector3.Forward) * 0.5f, new Vector2(1f, 0f)),       
                new VertexPositionTexture((Vector3.Right + Vector3.Backward) * 0.5f, new Vector2(1f, 1f)),       
                new VertexPositionTexture((Vector3.Left + Vector3.Backward) * 0.5f, new Vector2(0f, 1f))        
            };
            vbo = new VertexBuffer(device, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);
            vbo.SetData<VertexPositionTexture>(Quad);
            ibo = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
            // Two triangles, 0-1-2 and 2-3-0, cover the quad.
            ibo.SetData<short>(new short[] { 0, 1, 2, 2, 3, 0 });
        }

        private void StartDebug()
        {
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
            {
                randomizer.NextDouble();
                randomizer.NextDouble();
                randomizer.NextDouble();
                randomizer.NextDouble();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Owner.State == PlayScene.PlaySceneState.Paused)
                return;
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
            {
                if (slots[i].IsActive)
                {
                    // Example: at speed 1, a slot starting at frame 0 passes 15 on its 16th
                    // update; at speed 0.5 the same takes 31 updates.
                    slots[i].Frame += 1.0f * speeds[slots[i].Texture];
                    if (slots[i].Frame > 15)
                    {
                        // A one-shot slot is freed, the callback runs whether or not the slot
                        // loops, and the frame restarts at 0 so a looping slot repeats.
                        if (slots[i].PlayOnce)
                            slots[i].IsActive = false;
                        if (slots[i].AfterAnimation != null)
                            slots[i].AfterAnimation();
                        slots[i].Frame = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Draw still runs while the scene is paused, so active animations show as frozen frames.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
            // Set input streams
            device.SetVertexBuffer(vbo);
            device.Indices = ibo;

            // Set globally
            shader.Parameters["View"].SetValue(view);
            shader.Parameters["Projection"].SetValue(projection);

            // The texture parameter is resent only when a slot's texture differs from the last one
            // drawn, so active slots next to each other in the array that share a texture avoid
            // the switch.
            int lastTexture = -1;
            for (int i = 0; i < INSTANCE_CAPACITY; i++)
            {
                if (slots[i].IsActive)
                {
                    if (slots[i].Texture != lastTexture)
                    {
                        lastTexture = slots[i].Texture;
                        shader.Parameters["InstanceTexture"].SetValue(textures[lastTexture]);
                    }
                    shader.Parameters["World"].SetValue(slots[i].World);
                    shader.Parameters["Frame"].SetValue(slots[i].Frame);
                    shader.CurrentTechnique.Passes[0].Apply();

                    // Execute the draw call for the quad
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                }
            }
        }

        public void Enqueue(int texture, Vector3 position)
        {
            // The shorter overloads default to scale 1, rotation 0 and looping playback, so these
            // animations keep repeating in Update until their slot is made inactive.
            Enqueue(texture, position, 1, 0, false);
        }

        public void Enqueue(int texture, Vector3 position, float scale)
        {
            Enqueue(texture, position, scale, 0, false);
        }

        public void Enqueue(int texture, Vector3 position, float scale, float rotation)
        {
            Enqueue(texture, position, scale, rotation, false);
        }

        public void Enqueue(int texture, Vector3 position, float scale, float rotation, bool playOnce)
        {
            Animation slot;
            if (FindNextFreeSlot(out slot))
                slot.Activate(texture, position, scale, rotation, playOnce);
        }

        public void Enqueue(int texture, Vector3 position, float scale, float rotation, bool playOnce, Action afterAnimation)
        {
            Animation slot;
            if (FindNextFreeSlot(out slot))
                slot.Activate(texture, position, scale, rotation, playOnce, 0, afterAnimation);
        }

        private bool FindNextFreeSlot(out Animation slot)
        {
            // Takes the first slot that is inactive and initialised; when all 100 are busy, the
            // out slot is null and the result is false.
            var free = slots.Where(t => !t.IsActive && t.IsInitialized);
            bool found = free.Count() > 0;
            slot = found ? free.First() : null;
            return found;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases only the quad buffers; the textures and shader were loaded through the content
        /// manager and are not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (vbo != null)
                {
                    vbo.Dispose();
                    vbo = null;
                }
                if (ibo != null)
                {
                    ibo.Dispose();
                    ibo = null;
                }
            }
        }
    }
}
