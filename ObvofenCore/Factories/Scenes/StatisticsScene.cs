/*
 * Shows the player's per-level statistics as a four-column table that scrolls with the right
 * thumbstick inside a clipped window, with a single Back button that returns to RosterMenuScene.
 * LoadContent and GotFocus both rebuild the UI. GotFocus also restarts the button slide-in and
 * refills the columns from Engine.PlayerProfile.Levels. Each Update fades the buttons, moves the
 * selection by probing points beside the current button, runs the selection on A and scrolls the
 * table. Draw draws the UI, then the table.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Factories.Weapons;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core.Factories.Elements;

namespace Obvofen.Core.Factories.Scenes
{
    public class StatisticsScene : Scene
    {
        LabelElement headerLabel, tipLabel;
        List<MenuButtonElement> menuButtons;
        MenuButtonElement currentButton;
        int selectionIndex;
        /// <summary>
        /// Slide-in state: the buttons shift right by offset times acceleration; GotFocus sets both
        /// and Update decays them to 0.
        /// </summary>
        float xSlideOffset = 0, xSlideAcceleration = 0;
        static string[] headers = { "Level No.", "Complete", "Time Taken", "Kills" };
        /// <summary>
        /// Static, so every instance shares these columns; values[0] holds the fixed level numbers
        /// 1 to 30, one per line, and GotFocus fills the other three.
        /// </summary>
        static string[] values = { "1\n2\n3\n4\n5\n6\n7\n8\n9\n10\n11\n12\n13\n14\n15\n16\n17\n18\n19\n20\n21\n22\n23\n24\n25\n26\n27\n28\n29\n30", "", "", ""};
        /// <summary>
        /// Scroll offset added to every value column; Update keeps its Y between -1090 and 0 and
        /// its X at 0.
        /// </summary>
        Vector2 valuesOffset = Vector2.Zero;
        static Vector2[] headerPositions = { new Vector2(700, 374), new Vector2(1000, 374), new Vector2(1300, 374), new Vector2(1600, 374) };
        static Vector2[] valuePositions = { new Vector2(700, 454), new Vector2(1000, 454), new Vector2(1300, 454), new Vector2(1600, 454) };
        SpriteFont statFont;
        /// <summary>
        /// Scissor testing must be enabled here for the device's ScissorRectangle to clip the value
        /// columns.
        /// </summary>
        RasterizerState statRasterState = new RasterizerState() { ScissorTestEnable = true };
        /// <summary>
        /// Visible window for the values, x 600 to 1800 and y 450 to 740, starting just above the
        /// first value row at y 454.
        /// </summary>
        Rectangle statScissor = new Rectangle(600, 450, 1200, 290);
        /// <summary>
        /// Viewport bounds, restored after the values so later draws are clipped only to the
        /// screen.
        /// </summary>
        Rectangle defaultScissor;
        Rectangle headerBackRect = new Rectangle(640, 372, 1100, 54);
        Color headerBackColor = new Color(58, 153, 39, 180);
        #region Initialization
        
        /// <summary>
        /// Initializes a new instance of the StatisticsScene class.
        /// </summary>
        public StatisticsScene()
            : base("Statistics")
        {
            MusicTracks.Add("Obvofen_Racket");
        }

        #endregion

        #region Scene Management

        public override void LoadContent()
        {
            base.LoadContent();

            LoadUI();

            LoadSounds(new string[] { "Blip2", "Blip3" });
        }

        private void LoadUI()
        {
            // Cleared first because both LoadContent and GotFocus call this, so children are not
            // added twice.
            UI.Children.Clear();
            UI.Children.Add(new ImageElement(UI, "Scenes/MainMenu/Background"));

            UI.Children.Add(headerLabel = new LabelElement(UI, UI.Fonts.Moire, UIFontSize.Bold14, "STATISTICS", "headerLabel") { Bounds = new Rectangle(131, 133, 0, 0) });
            UI.Children.Add(tipLabel = new LabelElement(UI, UI.Fonts.Moire, UIFontSize.Bold14, "View your player statistics.", "tipLabel") { Bounds = new Rectangle(131, 615, 0, 0), Opacity = 0.7f });


            LoadButtons();

            UI.Children.Add(new HintElement(UI, Buttons.A, "Select", new Point(130, 660)));
        }

        public void LoadButtons()
        {
            List<MenuButtonElement> mButtons = new List<MenuButtonElement>();

            int x = 115;
            int y = 264;

            // The only button. It starts fully transparent and fades in through Update; selecting
            // it adds a new RosterMenuScene and removes this one.
            mButtons.Add(new MenuButtonElement(UI, new Rectangle(x, y, 306, 39), UI.Fonts.Moire, UIFontSize.Bold14, "< Back", "But.Back") { Opacity = 0f, Tip = "Go back to the main menu.", OnSelect = delegate { Engine.Scenes.Add(new RosterMenuScene(), true); Engine.Scenes.Remove(this); } });
            
            currentButton = mButtons[0];

            menuButtons = mButtons;

            foreach (UIElement btn in mButtons)
                UI.Children.Add(btn);

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);


            // The selected button climbs by 0.05 per update to 0.8 and the rest to 0.3. From 0,
            // the selected one reaches 0.8 in about 16 updates, and the clamps catch any
            // overshoot.
            if (currentButton != null)
            {
                for (int i = 0; i < menuButtons.Count(); i++)
                {
                    if (i == selectionIndex)
                    {
                        if (menuButtons[i].Opacity < 0.8f)
                            menuButtons[i].Opacity += 0.05f;
                        if (menuButtons[i].Opacity > 0.8f)
                            menuButtons[i].Opacity = 0.8f;
                    }
                    else
                    {
                        if (menuButtons[i].Opacity < 0.3f)
                            menuButtons[i].Opacity += 0.05f;
                        if (menuButtons[i].Opacity > 0.3f)
                            menuButtons[i].Opacity = 0.3f;
                    }
            
                }
            }


            #region Menu Selection Detection
            // Each direction probes a point beside the current button and selects the enabled
            // button that contains it. With only Back at (115, 264, 306x39), the probes (115,
            // 234), (45, 264), (115, 364) and (471, 265) all miss, so the selection never moves.
            if (Engine.Input.IsClicked(Buttons.DPadUp) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Up))
            {
                MenuButtonElement mb = FindButton(currentButton.Bounds.X, currentButton.Bounds.Y - 30);

                if (mb != null && mb.IsEnabled)
                {
                    selectionIndex = menuButtons.IndexOf(mb);
                    currentButton = mb;
                    tipLabel.Text = mb.Tip;
                    Sounds.Play("Blip2");
                }
            }


            if (Engine.Input.IsClicked(Buttons.DPadLeft) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Left))
            {
                MenuButtonElement mb = FindButton(currentButton.Bounds.X - 70, currentButton.Bounds.Y);

                if (mb != null && mb.IsEnabled)
                {
                    selectionIndex = menuButtons.IndexOf(mb);
                    currentButton = mb;
                    tipLabel.Text = mb.Tip;
                    Sounds.Play("Blip2");
                }
            }


            if (Engine.Input.IsClicked(Buttons.DPadDown) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Down))
            {
                MenuButtonElement mb = FindButton(currentButton.Bounds.X, currentButton.Bounds.Y + 100);

                if (mb != null && mb.IsEnabled)
                {
                    selectionIndex = menuButtons.IndexOf(mb);
                    currentButton = mb;
                    tipLabel.Text = mb.Tip;
                    Sounds.Play("Blip2");
                }
            }

            if (Engine.Input.IsClicked(Buttons.DPadRight) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Right))
            {
                MenuButtonElement mb = FindButton(currentButton.Bounds.X + currentButton.Bounds.Width + 50, currentButton.Bounds.Y + 1);

                if (mb != null && mb.IsEnabled)
                {
                    selectionIndex = menuButtons.IndexOf(mb);
                    currentButton = mb;
                    tipLabel.Text = mb.Tip;
                    Sounds.Play("Blip2");
                }
            }
            #endregion

            #region Input Event Detection

            if (Engine.Input.IsClicked(Buttons.A))
            {
                // A does nothing unless the current button has an OnSelect handler.
                if (currentButton.OnSelect != null)
                {
                    Sounds.Play("Blip3");
                    currentButton.OnSelect();
                }
            }
            #endregion

            #region Sliding In/Out
            // Starting from 20 and 1, the offset drops by 1 and the acceleration by 0.05 each
            // update. The shift is therefore 18 px after one update (19 x 0.95), 5 px after ten
            // and 0 after twenty.
            if (xSlideOffset > 0)
                xSlideOffset -= 1f;
            if (xSlideOffset < 0)
                xSlideOffset = 0;

            if (xSlideAcceleration > 0)
                xSlideAcceleration -= 0.05f;
            if (xSlideAcceleration < 0)
                xSlideAcceleration = 0;

            for (int i = 0; i < menuButtons.Count(); i++)
            {
                menuButtons[i].OffsetX = (int)(xSlideOffset * xSlideAcceleration);
            }
            #endregion

            // Up to 2 pixels of scroll per update at full deflection. The clamp keeps the values
            // from moving below their start or more than 1090 pixels up.
            valuesOffset += Engine.Input.RightThumb * 2f;
            valuesOffset = Vector2.Clamp(valuesOffset, new Vector2(0f, -1090), Vector2.Zero);
        }

        /// <summary>
        /// Returns the first button whose bounds contain the point, or null when none does.
        /// </summary>
        private MenuButtonElement FindButton(int x, int y)
        {
            for (int i = 0; i < menuButtons.Count; i++)
            {
                if (menuButtons[i].Bounds.Contains(x, y))
                    return menuButtons[i];
            }


            return null;
        }

        public override void GotFocus(Scene previousScene)
        {
            base.GotFocus(previousScene);
            // Rebuilding the UI creates a fresh Back button, so currentButton is reset to it
            // below.
            LoadUI();

            xSlideOffset = 20;
            xSlideAcceleration = 1f;
            selectionIndex = 0;
            currentButton = menuButtons[0];
            UI.Bounds = new Rectangle(0, 0, 1366, 768);

            if (UI.Children.Where(t => t.Name == "Logo").Count() > 0)
                UI.Children["Logo"].Opacity = 0.7f;

            Engine.SetPresence(GamerPresenceMode.InSurvivalGame);
            UpdateStatValues();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            DrawStats();
        }

        /// <summary>
        /// Builds each column as one string with a line per profile level, in profile order;
        /// incomplete levels show blank or --. Also caches the bold 24 font and the viewport bounds
        /// that DrawStats uses.
        /// </summary>
        private void UpdateStatValues()
        {
            values[1] = string.Join("\n", Engine.PlayerProfile.Levels.Select(t => t.IsComplete ? "Yes" : "").ToArray());
            // Whole minutes and seconds are shown, so 75 seconds displays as 01:15 and an hour
            // and a quarter as 75:00.
            values[2] = string.Join("\n", Engine.PlayerProfile.Levels.Select(t => t.IsComplete ? ((int)t.StatTimeTaken.TotalMinutes).ToString().PadLeft(2, '0') + ":" + t.StatTimeTaken.Seconds.ToString().PadLeft(2, '0') : "--").ToArray());
            // Kills read as killed of total, such as 12 of 40.
            values[3] = string.Join("\n", Engine.PlayerProfile.Levels.Select(t => t.IsComplete ? t.StatEnemiesKilled + " of " + t.StatTotalEnemies : "--").ToArray());

            statFont = UI.Fonts.Moire[UIFontSize.Bold24];
            defaultScissor = Engine.Device.Viewport.Bounds;
        }

        private void DrawStats()
        {
            //1) Draw the scrollable contents.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.Default, statRasterState);
            // Immediate sorting sends each draw as it is made, so this scissor clips only the
            // value strings and the reset after them leaves the header unclipped.
            Engine.Device.ScissorRectangle = statScissor;

            for (int i = 0; i < headers.Length; i++)
            {
                // valuesOffset moves all columns together; only the part inside statScissor shows.
                SpriteBatch.DrawString(statFont, values[i], valuePositions[i] + valuesOffset, Color.White);
            }

            Engine.Device.ScissorRectangle = defaultScissor;


            //2) Draw a mask for the scrollable area that prevents the contents from being visible outside the desired area. This may break batching, but there's not much I can do about that.
            SpriteBatch.Draw(UI.WhiteSquare, headerBackRect, headerBackColor);

            //3) Draw the header row with permanent contents.
            for (int i = 0; i < headers.Length; i++)
            {
                // Headers sit at y 374, above the scrolling window, and are drawn last, over the
                // backing strip.
                SpriteBatch.DrawString(statFont, headers[i], headerPositions[i], Color.White);
            }

            SpriteBatch.End();
        }
    }

    #endregion
}
