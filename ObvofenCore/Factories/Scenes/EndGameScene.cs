/*
 * Plays the ending as a timed slideshow followed by rolling credits, then returns to the main
 * menu. Once the scene has run for two seconds, each update adds to SlideTime. A state machine
 * then advances at fixed SlideTime marks, raises slide opacities in 0.01 steps, and starts a new
 * narration line on the typewriter element at each change; all opacities are clamped to 0..1
 * afterwards. Draw shows the background and hides each slide area behind black whose strength is
 * one minus that slide's opacity, with the credits image layered on top. During the credits,
 * credit lines cycle through the message box.
 */
namespace Obvofen.Core.Factories.Scenes
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Obvofen.Core.Factories.Entities;
    using Obvofen.Core.Factories.Elements;
    using Obvofen.Core.Factories.Weapons;
    using Obvofen.Core.Managers;

    public class EndGameScene : Scene
    {
        /// <summary>
        /// Counts only the time after the first two seconds of the scene, so every mark below falls
        /// two seconds later in scene time.
        /// </summary>
        private TimeSpan SlideTime = TimeSpan.Zero;
        
        /// <summary>
        /// Set to aFadeInSlide1 in LoadContent and only ever moves forward, ending at hRollCredits.
        /// </summary>
        private EndGameState State;

        #region Content
        
        private Texture2D BackgroundTexture;

        private Texture2D FinalSlideTexture;

        private Texture2D CreditsTexture;
        
        /// <summary>
        /// One rectangle per slide, matched by index with the first six SlideOpacities.
        /// </summary>
        private Rectangle[] SlideRects;

        /// <summary>
        /// Seven entries: six for the slide areas, and a seventh that rises during the montage
        /// fade-out and then drives the narration text's opacity during the credits.
        /// </summary>
        private float[] SlideOpacities;
        
        #endregion

        /// <summary>
        /// Shown one at a time by NextCredit, which wraps back to the first line after the last.
        /// </summary>
        private string[] creditLines = new string[7]
        {
            "Created By Bluefield Studio",
            "Art - Sam Carter",
            "Programming - Jo Marsh",
            "Music - Jo Marsh - Sam Carter",
            "Level Design - Sam Carter",
            "Original Concept - Jo Marsh",
            "Storyboarding - Sam Carter"
        };

        private TypeWriterElement typer;

        /// <summary>
        /// Opacity of the full-screen credits image; it is raised and lowered only in the credits
        /// state.
        /// </summary>
        private float CreditsOpacity;
        
        private int creditLineIndex = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndGameScene"/> class.
        /// </summary>
        public EndGameScene()
            : base("EndGame")
        {
            // The credits state also ends when this music has stopped.
            MusicTracks.Add("Obvofen_Doors_Full");
            MusicTrackIndex = 0;
            Messages.messageFont = UI.Fonts.Moire[UIFontSize.Bold16];
        }
 
        /// <summary>
        /// Loads the content.
        /// </summary>
        public override void LoadContent()
        {
            State = EndGameState.aFadeInSlide1;
            BackgroundTexture = Content.Load<Texture2D>("Scenes/Ending/MTX001");
            FinalSlideTexture = Content.Load<Texture2D>("Scenes/Ending/MTX002");
            CreditsTexture = Content.Load<Texture2D>("Scenes/Ending/MTX003");

            SlideRects = new Rectangle[6]
            {
                new Rectangle(762, 430, 790, 448),
                new Rectangle(164, 202, 596, 342),
                new Rectangle(1186, 202, 614, 230),
                new Rectangle(1550, 432, 250, 110),
                new Rectangle(804, 202, 364, 230),
                new Rectangle(164, 560, 596, 366)
            };

            SlideOpacities = new float[7];

            // The typewriter starts with the first narration line, and each later state change
            // replaces that line through StartTyping.
            UI.Children.Add(typer = new TypeWriterElement(UI, UI.Fonts.WascoSans, UIFontSize.Bold16, "As the army of aliens swarmed Obvofen, it was clear that the one and only way out was through the armoured queen.", "") { CenterPoint = new Vector2(683, 700) });

            base.LoadContent();
        }

        /// <summary>
        /// Updates the slides.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateState(gameTime);
        }

        private void UpdateState(GameTime gameTime)
        {
            // Nothing advances during the first two seconds of the scene, not even SlideTime.
            if (this.SceneTime < TimeSpan.FromSeconds(2))
            {
                return;
            }

            this.SlideTime += gameTime.ElapsedGameTime;

            switch (State)
            {
                case EndGameState.aFadeInSlide1:
                    // Each update adds 0.01, so a slide reaches full opacity after 100 updates.
                    // Values past 1 are cut back by the clamp at the end of this method.
                    SlideOpacities[0] += 0.01f;
                    if (SlideTime > TimeSpan.FromSeconds(10))
                    {
                        // Each state ends when SlideTime passes its mark: 10, 30, 50, 65, 80, 90
                        // and then 100 seconds for the montage.
                        State = EndGameState.bFadeInSlide2;
                        typer.StartTyping("Defeating the alien queen caused a huge chain reaction\nof death destroying what was left of the robotic scum.");
                    }
                    break;
                case EndGameState.bFadeInSlide2:
                    SlideOpacities[1] += 0.01f;
                    if (SlideTime > TimeSpan.FromSeconds(30))
                    {
                        State = EndGameState.cFadeInSlide3;
                        typer.StartTyping("Tired but relieved that earth was finally safe, Obvofen set\na course for home past vast fields of alien robotic debris.");
                    }
                    break;
                case EndGameState.cFadeInSlide3:
                    // The slides at indices 2 and 3 fade in together in this state.
                    SlideOpacities[2] += 0.01f;
                    SlideOpacities[3] += 0.01f;
                    if (SlideTime > TimeSpan.FromSeconds(50))
                    {
                        State = EndGameState.dFadeInSlide4;
                        typer.StartTyping("Upon arrival, you realise that the earth as you knew it has\nbeen reduced to a radiated, almost entirely baron wasteland.");
                    }
                    break;
                case EndGameState.dFadeInSlide4:
                    SlideOpacities[4] += 0.01f;
                    if (SlideTime > TimeSpan.FromSeconds(65))
                    {
                        State = EndGameState.eFadeInSlide5;
                        typer.StartTyping("Through the deep polluted fog appears a group of survivors who congratulate you\nand the brave ship Obvofen for a glorious victory against what seemed annihilation.");
                    }
                    break;
                case EndGameState.eFadeInSlide5:
                    if (SlideTime > TimeSpan.FromSeconds(80))
                    {
                        State = EndGameState.fFadeInSlide6;
                        typer.StartTyping("Now it is time to start rebuilding this world.");
                    }
                    SlideOpacities[5] += 0.01f;
                    break;
                case EndGameState.fFadeInSlide6:
                    // No slide fades in this state; it only holds the slides until the 90-second
                    // mark starts the last narration line.
                    if (SlideTime > TimeSpan.FromSeconds(90))
                    {
                        State = EndGameState.gFadeOutMontage;
                        typer.StartTyping("Farewell brave hero.");
                    }
                    break;

                case EndGameState.gFadeOutMontage:
                    // All six slides fade back toward black while entry 6 rises; after 100 updates
                    // the slides are fully covered.
                    SlideOpacities[0] -= 0.01f;
                    SlideOpacities[1] -= 0.01f;
                    SlideOpacities[2] -= 0.01f;
                    SlideOpacities[3] -= 0.01f;
                    SlideOpacities[4] -= 0.01f;
                    SlideOpacities[5] -= 0.01f;
                    SlideOpacities[6] += 0.01f;
                    if (SlideTime > TimeSpan.FromSeconds(100))
                    {
                        this.State = EndGameState.hRollCredits;
                    }
                    break;

                case EndGameState.hRollCredits:

                    // Until SlideTime passes 205 seconds, the credits image fades in over 100
                    // updates while entry 6 and the narration fade out. After that, the credits
                    // fade out at 0.005 per update, which takes 200 updates from full opacity.
                    if (SlideTime > TimeSpan.FromSeconds(205))
                    {
                        if (CreditsOpacity > 0f)
                        {
                            CreditsOpacity -= 0.005f;
                        }
                        // From here on the narration text fades out with the credits, and stays
                        // hidden if it has already faded.
                        typer.Opacity = MathHelper.Min(typer.Opacity, CreditsOpacity);
                    }
                    else
                    {
                        if (SlideOpacities[6] > 0f)
                        {
                            SlideOpacities[6] -= 0.01f;
                        }
                        if (CreditsOpacity < 1f)
                        {
                            CreditsOpacity += 0.01f;
                        }
                        typer.Opacity = SlideOpacities[6];
                    }

                    // Called on every update in this state, but it only shows a new line once the
                    // previous message has finished.
                    NextCredit();

                    // Leaves for the main menu on an A press, when the music stops, or once
                    // SlideTime passes 210 seconds, whichever comes first.
                    if (Engine.Input.IsClicked(Buttons.A) || Engine.Music.IsStopped || SlideTime > TimeSpan.FromSeconds(210))
                    {
                        Engine.Scenes.Remove(this);
                        Engine.Scenes.Add(new MainMenuScene(), true);
                    }
                    break;
            }
            
            // The clamp keeps the unguarded increments and decrements above within 0..1.
            for (int a = 0; a < SlideOpacities.Length; a++)
            {
                SlideOpacities[a] = MathHelper.Clamp(SlideOpacities[a], 0f, 1f);
            }
        }

        /// <summary>
        /// Draws the slides.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();
            
            // The background is drawn first; the black cover rectangles then hide the parts whose
            // slides have not faded in yet.
            SpriteBatch.Draw(BackgroundTexture, Engine.BackBuffer.Bounds, Color.White);
            
            // At opacity 0.25 the cover is drawn at 75% black, letting a quarter of the slide show
            // through.
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[0], Color.Black * (1f - SlideOpacities[0]));
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[1], Color.Black * (1f - SlideOpacities[1]));
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[2], Color.Black * (1f - SlideOpacities[2]));
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[3], Color.Black * (1f - SlideOpacities[3]));
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[4], Color.Black * (1f - SlideOpacities[4]));
            SpriteBatch.Draw(UI.WhiteSquare, SlideRects[5], Color.Black * (1f - SlideOpacities[5]));

            // Drawn last and over the whole viewport, so it is layered over both the background
            // and the slides.
            SpriteBatch.Draw(CreditsTexture, Engine.Device.Viewport.Bounds, Color.White * CreditsOpacity);

            SpriteBatch.End();
            base.Draw(gameTime);
        }

        private void NextCredit()
        {
            // Waiting for the message box to be hidden spaces the lines by each message's 3-second
            // display.
            if (Messages.state != MessageBoxState.Hidden)
            {
                return;
            }

            // The index is incremented before each Show and starts at -1, so the opening line at
            // index 0 is the first credit shown.
            creditLineIndex++;

            // Wraps back to the first line after the seventh, so the credits repeat until the
            // scene ends.
            if (creditLineIndex == creditLines.Length)
            {
                creditLineIndex = 0;
            }

            Messages.Show(creditLines[creditLineIndex], TimeSpan.FromSeconds(3), 600);
        }
    }

    public class CreditLine
    {
        public TimeSpan Time;

        public string Text;

        public bool Shown;
    }
}
