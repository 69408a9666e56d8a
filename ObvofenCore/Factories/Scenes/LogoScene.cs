/*
 * A logo scene that fades its UI in from fully transparent, then selects the scene named
 * SelectController and removes itself. Pressing A skips the fade.
 */
#region Using Statements

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Obvofen.Core.Factories.Elements;

#endregion

namespace Obvofen.Core.Factories.Scenes
{
    public class LogoScene : Scene
    {
        private float opacity = 0;

        public LogoScene(string name)
            : base(name)
        {
            DisableLoadingImage = true;
            MusicTracks.Add("Obvofen_Racket");
        }
        public override void  LoadContent()
        {
            UI.IsScaled = true;
            UI.Opacity = 0;
            UI.Children.Add(new ImageElement(UI, "Intro/IT005"));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UI.Opacity = opacity;

            // Opacity grows by 0.005 per update, so it reaches 1 after roughly 200 updates; the
            // switch happens on the update where the value is at or past 1.
            if (Engine.Input.IsClicked(Buttons.A) || opacity >= 1)
            {
                opacity = 1;
                Engine.Scenes.SelectScene("SelectController");
                Engine.Scenes.Remove(Name);
            }
            else
                opacity += .005f;
        }
    }
}
