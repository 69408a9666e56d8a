/*
 * Builds user-interface elements on a UserInterface over Engine.Services and draws them on the
 * game's device inside host.Invoke, through ContentTests.Render. For the shadow test, Render
 * returns the drawn pixels. The constructor does not restart the game. Each test makes its own
 * UserInterface and advances it with the same 50 ms frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Obvofen.Core.Factories.Elements;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// Elements of the game's user interface, drawn on the real device through a UserInterface
    /// root as the scenes build them.
    /// </summary>
    [Collection("Game")]
    public class UserInterfaceTests
    {
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(50));
        private readonly GameHost host;

        public UserInterfaceTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void UnloadingOneHintLeavesTheSameIconDrawableByAnother()
        {
            host.Invoke(() =>
            {
                var ui = new UserInterface(Engine.Services, false);
                // Both hints use the A button and the same text; only the second joins the tree,
                // and unloading the first must not dispose the texture the second draws with.
                var first = new HintElement(ui, Buttons.A, "Select", Point.Zero);
                var second = new HintElement(ui, Buttons.A, "Select", new Point(0, 40));
                ui.Children.Add(second);
                first.Unload();
                Assert.False(second.Texture.IsDisposed);
                ContentTests.Render(() => ui.BeginDraw(Frame));
            });
        }

        [Fact]
        public void PixelGraphicsAreSampledNearestNeighbour()
        {
            host.Invoke(() =>
            {
                var ui = new UserInterface(Engine.Services, false);
                ContentTests.Render(() => ui.BeginDraw(Frame));
                // Assert.Same needs the very PointClamp instance bound at slot 0 after drawing,
                // not an equal copy.
                Assert.Same(SamplerState.PointClamp, Engine.Device.SamplerStates[0]);
            });
        }

        [Fact]
        public void TypedTextsShadowSkipsNullCharacters()
        {
            var pixels = host.Invoke(() =>
            {
                var ui = new UserInterface(Engine.Services, false);
                // The text itself is black on black; only a shadow would show.
                var typer = new TypeWriterElement(ui, ui.Fonts.WascoSans, UIFontSize.Bold16, "\0\0", "")
                {
                    CenterPoint = new Vector2(8, 8), DropShadow = true, DropShadowColor = Color.White, FontColor = Color.Black, Opacity = 1
                };
                ui.Children.Add(typer);
                ui.BeginUpdate(Frame);
                ui.BeginUpdate(Frame);
                Assert.Equal(2, typer.ShownCharCount);
                return ContentTests.Render(() => ui.BeginDraw(Frame));
            });
            // Two updates show both null characters; a shadow drawn for them would put white among
            // the pixels, so every pixel must be black.
            Assert.All(pixels, p => Assert.Equal(Color.Black, p));
        }
    }
}
