/*
 * Plays a particle intro built from an image. Each non-transparent pixel becomes a particle with a
 * random direction and strength. The particles start far out along their directions and pull in,
 * faster and faster, to form the picture while it spins and grows. After 14.3 seconds of game time
 * they fly apart and fade out. The three music parts start at 430 ms, when the picture forms, and
 * when it scatters. When the fade is done, Finish restores the master volume, unloads the content
 * and raises Finished. Draw draws nothing after that, and Dispose releases the ContentManager and
 * the SpriteBatch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
namespace Obvofen.Core.Factories.Scenes
{
    public class IntroScreen : IDisposable
    {
        private GraphicsDevice Device;
        private ContentManager Content;
        // Textures
        private Texture2D ImageSrc;
        private Texture2D Particle;
        // Others
        private SpriteBatch SpriteBatch;
        private SoundEffectInstance IntroMusicA;
        private SoundEffectInstance IntroMusicB;
        private SoundEffectInstance IntroMusicC;
        private IntroParticle[] Particles;
        private bool startedMusic;
        // Other
        private Matrix world;
        private Matrix CentreMatrix;
        /// <summary>
        /// distance is how far each particle sits along its direction, and it also drives rotation,
        /// scale and particle size. It starts at 500 and reaches 0 when the picture is formed.
        /// </summary>
        private float distance = 500;
        private float speed = 0.05f;
        private float zoom = 0.5f;
        private float opacity = 1;
        private bool boom1, boom2;
        private Rectangle drawRect = new Rectangle(0, 0, 1, 1);
        /// <summary>
        /// Moves the centred picture to (960, 540) after rotation and scaling.
        /// </summary>
        private Matrix translate = Matrix.CreateTranslation(960f, 540f, 0f);
        //Timing
        TimeSpan scatterTime = TimeSpan.FromSeconds(14.3);
        TimeSpan musicStartTime = TimeSpan.FromMilliseconds(430);
        // Sizes
        private const int MIN_PIXEL_SIZE = 3;
        private const int MAX_PIXEL_SIZE = 200;
        private const float PIXEL_MAG = 0.1F;

        public bool IsFinished { get; private set; }
        int ii;
        public event EventHandler Finished;
        public IntroScreen(IServiceProvider services,GraphicsDevice device)
        {
            Device = device;
            // A separate ContentManager rooted at Content/Intro lets Unload release only the intro
            // assets.
            Content = new ContentManager(services, "Content/Intro");

            ImageSrc = Content.Load<Texture2D>("IT001");
            Particle = Content.Load<Texture2D>("IT002");
            // The master volume uses the music setting during the intro, and Finish sets it back
            // to the sound setting.
            SoundEffect.MasterVolume = Engine.Settings.MusicVolume; 
            IntroMusicA = Content.Load<SoundEffect>("IT003A").CreateInstance();
            IntroMusicB = Content.Load<SoundEffect>("IT003B").CreateInstance();
            IntroMusicC = Content.Load<SoundEffect>("IT003C").CreateInstance();
            SpriteBatch = new SpriteBatch(device);

            GenerateParticles();

            // Pitch runs from -1 to 1, so raising it from 0 to 1 plays each part one octave
            // higher.
            IntroMusicA.Pitch += 1;
            IntroMusicB.Pitch += 1;
            IntroMusicC.Pitch += 1;
        }

        private void GenerateParticles()
        {
            var colors = new Color[ImageSrc.Width * ImageSrc.Height];
            ImageSrc.GetData(colors);

            var particles = new List<IntroParticle>();
            var colorHolder = new Color[1] { new Color() };
            var randomizer = new Random();
            Rectangle GetRect = new Rectangle(0, 0, 1, 1);

            for (int Y = 0; Y < ImageSrc.Height; Y++)
            {
                for (int X = 0; X < ImageSrc.Width; X++)
                {
                    // The 1x1 rectangle is moved to (X, Y), so each GetData call reads exactly one
                    // pixel.
                    GetRect.Offset(-GetRect.X, -GetRect.Y);
                    GetRect.Offset(X, Y);
                    ImageSrc.GetData(0, GetRect, colorHolder, 0, 1);

                    var pos = new Vector3(X,Y,0);
                    // Next(30) gives 0 to 29, so a particle's strength is below 29. For example,
                    // 0.5 * 10 = 5 puts a particle 2500 pixels out at distance 500, while strength
                    // 0 leaves it on its pixel.
                    var magnify = (float)randomizer.NextDouble() * randomizer.Next(30);

                    // Fully transparent pixels produce no particle.
                    if (colorHolder[0].A != 0)
                    {
                        particles.Add(new IntroParticle(pos, RandomDirection(randomizer) * magnify, colorHolder[0]));
                    }
                }
            }

            Particles = particles.ToArray();
            // Puts the image centre at the origin, so rotation and scaling in world turn about the
            // middle of the picture.
            CentreMatrix = Matrix.CreateTranslation(-(ImageSrc.Width / 2), -(ImageSrc.Height / 2), 0f);
            // One reusable point per particle, which Draw fills on every frame.
            points = new Point[Particles.Length];
        }

        Vector3 RandomDirection(Random r)
        {
            float z = r.Next(360);
            float rotz = MathHelper.ToRadians(z);
            // A whole-degree angle turns Vector3.Up about Z, which gives a unit direction in the
            // screen plane.
            return Vector3.Transform(Vector3.Up, Matrix.CreateRotationZ(rotz));
        }
        internal struct IntroParticle
        {
            internal Vector3 Position;
            internal readonly Color Color;
            internal readonly Vector3 Direction;
            public IntroParticle(Vector3 pos, Vector3 direction, Color color)
            {
                Position = pos;
                Color = color;
                this.Direction = direction;
            }
            public void ProjectPoint(float distance, ref Point p)
            {
                // The projected pixel is the particle's pixel plus its scaled direction times
                // distance, truncated to whole pixels.
                p.X = (int)(Position.X + Direction.X * distance);
                p.Y = (int)(Position.Y + Direction.Y * distance);
            }
        }
        public void Update(GameTime gameTime)
        {
            if (gameTime.TotalGameTime > TimeSpan.FromMilliseconds(3))
            {
                if (zoom < 1.5f)
                {
                    // Speed grows by 1.1% per update, so the pull-in speeds up. For example, after
                    // 100 updates it has gone from 0.05 to about 0.15. This block stops once zoom
                    // reaches 1.5, which takes about 770 updates.
                    distance -= speed;
                    speed *= 1.011f;
                    distance = MathHelper.Clamp(distance, 0, 500);
                    zoom += 0.0013f;
                    zoom = MathHelper.Clamp(zoom, 0, 1.5f);

                }
                // This runs once, when the clamp brings distance to exactly 0. It halves part A
                // and starts part B.
                if (boom1 == false && distance == 0)
                {
                    boom1 = true;
                    IntroMusicA.Volume *= 0.5f;
                    IntroMusicB.Play();
                }
                if (gameTime.TotalGameTime > scatterTime)
                {
                    // Distance goes below 0, so particles move out on the opposite side of their
                    // pixels. While zoom is still under 1.5, the block above clamps distance back
                    // to 0 on each update, so the spread only grows once zoom has reached 1.5.
                    // Opacity falls from 1 to 0 in 500 updates.
                    distance -= 2;
                    opacity -= 0.002f;
                    if(!boom2)
                    {
                        boom2 = true;
                        IntroMusicC.Play();
                    }
                }
                if (opacity < 0)
                {
                    opacity = 0;
                    // The return skips the world update, because Finish has already unloaded the
                    // content.
                    Finish();
                    return;
                }
                if (!IsFinished && !startedMusic && gameTime.TotalGameTime > musicStartTime)
                {
                    startedMusic = true;
                    IntroMusicA.Play();
                }
            }
            if (!IsFinished)
            {
                // The spin angle is distance / 2 degrees, which is 250 at the start and 0 when the
                // picture has formed.
                world = Matrix.CreateRotationZ(
                MathHelper.ToRadians(distance / 2)) * translate;
                // distmod is 0 at distance 500 and 1 at distance 0, so the extra scale goes from 1
                // to 2. It keeps rising when distance is negative.
                float distmod = (500 - distance) / 500;
                world = Matrix.CreateScale(zoom) * Matrix.CreateScale(distmod + 1) * world;
            }
        }
        /// <summary>
        /// The IsFinished guard means the volume restore, the unload and the Finished event happen
        /// once, even if this is also called from outside.
        /// </summary>
        public void Finish()
        {
            if(!IsFinished)
            {
                SoundEffect.MasterVolume = Engine.Settings.SoundVolume;
                IsFinished = true;
                Unload();
                if (Finished != null)
                    Finished(this, null);
            }
        }
        Point[] points;
        public void Draw(GameTime gameTime)
        {
            // After Finish the textures are unloaded, so nothing can be drawn.
            if (IsFinished) return;

            // Additive blending makes overlapping particles brighter. CentreMatrix * world centres
            // the image first, then applies spin, scale and the screen offset.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.PointClamp,DepthStencilState.None,RasterizerState.CullNone,null,CentreMatrix * world);
            // Particle size is a tenth of distance, kept between 3 and 200. That gives 50 pixels
            // at the start and 3 pixels once the picture has formed or scattered.
            int magnitude = (int)MathHelper.Clamp((distance * PIXEL_MAG), MIN_PIXEL_SIZE, MAX_PIXEL_SIZE);
            for (ii = 0; ii < Particles.Length; ii++)
            {
                var c = Particles[ii];
                // c is a copy of the struct. ProjectPoint writes its result into the shared points
                // array through the ref.
                c.ProjectPoint(distance, ref points[ii]);
                drawRect.Width = drawRect.Height = magnitude;
                drawRect.Offset(-drawRect.X, -drawRect.Y);
                drawRect.Offset(points[ii].X, points[ii].Y);
                // Multiplying by opacity fades every particle together during the scatter.
                SpriteBatch.Draw(Particle, drawRect, c.Color * opacity);
            }
            SpriteBatch.End();
        }
        /// <summary>
        /// Releases the loaded assets and the particle list but leaves the ContentManager and
        /// SpriteBatch objects in place for Dispose.
        /// </summary>
        private void Unload()
        {
            Device = null;
            Content.Unload();
            ImageSrc = null;
            Particle = null;
            Particles = new IntroParticle[] { };
        }


        // Clear out disposable objects when done
        public void Dispose()
        {
            Dispose(true);
            // Tell the garbage collector not to call Finalize
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only managed objects are released here, and only when called from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Content != null)
                {
                    Content.Dispose();
                    Content = null;
                }

                if (SpriteBatch != null)
                {
                    SpriteBatch.Dispose();
                    SpriteBatch = null;
                }
            }
        }
    }
}
