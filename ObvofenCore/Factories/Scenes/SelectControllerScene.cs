using System;
using System.Collections.Generic;
using Obvofen.Core.Factories.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    using Guide = Microsoft.Xna.Framework.GamerServices.Guide;
    using SignedInEventArgs = Microsoft.Xna.Framework.GamerServices.SignedInEventArgs;
    using SignedInGamer = Microsoft.Xna.Framework.GamerServices.SignedInGamer;

    /// <summary>
    /// Title screen that waits for Start on any pad, signs that player in and moves on to storage
    /// selection, or to the main menu in trial mode.
    /// </summary>
    public sealed class SelectControllerScene : Scene
    {
        private Vector2 TextPos;
        private SpriteFont TextFont;
        private String Text = "Press Start";
        private Boolean TextVisible = true;
        private TimeSpan Accumulation = TimeSpan.Zero;
        private TimeSpan Interval = TimeSpan.FromMilliseconds(900d);

        private String messageBoxText = "";
        private String messageBoxTitle = "";
        private List<String> options;
        private Boolean waitingForMsgbox = false;
        private Boolean msgboxConfirmed = false;
        private Boolean allowExit = false;

        private Boolean handleSignIn = false;
        private Boolean signInSuccessful = false;

        private PlayerIndex? SelectedPlayer = null;
        private SignedInGamer SelectedPlayerHandle;

        private Boolean movingOn = false;

        public SelectControllerScene()
            : base("SelectController")
        {
            this.DisableLoadingImage = true;
            this.UI.IsScaled = true;
            this.UI.Opacity = 1.0f;

            this.UI.Children.Add(new ImageElement(this.UI, "Intro/IT005"));

            Text = "Press Start";
            TextFont = UI.Fonts.SegoeUI[UIFontSize.Bold24];
            Vector2 size = TextFont.MeasureString(Text);
            TextPos = new Vector2(960f - (size.X * 0.5f), 750f);

            // Subscribed from the constructor; it is removed once a sign-in this scene asked for
            // arrives, or when the scene is unloaded.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
        }

        /// <summary>
        /// Shows the same screen plus a message box, used to report errors; allow_exit adds an exit
        /// choice.
        /// </summary>
        public SelectControllerScene(String message, String title, Boolean allow_exit)
            : base("SelectController")
        {
            this.UI.IsScaled = true;
            this.UI.Opacity = 1.0f;

            this.UI.Children.Add(new ImageElement(this.UI, "Intro/IT005"));

            Text = "Press Start";
            messageBoxText = message;
            messageBoxTitle = title;
            allowExit = allow_exit;

            TextFont = UI.Fonts.SegoeUI[UIFontSize.Bold24];
            Vector2 size = TextFont.MeasureString(Text);
            TextPos = new Vector2(960f - (size.X * 0.5f), 750f);

            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // Stores every signed-in gamer, even ones this scene did not ask for.
            SelectedPlayerHandle = e.Gamer;

            // only handle a sign in this scene asked for
            if (handleSignIn)
            {
                // A new delegate over the same method and target still unsubscribes the existing
                // handler.
                SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);

                // record that the gamer has signed into our game.
                Engine.InitializeGamer(e.Gamer);

                signInSuccessful = true;
            }
        }

        public override void UnloadContent()
        {
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            base.UnloadContent();
        }

        private void CheckForInput()
        {
            // Checks all four pads every frame; when several hold Start, the highest index wins
            // for SelectedPlayer.
            for (Int32 padIndex = 0; padIndex < 4; padIndex++)
            {
                GamePadState currentPadState = GamePad.GetState((PlayerIndex)padIndex);

                // if that controller input is connected and they press Start, then select this controller!
                if (currentPadState.IsConnected && currentPadState.IsButtonDown(Buttons.Start) && !movingOn)
                {
                    PlayerIndex index = (PlayerIndex)padIndex;
                    this.SelectedPlayer = index;
                    this.handleSignIn = true;
                    this.signInSuccessful = false;

                    // Are we playing the trial version of the game?
                    if (Guide.IsTrialMode)
                    {
                        // If so then we're all good
                        signInSuccessful = true;
                        handleSignIn = false;
                        Engine.InitializeGamer(index);

                    }
                    else
                    {
                        // Not in trial mode, so we must sign in with a Gamer Tag
                        SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[index];

                        // Okay, this is a Gamer Tag for our game?
                        if (gamer != null)
                        {
                            // Save time telling this Gamer is logged in!
                            Engine.InitializeGamer(gamer);

                            // An already signed-in gamer moves on straight away, without the
                            // sign-in flags in Update, but only once.
                            movingOn = true;
                            Engine.Scenes.Add(new SelectStorageScene(), true);
                            Engine.Scenes.Remove(this);
                        }
                        else if (!Guide.IsVisible) // Gamer hasn't got a gamer tag yet? Tell them to make one.
                        {
                            // Shows a one-pane sign-in, unless the Guide is already open; the
                            // result comes back through the SignedIn event.
                            Guide.ShowSignIn(1, false);
                        }
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            CheckForInput();

            // movingOn makes the scene switch happen only once, even though the scene keeps
            // getting updates while it is being removed.
            if (SelectedPlayer != null && signInSuccessful && !waitingForMsgbox && !movingOn)
            {
                movingOn = true;
                // Trial mode, we don't allow game saves
                if (Guide.IsTrialMode)
                {
                    // Create profile data
                    Engine.PlayerProfile = PlayerProfile.Create();

                    Engine.Scenes.Add(new MainMenuScene(), true);
                    Engine.Scenes.Remove(this);
                }
                else
                {
                    Engine.Scenes.Add(new SelectStorageScene(), true);
                    Engine.Scenes.Remove(this);
                }
            }

            // Toggles the prompt every 900 ms so it blinks.
            this.Accumulation += gameTime.ElapsedGameTime;
            if (this.Accumulation > this.Interval)
            {
                this.Accumulation = TimeSpan.Zero;
                this.TextVisible = !this.TextVisible;
            }

            // Opens the message box only when the Guide is idle, since the Guide can show only one
            // dialog at a time.
            if (messageBoxText != "" && !waitingForMsgbox && !msgboxConfirmed && !Guide.IsVisible)
            {

                options = new List<string>();
                options.Add("OK");
                if (allowExit)
                {
                    options.Add("Exit Obvofen");
                }

                waitingForMsgbox = true;

                Guide.BeginShowMessageBox(messageBoxTitle, messageBoxText,
                    options, 0, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert, MessageBoxResult, null);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (this.TextVisible && !IsDisposed)
            {
                SpriteBatch.Begin();
                SpriteBatch.DrawString(this.TextFont, this.Text,
                    this.TextPos, Color.White);
                SpriteBatch.End();
            }
        }
        /// <summary>
        /// Runs on the Guide callback. Option 0 is OK and option 1 is Exit; a dismissed box gives
        /// no index and also exits.
        /// </summary>
        private void MessageBoxResult(IAsyncResult r)
        {
            int? retIndex = Guide.EndShowMessageBox(r);

            if (retIndex.HasValue)
            {
                if (retIndex == 0 && retIndex.HasValue)
                {
                    waitingForMsgbox = false;
                    msgboxConfirmed = true;
                }
                else
                    if (retIndex == 1 && retIndex.HasValue)
                    {
                        Engine.Game.Exit();
                    }
            }
            else
            {
                Engine.Game.Exit();
            }
        }
    }
}
