/*
 * Loads each kind of built asset through Engine.SharedContent and checks that it works on the
 * device: shaders, a sprite font, a sound and a song, a line model and a level. All device and
 * content work runs inside host.Invoke, which hands back whatever the lambda returns, and the
 * assertions on that result run afterwards. The drawing tests share one path: Render draws into a
 * 32 by 32 target and returns its pixels, then AssertDrawnInTheMiddleOnly checks that the centre
 * is lit and a corner is not.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Obvofen.Core;
using Obvofen.Pipeline.Lib;
using TalreNo.Modelling;
using Xunit;
using SpriteEffect = Obvofen.Core.Factories.Entities.SpriteEffect;

namespace Obvofen.Tests
{
    /// <summary>
    /// Each kind of asset the content builder writes loads through ContentManager, as the game
    /// loads it, and works on the real device.
    /// </summary>
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameHost host;

        /// <summary>
        /// xUnit passes in the shared GameHost of the Game collection, so tests in this collection
        /// run one at a time against the same game.
        /// </summary>
        public ContentTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The camera sits five units up and looks down, with Forward as screen up, so -Z lands at
        /// the top of the image.
        /// </summary>
        private static readonly Matrix TopView = Matrix.CreateLookAt(Vector3.Up * 5, Vector3.Zero, Vector3.Forward);
        /// <summary>
        /// Four by four world units over 32 pixels gives 8 pixels a unit, so geometry from -1 to 1
        /// covers pixels 8 to 24 and leaves the border black.
        /// </summary>
        private static readonly Matrix Square = Matrix.CreateOrthographic(4, 4, 0.1f, 100);

        /// <summary>
        /// Draws into a small render target and returns its pixels.
        /// </summary>
        internal static Color[] Render(Action draw)
        {
            var device = Engine.Device;
            using (var target = new RenderTarget2D(device, 32, 32, false, SurfaceFormat.Color, DepthFormat.None))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                device.BlendState = BlendState.Opaque;
                // The target has no depth buffer, so depth testing is off, and culling is off so
                // that the winding of the test geometry does not matter.
                device.DepthStencilState = DepthStencilState.None;
                device.RasterizerState = RasterizerState.CullNone;
                draw();
                // The target is unbound before GetData reads its pixels back.
                device.SetRenderTarget(null);
                var pixels = new Color[32 * 32];
                target.GetData(pixels);
                return pixels;
            }
        }

        private static void AssertDrawnInTheMiddleOnly(Color[] pixels)
        {
            // Pixels run row by row, so 16 * 32 + 16 is the centre, inside the drawn shape, while
            // 1 * 32 + 1 lies near the top-left corner at about -1.8, -1.8 world units, outside
            // any shape spanning -1 to 1.
            Assert.NotEqual(Color.Black, pixels[16 * 32 + 16]);
            Assert.Equal(Color.Black, pixels[1 * 32 + 1]);
        }

        [Fact]
        public void LineShaderTakesEveryParameterAndDrawsTheGeometry()
        {
            var pixels = host.Invoke(() =>
            {
                var shader = new DiagramEffect(Engine.SharedContent.Load<Effect>("Shaders/Shader_Line"));
                shader.World = Matrix.Identity;
                shader.View = TopView;
                shader.Projection = Square;
                shader.ShipPosition = Vector3.Zero;
                shader.DiffuseColor = Color.White;
                // At z = 0 this triangle spans x from -0.5 to 0.5, so the centre pixel falls
                // inside it.
                var triangle = new[]
                {
                    new VertexPositionColor(new Vector3(-1, 0, -1), Color.White),
                    new VertexPositionColor(new Vector3(1, 0, -1), Color.White),
                    new VertexPositionColor(new Vector3(0, 0, 1), Color.White)
                };
                return Render(() =>
                {
                    shader.Apply();
                    Engine.Device.DrawUserPrimitives(PrimitiveType.TriangleList, triangle, 0, 1);
                });
            });
            AssertDrawnInTheMiddleOnly(pixels);
        }

        [Fact]
        public void SpriteShaderTakesEveryParameterAndDrawsItsTexture()
        {
            var pixels = host.Invoke(() =>
            {
                var shader = new SpriteEffect(Engine.SharedContent.Load<Effect>("Shaders/Shader_Sprite"));
                shader.View = TopView;
                shader.Projection = Square;
                shader.ShipPosition = Vector3.Zero;
                shader.Opacity = 1;
                shader.Texture = Engine.SharedContent.Load<Texture2D>("Sprites/WhiteSquare");
                // The quad covers -1 to 1 on both axes and maps the whole texture over it.
                var quad = new[]
                {
                    new VertexPositionTexture(new Vector3(-1, 0, -1), Vector2.Zero),
                    new VertexPositionTexture(new Vector3(1, 0, -1), Vector2.UnitX),
                    new VertexPositionTexture(new Vector3(1, 0, 1), Vector2.One),
                    new VertexPositionTexture(new Vector3(-1, 0, 1), Vector2.UnitY)
                };
                return Render(() =>
                {
                    shader.Apply();
                    Engine.Device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad, 0, 4, new short[] { 0, 1, 2, 2, 3, 0 }, 0, 2);
                });
            });
            AssertDrawnInTheMiddleOnly(pixels);
        }

        [Fact]
        public void AnimationAndQueenLaserShadersHaveTheirParameters()
        {
            host.Invoke(() =>
            {
                var animation = Engine.SharedContent.Load<Effect>("Shaders/Shader_Animation");
                // Parameters[name] gives null for a name the effect lacks, so a missing parameter
                // fails the test with an exception rather than an assertion.
                animation.Parameters["Frame"].SetValue(5.5f);
                animation.Parameters["InstanceTexture"].SetValue(Engine.SharedContent.Load<Texture2D>("Sprites/explode_1"));
                var laser = Engine.SharedContent.Load<Effect>("Shaders/Shader_QueenLaser");
                laser.Parameters["Multiplier"].SetValue(2f);
                laser.Parameters["Texture"].SetValue(Engine.SharedContent.Load<Texture2D>("Sprites/Projectiles/QueenLaser"));
                foreach (var effect in new[] { animation, laser })
                {
                    foreach (var name in new[] { "World", "View", "Projection" })
                        effect.Parameters[name].SetValue(Matrix.Identity);
                    // Applying the first pass after World, View and Projection are set checks that
                    // each effect can be applied with those values.
                    effect.CurrentTechnique.Passes[0].Apply();
                }
            });
        }

        [Fact]
        public void SpriteFontMeasuresAndDrawsText()
        {
            var pixels = host.Invoke(() =>
            {
                var font = Engine.SharedContent.Load<SpriteFont>("Fonts/Moire/Bold24");
                var small = Engine.SharedContent.Load<SpriteFont>("Fonts/Moire/Regular12");
                // The failure message shows both measured sizes.
                Assert.True(font.MeasureString("Press Start").X > small.MeasureString("Press Start").X, font.MeasureString("Press Start") + " " + small.MeasureString("Press Start"));
                Assert.Equal(font.MeasureString("?"), font.MeasureString("\u00e9"));
                var batch = new SpriteBatch(Engine.Device);
                return Render(() =>
                {
                    batch.Begin();
                    // SpriteBatch draws in pixel space, so the W starts 4 pixels from the left
                    // edge; the test only needs one lit pixel, not an exact placement.
                    batch.DrawString(font, "W", new Vector2(4, 0), Color.White);
                    batch.End();
                });
            });
            Assert.Contains(pixels, p => p != Color.Black);
        }

        [Fact]
        public void SoundEffectAndSongPlay()
        {
            host.Invoke(() =>
            {
                // Play returns false when the sound cannot start.
                Assert.True(Engine.SharedContent.Load<SoundEffect>("Audio/Sounds/Blip2").Play());
                var song = Engine.SharedContent.Load<Song>("Audio/Music/Obvofen_Racket");
                Assert.Equal("Obvofen_Racket", song.Name);
                MediaPlayer.Play(song);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // Stopping the song keeps it from playing on into later tests on the same host.
                MediaPlayer.Stop();
            });
        }

        [Fact]
        public void ModelConvertsToDiagramModelWithItsMeshes()
        {
            host.Invoke(() =>
            {
                // The loaded content converts to a DiagramModel on assignment.
                DiagramModel model = Engine.SharedContent.Load<DiagramModelContent>("Models/Key");
                var key = Assert.Single(model.Meshes);
                Assert.Equal("Key", key.Name);
                // Six edges, each a body of 2 triangles and two caps of 8.
                Assert.Equal(6 * 18, key.PrimitiveCount);
                // 54 vertices per edge is 18 triangles times 3, so the test expects each triangle
                // to carry its own three corners rather than share the 4 corners of LineBody and
                // the 10 of LineCap.
                Assert.Equal(6 * 54, key.VertexCount);
            });
        }

        [Fact]
        public void LevelLoadsAsAModelWithItsMap()
        {
            host.Invoke(() =>
            {
                var level = Engine.SharedContent.Load<ObvofenMapModel>("NewLevels/Level01");
                Assert.Equal("Level 1", level.Map.Name);
                // The level's meshes must match the map's meshes by name and in the same order.
                Assert.Equal(level.Map.Meshes.Select(m => m.Name), level.Meshes.Select(m => m.Name));
                Assert.All(level.Meshes, m => Assert.True(m.PrimitiveCount > 0));
            });
        }
    }
}
