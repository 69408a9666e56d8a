/*
 * Draws the loading screen: a black frame with a centred "Loading..." caption near the top and a
 * name caption near the bottom. While a PlayScene is current, it also shows a 3D model through a
 * fixed overhead camera. SetModel picks the model, choosing at random from a short list when given
 * null, loads it through this manager's own ContentManager, and sets the matching name. Draw binds
 * the back buffer and clears it itself. Unload releases both the UI and that ContentManager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Core.Factories.Cameras;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework.Content;
using Obvofen.Pipeline.Lib;

namespace Obvofen.Core.Managers
{
    public sealed class LoadingManager
    {
        #region Fields
        /// <summary>
        /// Its own UserInterface supplies the SpriteBatch and the fonts for the captions.
        /// </summary>
        private readonly UserInterface Ui;
        private LoadingCamera Camera;
        /// <summary>
        /// A separate ContentManager over the shared root directory, so Unload frees the loading
        /// model without unloading the shared content.
        /// </summary>
        private ContentManager Content;
        /// <summary>
        /// When true, Draw skips the model and shows only the captions.
        /// </summary>
        public bool DisableLoadingImage;

        /// <summary>
        /// These start empty, so a first SetModel call with null still differs from ModelAsset and
        /// leads to a random pick.
        /// </summary>
        string LoadingText = "";
        string ModelAsset = "";

        DiagramModel Model;
        #endregion

        public LoadingManager()
        {
            Content = new ContentManager(
                Engine.Services,
                Engine.SharedContent.RootDirectory);

            Ui = new UserInterface(Engine.Services,
                Engine.PreferTitleSafeArea);

            //Create loading camera.
            Camera = new LoadingCamera();
        }

        public void Update(GameTime gameTime)
        {
            
        }
        
        public void Draw(GameTime gameTime)
        {
            Engine.Device.SetRenderTarget(null);
            Engine.Device.Clear(Color.Black);

            if (Model != null && !DisableLoadingImage && Engine.Scenes.CurrentScene is PlayScene)
            {
                var mat = Matrix.Identity;
                // Model.Draw takes the camera by ref as the base Camera type, so the field is
                // copied into a local of that type.
                var camera = Camera as Camera;

                foreach (var mesh in Model.Meshes)
                {
                    // Every mesh is set to orange and fully opaque on each draw.
                    mesh.Diffuse = Color.Orange;
                    mesh.Opacity = 1;
                }
                // Opaque blending is set for the model; the SpriteBatch.Begin call below sets its
                // own blend state for the text.
                Engine.Device.BlendState = BlendState.Opaque;
                Model.Draw(ref mat, ref camera);
            }
            Ui.SpriteBatch.Begin();
            var font = Ui.Fonts.Moire[UIFontSize.Bold24];
            var dim = font.MeasureString("Loading...");
            var dim2 = font.MeasureString(LoadingText);
            // Centres each caption on x = 960 in back-buffer pixels, since Begin has no transform;
            // for example, a caption 300 wide starts at 810. "Loading..." sits at y = 100 and the
            // name at y = 900.
            dim = new Vector2(960 - dim.X / 2, 100);
            dim2 = new Vector2(960 - dim2.X / 2, 900);
            Ui.SpriteBatch.DrawString(font, "Loading...", dim, Color.White);
            Ui.SpriteBatch.DrawString(font, LoadingText, dim2, Color.White);
            Ui.SpriteBatch.End();
        }

        public void Unload()
        {
            Ui.Unload();
            Content.Unload();
        }

        internal void SetModel(string modelAsset)
        {
            // Asking again for the current asset does nothing, so the model is not reloaded.
            if (ModelAsset != modelAsset)
            {
                if (modelAsset == null)
                {
                    //Pick a random model to load
                    string[] enemyModels = new string[]
                    {
                        "Models/Enemies/ClawFish",
                        "Models/Enemies/DuTank",
                        "Models/Enemies/QuadBot",
                        "Models/Bosses/Adeamus",
                        "Models/Bosses/BrainBot",
                    };

                    // Given null, one of the five listed assets is picked at random, so the
                    // loading branch below runs.
                    modelAsset = enemyModels[Engine.Randomizer.Next(enemyModels.Length)];
                }

                if (modelAsset != null)
                {
                    ModelAsset = modelAsset;
                    Model = Content.Load<DiagramModelContent>(modelAsset);
                    // Removing the Models/ prefix gives a key such as Enemies/ClawFish; an asset
                    // with no matching case keeps the previous LoadingText.
                    switch (modelAsset.Replace("Models/", ""))
                    {
                        case "Enemies/ClawFish":
                            LoadingText = "The Claw Fish";
                            break;

                        case "Enemies/DuTank":
                            LoadingText = "DuTank";
                            break;

                        case "Enemies/Jumper":
                            LoadingText = "Jumper";
                            break;

                        case "Enemies/LaserTurret":
                            LoadingText = "Laser Turret";
                            break;

                        case "Enemies/QuadBot":
                            LoadingText = "Quad Bot.";
                            break;

                        case "Enemies/SpinDevil":
                            LoadingText = "Spin Devil.";
                            break;

                        case "Enemies/TriBot":
                            LoadingText = "TriBot";
                            break;

                        case "Bosses/Adeamus":
                            LoadingText = "Adeamus";
                            break;

                        case "Bosses/ArmouredQueen":
                            LoadingText = "Armoured Queen";
                            break;

                        case "Bosses/BrainBot":
                            LoadingText = "Brain Bot";
                            break;

                        case "Bosses/DeathTank":
                            LoadingText = "Death Tank";
                            break;

                        case "Bosses/EyeBot":
                            LoadingText = "Eye Bot";
                            break;

                        case "Bosses/SkullSentry":
                            LoadingText = "Skull Sentry";
                            break;

                        case "Bosses/GiantClawFish":
                            LoadingText = "Giant ClawFish";
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    ModelAsset = modelAsset;
                    Model = null;
                    LoadingText = "";
                }
            }
        }
    }
}
