/*
 * Shows a loading screen while the storage layer loads the player profile, then replaces itself
 * with the main menu when a profile arrives, or with a device selection scene when loading fails.
 */
using Obvofen.Core.Factories.Elements;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Scenes
{
    public class SelectStorageScene : Scene
    {
        private const string STR_LOADING = "LoadingText";

        LabelElement loading;
        StorageState lastState;

        public SelectStorageScene() : base("SelectStorage")
        {
            DisableLoadingImage = true;
            MusicTracks.Add("Obvofen_Racket");
        }

        /// <summary>
        /// The UI is built before base.LoadContent runs: a background image, then a Loading label
        /// in a 400×30 box at (60, 60).
        /// </summary>
        public override void LoadContent()
        {
            UI.IsScaled = true;
            UI.Opacity = 1;

            UI.Children.Add(new ImageElement(
                UI, "Intro/IT005"
                ));

            UI.Children.Add(loading = new LabelElement(
                UI,
                UI.Fonts.Moire,
                UIFontSize.Bold14,
                "Loading...",
                STR_LOADING)
                {
                    Bounds = new Rectangle(
                        60,
                        60,
                        400,
                        30
                        )
                });

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void GotFocus(Scene previousScene)
        {
            // Loading starts each time the scene gains focus. Loaded removes its own handler once
            // the task is complete, so a completed result is handled once.
            Engine.Storage.Initialize();
            Engine.Storage.TryLoad(Loaded);
            
            base.GotFocus(previousScene);
        }

        /// <summary>
        /// Ignores reports until the task is complete, then swaps this scene for exactly one other
        /// scene. A success without a profile context is treated as failure, and the failure scene
        /// gets the task's reason and whether exiting is allowed.
        /// </summary>
        private void Loaded(StorageTask t)
        {
            if (t.Complete)
            {
                Engine.Storage.ClearHandlers(Loaded);

                if (t.Success && t.Context != null)
                {
                    Engine.PlayerProfile = t.Context;
                    
                    Engine.Scenes.Add(
                        new MainMenuScene(),
                        true);
                    Engine.Scenes.Remove(this);
                }
                else
                {
                    Engine.Scenes.Add(
                        new SelectControllerScene(
                            t.FailReason,
                            "Select Device",
                            t.AllowExit),
                        true);
                    Engine.Scenes.Remove(this);
                }
            }
        }
    }
}
