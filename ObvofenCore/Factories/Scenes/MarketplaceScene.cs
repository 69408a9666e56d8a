/*
 * Shows a purchase screen for the game. When the scene gains focus it opens the Xbox LIVE
 * Marketplace through the Guide. Each Update then waits for the Guide to close and replaces this
 * scene: with the main menu if the game is still a trial, or with a controller-selection screen
 * carrying a thank-you message once it is unlocked. If the player lacks purchase privileges, an
 * error message box is shown instead, and its callback moves on to controller selection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SyneRix;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core.Factories.Elements;

namespace Obvofen.Core.Factories.Scenes
{
    public class MarketplaceScene : Scene
    {
        public MarketplaceScene()
            : base("Marketplace")
        {
            this.MusicTracks.Add("Obvofen_Racket");
        }

        public override void LoadContent()
        {
            this.UI.IsScaled = true;
            this.UI.Opacity = 0.0f;
            this.UI.Children.Add(new ImageElement(this.UI, "Intro/IT005"));

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Nothing happens while the Guide overlay is open or during the scene's first two
            // seconds; after that, Guide.IsTrialMode tells whether a purchase was made.
            if (!Guide.IsVisible && this.SceneTime > TimeSpan.FromSeconds(2.0f))
            {
                if (Guide.IsTrialMode)
                {
                    Engine.Scenes.Add(new MainMenuScene(), true);
                    Engine.Scenes.Remove(this);
                    // Returning here keeps the unlocked branch below from also adding a scene.
                    return;
                }

                Engine.Scenes.Add(new SelectControllerScene("Thank you for unlocking the full game!\n\nOn the next screen you will be asked to choose a storage device so your preferences and progress can be saved.\n\nHave Fun!", "Thank you", true), true);
                Engine.Scenes.Remove(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void GotFocus(Scene previousScene)
        {
            // One Update and one Draw run with zero elapsed time before the Guide opens, so the
            // scene's state and frame are produced once at focus time.
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
            this.Update(time);
            this.Draw(time);

            try
            {
                Guide.ShowMarketplace(Engine.Input.CurrentPlayerIndex);
            }
            catch (GamerPrivilegeException) // Player logged in without XBox LIVE account
            {
                // The message box is asynchronous; AfterError runs when the player dismisses it.
                Guide.BeginShowMessageBox("Error", "Sorry you do not have the appropriate type of XBox LIVE account to purchase this game.", new List<string>() { "OK" }, 0, MessageBoxIcon.Alert, this.AfterError, null);
            }
            
            base.GotFocus(previousScene);
        }

        private void AfterError(IAsyncResult result)
        {
            // EndShowMessageBox completes the asynchronous call started in GotFocus before the
            // scene replaces itself.
            Guide.EndShowMessageBox(result);
            Engine.Scenes.Add(new SelectControllerScene(), true);
            Engine.Scenes.Remove(this);
        }
    }
}
