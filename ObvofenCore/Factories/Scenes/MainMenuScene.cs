/*
 * Builds a nested main menu as a tree of MainMenuItem nodes and shows one level of it at a time.
 * LoadMenu creates the tree, with selection callbacks and volume and vibration options wired to
 * the engine settings. ChangeSelection swaps the on-screen rows for the children of a given node
 * and makes that node currentItem. Update fades and slides those rows and routes pad input either
 * to the selected item's OnSelect or to its MainMenuOption. The header and tip labels must already
 * be in UI before ChangeSelection runs, which is why LoadContent adds them before building and
 * selecting the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvofen.Core.Factories.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// Main menu for running single player on xbox.
    /// </summary>
    public class MainMenuScene : Scene
    {
        /// <summary>
        /// Top of the tree built by LoadMenu; GotoRoot and LoadContent display its children.
        /// </summary>
        MainMenuItem rootMenuItem = null;
        MainMenuItem previousItem = null;
        /// <summary>
        /// Node whose children are currently drawn; itemRects and itemLabels hold one element per
        /// child, in the same order.
        /// </summary>
        MainMenuItem currentItem = null;

        /// <summary>
        /// Backing field for selectionIndex; assign through the property so clamping and the tip
        /// update happen.
        /// </summary>
        int _selectionIndex = 0;

        Obvofen.Core.Factories.Elements.LabelElement headerLabel;
        RectangleElement[] itemRects = null;
        LabelElement[] itemLabels = null;
        /// <summary>
        /// Holds only the rows whose item has an Option, so it can be shorter than itemLabels.
        /// </summary>
        LabelElement[] itemOptionLabels = null;
        /// <summary>
        /// Together these give the slide-in: the rows are drawn xSlideOffset * xSlideAcceleration
        /// units left of their resting X.
        /// </summary>
        float xSlideOffset = 0;
        float xSlideAcceleration = 0;
        /// <summary>
        /// When true, Update still fades the background but skips all row animation and input
        /// handling.
        /// </summary>
        bool lockMenu = false;
        bool playingMusic = false;

        HintElement HintA;
        HintElement HintB;
        bool cheatEnabled = false;
        /// <summary>
        /// Time since the last repeated left/right step while a direction is held.
        /// </summary>
        TimeSpan optionTick = TimeSpan.Zero;
        /// <summary>
        /// Total time both shoulder buttons have been held; it is never reset, so separate holds
        /// add up.
        /// </summary>
        TimeSpan cheatAcc = TimeSpan.Zero;

        /// <summary>
        /// Index of the highlighted child of currentItem; Update and the Back/No callbacks assign
        /// it.
        /// </summary>
        int selectionIndex
        {
            get { return _selectionIndex; }
            set 
            { 
                // Clamps to the last child rather than wrapping, so callers that want wrap-around
                // must do it themselves. For example, the quit menu's No sets 4: with three, four
                // or five root items this clamps to 2, 3 or 4, which is Exit in each of these
                // layouts.
                _selectionIndex = (int)MathHelper.Clamp(value, 0, currentItem.Children.Count - 1);

                if (TipLabel != null)
                {
                    // Needs currentItem to have at least one child, since the clamped index is
                    // used to read it.
                    TipLabel.Text = currentItem.Children[_selectionIndex].Tip; 
                }
            }
        }

        /// <summary>
        /// Looks the tip label up by name on each access and returns null until it has been added
        /// to UI.
        /// </summary>
        private LabelElement TipLabel
        {
            get
            {
                if (UI.Children["tipLabel"] != null)
                {
                    return UI.Children["tipLabel"] as LabelElement;
                }

                return null;
            }
        }

        /// <summary>
        /// Main menu constructor.
        /// </summary>
        public MainMenuScene()
            : base("MainMenu")
        {
            // The menu loads without the loading screen or its image.
            this.UseLoadingScreen = false;
            this.DisableLoadingImage = true;

            // setup music tracks
            this.MusicTracks.Add("Obvofen_Racket");
        }

        /// <summary>
        /// Load main menu
        /// </summary>
        public override void LoadContent()
        {
            // setup scaling of UI for higher resolution
            UI.Scale(Engine.BackBuffer.Width / 1366f);

            // add background items
            UI.Children.Add(new ImageElement(UI, "Scenes/MainMenu/Background", "BK") {Opacity=0f});
            // Both images start transparent; Update fades the background in quickly and the logo
            // slowly.
            UI.Children.Add(new ImageElement(UI, "Scenes/MainMenu/Background1", "Logo") {Opacity=0f});


            // create header label
            this.headerLabel =
            new Obvofen.Core.Factories.Elements.LabelElement(
                UI, 
                UI.Fonts.Moire,
                UIFontSize.Bold14,
                "MAIN MENU",
                "headerLabel") { Bounds = new Rectangle(131, 133, 0,0) };
            // ChangeSelection and Update find this label by its name, "headerLabel", not by the
            // field.
            UI.Children.Add(headerLabel);

            // add in tip label
            UI.Children.Add(this.headerLabel = new LabelElement(UI,
                UI.Fonts.Moire,
                UIFontSize.Bold14,
                " ",
                "tipLabel") { Bounds = new Rectangle(131, 615, 0, 0), Opacity = 0.7f });

            UI.Children.Add(new ImageElement(UI, "Scenes/MainMenu/Cursor1", "Cursor") { DrawOrder = 10000000 });

            // add menu items
            LoadMenu();

            // change scene selection to root
            ChangeSelection(rootMenuItem, "Main Menu");

            // load sounds
            LoadSounds(new string[] { "Blip2", "Blip3" });

            // call base load content
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the whole item tree from the current profile, trial state and settings, and
        /// re-adds the button hints. It does not change what is on screen; ChangeSelection must be
        /// called afterwards to show the new nodes.
        /// </summary>
        private void LoadMenu()
        {
            this.xSlideOffset = 0;
            this.xSlideAcceleration = 0;

            // The root's name is the title the B button passes to ChangeSelection when returning
            // here.
            this.rootMenuItem = new MainMenuItem("Main Menu");

            // Continue is offered only once at least one level is marked complete.
            if (Engine.PlayerProfile.Levels.Count(t => t.IsComplete) > 0)
            {
                // added continue option
                MainMenuItem continueMenu = rootMenuItem.Add("Continue", null, "Continue the last game...");
                // Adds the next scene before removing this one; the same pattern is used for every
                // scene change below.
                continueMenu.OnSelect = delegate
                {
                    Engine.Music.Stop();
                    Engine.Scenes.Add(new RosterMenuScene(), true);
                    Engine.Scenes.Remove(this);
                };
            }
            
            // setup options
            MainMenuItem newGameMenu = rootMenuItem.Add("New Game", null, "Start a new single player game...");
            newGameMenu.OnSelect = delegate
            {
                // A new game resets the profile; trial builds then go straight to the roster, full
                // builds to the montage.
                Engine.PlayerProfile.Reset();

                Engine.Music.Stop();

                if (Engine.IsTrial)
                {
                    Engine.Scenes.Add(new RosterMenuScene(), true);
                    Engine.Scenes.Remove(this);
                }
                else
                {
                    Engine.Scenes.Add(new MontageScene(), true);
                    Engine.Scenes.Remove(this);
                }
                
            };

            // setup options sub menu
            MainMenuItem optMenu = rootMenuItem.Add("Options", null, "Change game options such as graphics and audio settings...");
            // Selecting a submenu item only redraws the rows with that item's children.
            optMenu.OnSelect = delegate { ChangeSelection(optMenu, "Options"); };
 
            // audio options setup
            MainMenuItem optAudio = optMenu.Add("Audio", null, "Change settings that effect audio...");
            optAudio.OnSelect = delegate { ChangeSelection(optAudio, "Audio Settings"); };
            
            MainMenuItem optMusic = optAudio.Add("Music Volume", null, "Change the volume of music played.");
            // Values are the strings "0" through "100", so the value index equals the percentage.
            optMusic.Option = new MainMenuOption("Volume", optAudio, 0, 100);
            // SetCurrentValue matches by text: 0.75 * 100 gives "75", index 75. A product with a
            // fractional part, such as 33.3, matches no value, and the index stays at 0.
            optMusic.Option.SetCurrentValue(Engine.Settings.MusicVolume * 100f);
            optMusic.Option.Increment = 5;
            optMusic.Option.Postfix = " %";
            // Runs only from NextValue or PreviousValue, so the initial SetCurrentValue above
            // neither writes the setting back nor plays a sound. "75" becomes 75f and then 0.75.
            optMusic.Option.Changed = delegate 
            {
                Engine.Settings.MusicVolume = optMusic.Option.GetValue<float>() * 0.01f;
                Sounds.Play("Blip2");
            };

            MainMenuItem optSound = optAudio.Add("Sound FX Volume", null, "Change the volume of music played.");
            optSound.Option = new MainMenuOption("Volume", optAudio, 0, 100);
            // Rounds to one decimal before the text match; whole percentages still match, for
            // example 0.5 gives "50".
            optSound.Option.SetCurrentValue(Math.Round(Engine.Settings.SoundVolume * 100f, 1));
            optSound.Option.Increment = 5;
            optSound.Option.Postfix = " %";
            optSound.Option.Changed = delegate 
            {
                // Parses the current value text as an int; for example "35" sets SoundVolume to
                // 0.35.
                int vol = optSound.Option.GetValue<int>();
                Engine.Settings.SoundVolume = vol * 0.01f;
                Sounds.Play("Blip2");
            };

            // back button to go to previous menu
            optAudio.Add("< Back", delegate
            {
                // Saves the profile and returns to the Options menu with index 3, which is its own
                // "< Back" row (Audio, Controls, Enable Vibration, < Back).
                Engine.PlayerProfile.Save();
                ChangeSelection(optAudio.Owner, "Options");
                selectionIndex = 3;

            }, "Go back to the previous menu.");

            // Switches to the scene registered as "Controls" without removing this one.
            optMenu.Add("Controls", delegate
            {
                Engine.Scenes.SelectScene("Controls");
            }, "View the controls for playing obvofen...");

            // vibrate enable setup
            MainMenuItem optVibrate = optMenu.Add("Enable Vibration", null, "Enable or Disable controller vibration.");
            // Values come from the names of OptionYesNo, and SetCurrentValue matches against them
            // by the enum's ToString text.
            optVibrate.Option = new MainMenuOption("EnableVibrate", optVibrate, OptionYesNo.Yes);
            optVibrate.Option.SetCurrentValue(Engine.Input.IsVibrationEnabled ? OptionYesNo.Yes : OptionYesNo.No);
            optVibrate.Option.Changed = delegate { 
                Engine.Input.IsVibrationEnabled = optVibrate.Option.GetValue<OptionYesNo>() == OptionYesNo.Yes;
                Sounds.Play("Blip2");
            };
            // Because OnSelect is set, pressing A toggles vibration here instead of calling
            // NextValue, and the display is resynced through SetCurrentValue, which does not raise
            // Changed.
            optVibrate.OnSelect = delegate 
            {
                Engine.Input.IsVibrationEnabled = !Engine.Input.IsVibrationEnabled;
                optVibrate.Option.SetCurrentValue(Engine.Input.IsVibrationEnabled ? OptionYesNo.Yes : OptionYesNo.No);
            };

            // back button to go to previous menu
            optMenu.Add("< Back", delegate
            {
                // Returns to the root with index 3, clamped to the last root item if there are
                // fewer.
                ChangeSelection(optMenu.Owner, "Main Menu");
                selectionIndex = 3;

            }, "Go back to the previous menu.");

            // Trial builds also get a Buy Game item, placed before Exit.
            if (Engine.IsTrial)
            {
                // add buy game option
                rootMenuItem.Add("Buy Game", delegate
                {
                    Engine.Scenes.Add(new MarketplaceScene(), true);
                    Engine.Scenes.Remove(this);
                }, "Upgrade this demo by buying the full version...");
            }

            // exit option setup
            MainMenuItem quitMenu = rootMenuItem.Add("Exit", null, "Exit to xbox dashboard...");
            // Exit opens a Yes/No submenu instead of quitting at once.
            quitMenu.OnSelect = delegate { ChangeSelection(quitMenu, "Are you sure you wish to quit?"); };

            // exit no setup
            quitMenu.Add("Yes", delegate { Engine.Game.Exit(); }, "Exit Obvofen.");
            quitMenu.Add("No", delegate 
            {
                ChangeSelection(quitMenu.Owner, "Main Menu");
                selectionIndex = 4;

            }, "Go back to the previous menu.");

            // add static hint texts, in place of those a previous LoadMenu added
            UI.Children.Remove(this.HintA);
            // Removing first keeps repeated LoadMenu calls from stacking duplicate hints.
            UI.Children.Remove(this.HintB);
            UI.Children.Add(this.HintA = new HintElement(UI, Buttons.A, "Select", new Point(130, 660)));
            // Update shows this hint whenever the header is not the root title.
            UI.Children.Add(this.HintB = new HintElement(UI, Buttons.B, "Back", new Point(255, 661)) { IsVisible = false });

        }


        /// <summary>
        /// Replaces the visible rows with one row per child of selection, sets the header to the
        /// upper-cased title, and resets selection and slide.
        /// </summary>
        private void ChangeSelection(MainMenuItem selection, string title)
        {
            // On the first call nothing is on screen yet, so there is nothing to remove.
            if (currentItem != null && itemRects != null)
            {
                previousItem = currentItem;
                for (int i = 0; i < itemRects.Length; i++)
                {
                    UI.Children.Remove(itemRects[i]);
                    UI.Children.Remove(itemLabels[i]);
                }
                for (int i = 0; i < itemOptionLabels.Length; i++)
                {
                    UI.Children.Remove(itemOptionLabels[i]);
                }
            }

            List<RectangleElement> itemRectElements = new List<RectangleElement>();
            List<LabelElement> itemLabelElements = new List<LabelElement>();
            List<LabelElement> itemOptionElements = new List<LabelElement>();

            // Layout is in the 1366-wide space that LoadContent scales from.
            var startX = 115;
            var startY = 264;
            var font = UI.Fonts.Moire;
            var size = UIFontSize.Bold14;
            var color = new Color(58, 153, 39);

            var label = UI.Children["headerLabel"] as LabelElement;
            // Upper-casing makes the root's "Main Menu" equal to the "MAIN MENU" that Update
            // compares against for the Back hint.
            label.Text = title.ToUpper();
            

            for (int i = 0; i < selection.Children.Count; i++)
            {
                var item = selection.Children[i];
                // Rows sit 51 units apart with 39-unit rectangles; for example the third child (i
                // = 2) is at y = 366.
                var y = startY + i * 51;

                // The rectangle and its label share the name "Menu." plus the item name and both
                // carry the item in Tag.
                itemRectElements.Add(new RectangleElement(UI,
                    new Rectangle(startX, y, 306, 39), color, "Menu." + item.Name) { 
                    Opacity = 0f, 
                    Tag = item 
                });
                

                // Created at opacity 0; Update raises the unselected rows to 0.3 on its next pass
                // and fades the selected one up from 0.
                itemLabelElements.Add(
                    new LabelElement(UI, font, size, item.Name, "Menu." + item.Name) { 
                    Bounds = new Rectangle(131, y + 10, 0, 0), 
                    Opacity = 0f, 
                    Tag = item 
                });
                UI.Children.Add(itemRectElements.Last());
                UI.Children.Add(itemLabelElements.Last());

                if (item.Option != null)
                {
                    var option = item.Option;
                    // Only items with an Option get a value label, placed to the right of the row.
                    itemOptionElements.Add(new OptionElement(UI, font, size, option, "Option." + option.Name)
                    {
                        Bounds = new Rectangle(420, y + 10, 0, 0),
                        Opacity = 1,
                        Tag = option,
                        Postfix = option.Postfix,
                        DropShadow = true,
                        DropShadowOpacity=0.9f
                    });
                    UI.Children.Add(itemOptionElements.Last());
                }
            }

            this.itemRects = itemRectElements.ToArray();
            this.itemLabels = itemLabelElements.ToArray();
            this.itemOptionLabels = itemOptionElements.ToArray();
            currentItem = selection;
            // Resets to the first row and updates the tip; callers that want another row assign it
            // after this call.
            this.selectionIndex = 0;
            // Starts the slide: 20 units times 1.0, decaying to 0 over 20 updates.
            this.xSlideOffset = 20;
            xSlideAcceleration = 1f;
        }

        /// <summary>
        /// Update main menu.
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void Update(GameTime gameTime)
        {
            // call base
            base.Update(gameTime);

            // process input
            if (!IsDisposed && this.IsContentLoaded)
            {
                // The root shows only the Select hint; every submenu also shows Back.
                HintB.IsVisible = (UI.Children["headerLabel"] as LabelElement).Text != "MAIN MENU";

                // check cheat code
                if (!Engine.IsTrial)
                {
                    // Full builds only: holding both shoulder buttons for a total of more than 10
                    // seconds marks every level complete and gives stars to the first 29, once per
                    // scene instance.
                    if (Engine.Input.IsDown(Buttons.LeftShoulder, Buttons.RightShoulder))
                    {
                        cheatAcc += gameTime.ElapsedGameTime;
                    }

                    if (cheatAcc > TimeSpan.FromSeconds(10) && !cheatEnabled)
                    {
                        for (int i = 0; i < Engine.PlayerProfile.Levels.Count; i++)
                        {
                            Engine.PlayerProfile.Levels[i].IsComplete = true;

                            if (i < 29)
                            {
                                Engine.PlayerProfile.Levels[i].HasStar = true;
                            }
                        }

                        cheatEnabled = true;
                        Messages.Show("Cheats Enabled", TimeSpan.FromSeconds(1));
                    }

                }


                // Runs before the lockMenu and half-second checks; at 0.05 per update the
                // background is fully visible after 20 updates.
                if (UI.Children["BK"].Opacity < 1f)
                {
                    UI.Children["BK"].Opacity += 0.05f;
                }

                if (!lockMenu)
                {
                    // autoplay music
                    if (!playingMusic)
                    {
                        playingMusic = true;
                    }

                    // check has been running for at least half a second
                    if (this.SceneTime < TimeSpan.FromSeconds(0.5))
                    {
                        // For the first half second the rows neither animate nor respond to input.
                        return;
                    }

                    if (currentItem != null)
                    {
                        for (int i = 0; i < currentItem.Children.Count(); i++)
                        {
                            if (i == selectionIndex)
                            {
                                // The selected row rises by 0.05 per update up to 0.8; the others
                                // fall by 0.02 down to 0.3. The rectangle copies the label's
                                // opacity so the two stay equal.
                                if (itemRects[i].Opacity < 0.8f)
                                {
                                    itemRects[i].Opacity = itemLabels[i].Opacity = itemLabels[i].Opacity + 0.05f;
                                }
                                if (itemRects[i].Opacity > 0.8f)
                                {
                                    itemRects[i].Opacity = itemLabels[i].Opacity = 0.8f;
                                }
                            }
                            else
                            {
                                if (itemRects[i].Opacity > 0.3f)
                                {
                                    itemRects[i].Opacity = itemLabels[i].Opacity = itemLabels[i].Opacity - 0.02f;
                                }
                                if (itemRects[i].Opacity < 0.3f)
                                {
                                    itemRects[i].Opacity = itemLabels[i].Opacity = 0.3f;
                                }
                            }
                        }
                    }


                    // Offset drops 1 per update and acceleration 0.05 per update, so their product
                    // shrinks from 20 to 0: after 10 updates it is 10 * 0.5 = 5.
                    if (xSlideOffset > 0)
                    {
                        xSlideOffset--;
                    }
                    if (xSlideOffset < 0)
                    {
                        xSlideOffset = 0;
                    }

                    if (xSlideAcceleration > 0)
                    {
                        xSlideAcceleration -= 0.05f;
                    }
                    if (xSlideAcceleration < 0)
                    {
                        xSlideAcceleration = 0;
                    }



                    var menuLogo = UI.Children["Logo"];
                    // At 0.01 per update the logo needs about 100 updates to reach full opacity,
                    // then it is capped at 1.
                    if (menuLogo.Opacity < 1f)
                    {
                        menuLogo.Opacity += 0.01f;
                    }
                    if (menuLogo.Opacity > 1f)
                    {
                        menuLogo.Opacity = 1f;
                    }


                    // check input for down
                    if (Engine.Input.IsClicked(Buttons.DPadDown) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Down))
                    {
                       // Wraps from the last row to the first here, because the selectionIndex
                       // setter only clamps.
                       int i = selectionIndex + 1;
                        if (i >= currentItem.Children.Count())
                        {
                            i = 0;
                        }
                        this.selectionIndex = i;

                        if (Sounds != null)
                        {
                            Sounds.Play("Blip2");
                        }
                    }

                    // check input for up
                    if (Engine.Input.IsClicked(Buttons.DPadUp) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Up))
                    {
                        // Wraps from the first row to the last.
                        int i = selectionIndex - 1;
                        if (i < 0)
                        {
                            i = currentItem.Children.Count() - 1;
                        }
                        this.selectionIndex = i;

                        if (Sounds != null)
                        {
                            Sounds.Play("Blip2");
                        }
                    }

                    // update rect positions
                    for (int i = 0; i < itemRects.Count(); i++)
                    {
                        // Rows rest at X 115 and labels at 131, matching ChangeSelection's layout,
                        // and are shifted left while the slide decays.
                        itemRects[i].X = 115 - (int)(xSlideOffset * xSlideAcceleration);
                        itemLabels[i].X = 131 - (int)(xSlideOffset * xSlideAcceleration);
                    }
                    for (int i = 0; i < itemOptionLabels.Length; i++)
                    {
                        // Every label gets the same X, so pairing option labels with itemLabels by
                        // array position still puts each value at its row's X plus 320.
                        itemOptionLabels[i].X = itemLabels[i].X + 320;
                    }

                    // check input for select
                    if (Engine.Input.IsClicked(Buttons.A))
                    {
                        // OnSelect takes priority over the option; an OnSelect that calls
                        // ChangeSelection swaps currentItem and resets selectionIndex, so the rest
                        // of this update works on the new menu.
                        if (currentItem.Children[selectionIndex].OnSelect != null)
                        {
                            currentItem.Children[selectionIndex].OnSelect();
                            if (Sounds != null)
                            {
                                Sounds.Play("Blip3");
                            }
                        }
                        else if (currentItem.Children[selectionIndex].Option != null)
                        {
                            // Items with only an Option step forward on A, with no Blip3; the
                            // option's Changed callback plays its own sound.
                            currentItem.Children[selectionIndex].Option.NextValue();
                        }
                    }

                    // check input for back
                    if (Engine.Input.IsClicked(Buttons.B) && currentItem.Owner != null)
                    {
                        // Leaving the audio menu saves the volumes, as its "< Back" row does.
                        if (currentItem.Name == "Audio")
                            Engine.PlayerProfile.Save();
                        // B goes back one level, titled with the parent's Name, and highlights the
                        // first row.
                        this.ChangeSelection(currentItem.Owner, currentItem.Owner.Name);
                        this.selectionIndex = 0;
                    }

                    // option action
                    optionTick += gameTime.ElapsedGameTime;
                    // A held direction repeats one step each time more than 500 ms have passed;
                    // the tick then restarts even if no direction is held.
                    if (optionTick > TimeSpan.FromMilliseconds(500))
                    {
                        optionTick = TimeSpan.Zero;
                        // Right and left are checked separately, so holding both steps forward and
                        // then back in the same tick.
                        if (Engine.Input.IsDown(Buttons.DPadRight) || Engine.Input.IsDown(Buttons.LeftThumbstickRight))
                        {
                            var o = currentItem.Children[selectionIndex].Option;
                            if (o != null)
                            {
                                o.NextValue();
                            }
                        }
                        if (Engine.Input.IsDown(Buttons.DPadLeft) || Engine.Input.IsDown(Buttons.LeftThumbstickLeft))
                        {
                            var o = currentItem.Children[selectionIndex].Option;
                            if (o != null)
                            {
                                o.PreviousValue();
                            }
                        }
                    }
                    else
                    {
                        // Between repeats, a fresh press steps at once and restarts the 500 ms
                        // timer, so holding on from that press gives its next step after another
                        // half second.
                        if (Engine.Input.IsClicked(Buttons.DPadRight) || Engine.Input.IsClicked(Buttons.LeftThumbstickRight))
                        {
                            optionTick = TimeSpan.Zero;
                            var o = currentItem.Children[selectionIndex].Option;
                            if (o != null)
                            {
                                o.NextValue();
                            }
                        }
                        else if (Engine.Input.IsClicked(Buttons.DPadLeft) || Engine.Input.IsClicked(Buttons.LeftThumbstickLeft))
                        {
                            optionTick = TimeSpan.Zero;
                            var o = currentItem.Children[selectionIndex].Option;
                            if (o != null)
                            {
                                o.PreviousValue();
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds the rows from rootMenuItem, which after a GotFocus is the freshly built tree.
        /// </summary>
        public void GotoRoot()
        {
            ChangeSelection(rootMenuItem, "Main Menu");
        }

        public override void GotFocus(Scene previousScene)
        {
            // Rebuilding on focus refreshes Continue, Buy Game and the option values from current
            // state; currentItem keeps pointing at the previous tree's node until ChangeSelection
            // runs again.
            this.LoadMenu();
            base.GotFocus(previousScene);
        }

        /// <summary>
        /// Completes a Guide message box shown asynchronously, using the IAsyncResult passed to
        /// this callback.
        /// </summary>
        private void HandleError(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }



    }
}
