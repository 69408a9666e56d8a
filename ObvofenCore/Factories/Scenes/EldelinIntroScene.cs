/*
 * Wraps an IntroScreen as a scene that uses the loading screen. The screen is built once content
 * loads, then updated and drawn each frame. When it raises Finished, the scene switches to
 * "LogoScene" and removes itself by name. Pressing A on any pad calls Finish to skip ahead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;

namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// A default Content scene
    /// </summary>
    public sealed class EldelinIntroScene : Scene
    {
        IntroScreen screen;

        public EldelinIntroScene(string name) : base(name)
        {
            UseLoadingScreen = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            screen = new IntroScreen(Engine.Services, Engine.Device);
            // The handler ignores its arguments. It selects "LogoScene" first, then drops this
            // scene from the scene list by its own name, so the intro is not kept once it is done.
            screen.Finished += (a, b) =>
            {
                Engine.Scenes.SelectScene("LogoScene");
                Engine.Scenes.Remove(Name);
            };

        }

        public override void Update(GameTime gameTime)
        {
            // Player one's A goes through the engine's click test, while pads two to four are
            // polled directly, so holding A on them also counts.
            if (Engine.Input.IsClicked(Buttons.A) ||
                GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A) ||
                GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.A) ||
                GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.A))
            {
                screen.Finish();
            }
            if (screen != null)
                screen.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {

            screen.Draw(gameTime);
            base.Draw(gameTime);
        }


        /// <summary>
        /// The intro screen is disposed only on an explicit dispose, and the field is cleared so it
        /// is not disposed a second time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && screen != null)
            {
                screen.Dispose();
                screen = null;
            }
            base.Dispose(disposing);
        }

    }
}
