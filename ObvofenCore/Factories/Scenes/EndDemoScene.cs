/*
 * Shows a full-screen end-of-demo image that fades in, then waits for a button. A replaces this
 * scene with MarketplaceScene. B either exits the game or returns to MainMenuScene, depending on
 * the toExit flag given at construction.
 */
using System;
using System.Collections.Generic;
using Obvofen.Core.Factories.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    public sealed class EndDemoScene : Scene
    {
        private ImageElement Backdrop;
        private Boolean ToExit = false;

        public EndDemoScene() : base("EndDemo")
        {
        }

        public EndDemoScene(Boolean toExit) : base("EndDemo")
        {
            this.ToExit = toExit;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            Backdrop = new ImageElement(UI, "Scenes/EndDemo/EndDemoScreen");
            Backdrop.Size = new Point(1366, 768);
            Backdrop.Opacity = 0.0f;

            UI.Children.Add(Backdrop);
        }

        public override void Update(GameTime gameTime)
        {
            // Fades in by 0.05 per update, so it takes about 20 updates to reach full opacity.
            if (Backdrop.Opacity < 1.0f) Backdrop.Opacity += 0.05f;

            if (Engine.Input.IsClicked(Buttons.A))
            {
                // The new scene is added and selected before this one is removed, so the current
                // scene is never one that has just been unloaded and disposed.
                Engine.Scenes.Add(new MarketplaceScene(), true);
                Engine.Scenes.Remove(this);
            }

            if (Engine.Input.IsClicked(Buttons.B))
            {
                if (ToExit)
                {
                    Engine.Game.Exit();
                }
                else
                {
                    Engine.Scenes.Add(new MainMenuScene(), true);
                    Engine.Scenes.Remove(this);
                    Dispose();
                }
            }

            base.Update(gameTime);
        }
    }
}
