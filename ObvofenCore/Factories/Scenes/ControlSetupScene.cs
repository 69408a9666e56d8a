/*
 * Builds a static controls screen. Loading adds a full-screen background image and a B-button
 * "Back" hint to the scene's UI. Each update returns to the "MainMenu" scene when B is clicked.
 */
using Obvofen.Core.Factories.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    public class ControlSetupScene : Scene
    {
        private ImageElement background;

        public ControlSetupScene()
            : base("Controls")
        {

        }

        public override void LoadContent()
        {
            UI.Children.Add(background = new ImageElement(UI, @"Scenes/Controls/background"));
            // Pins the background to a fixed 1366 by 768 area starting at the top-left corner.
            background.Bounds = new Rectangle(0, 0, 1366, 768);
            UI.Children.Add(new HintElement(UI, Buttons.B, "Back", new Point(130, 660)));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (Engine.Input.IsClicked(Buttons.B))
                Engine.Scenes.SelectScene("MainMenu");
            base.Update(gameTime);
        }
    }
}
