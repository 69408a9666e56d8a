/*
 * A level-select screen with a Back button, a Statistics button and a 3 by 10 grid of level
 * buttons built from the player profile. In menuButtons the two top buttons come first, so level
 * index i sits at position i + 2; selectionIndex holds that position and PlaySelectedLevel
 * subtracts 2. The D-pad or left stick moves between buttons by probing a point beside the current
 * one with FindButton. Each update fades the selected button toward 0.8 opacity and the others
 * toward 0.3. GotFocus rebuilds the whole UI from the profile and starts the label slide.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core;
using TalreNo;
using Obvofen.Core.Factories.Elements;
using Obvofen.Core.Factories.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Obvofen.Core.Factories.Scenes
{
	public class RosterMenuScene : Scene
	{
		LabelElement headerLabel;
		LabelElement tipLabel;
		List<MenuButtonElement> menuButtons;
		
		MenuButtonElement currentButton;
		int selectionIndex;
		
		/// <summary>
		/// The slide offset and its factor both drop to zero over about 20 updates after GotFocus
		/// sets them to 20 and 1, and their product is the buttons' X offset.
		/// </summary>
		float xSlideOffset;
		float xSlideAcceleration;

		public RosterMenuScene() : base("RosterMenu")
		{
			MusicTracks.Add("Obvofen_Racket");
		}

		public override void LoadContent()
		{
			base.LoadContent();
			LoadUI();
			LoadSounds("Blip2", "Blip3");
		}

		private void LoadUI()
		{
			UI.Children.Clear();
			UI.Children.Add(new ImageElement(UI, "Scenes/MainMenu/Background"));
			
			headerLabel = new LabelElement(UI, UI.Fonts.Moire, UIFontSize.Bold14, "LEVEL SELECT", "headerLabel")
				{
					Bounds = new Rectangle(131, 133, 0, 0)
				};
			UI.Children.Add(headerLabel);
			
			tipLabel = new LabelElement(UI, UI.Fonts.Moire, UIFontSize.Bold14, "Choose a level to play.", "tipLabel")
				{
					Bounds = new Rectangle(131, 615, 0, 0),
					Opacity = .7f
				};
			UI.Children.Add(tipLabel);

			LoadButtons();
		
			UI.Children.Add(new HintElement(UI, Buttons.A, "Select", new Point(130, 660)));
			UI.Children.Add(new HintElement(UI, Buttons.B, "Back", new Point(255, 661)));
		}
		
        /// <summary>
        /// Grid cells sit at x = 471 + 80 * column and y = 264 + 92 * row and are 70 by 82. The
        /// Back button spans x 115 to 421 at y 264, and the Statistics button spans the same width
        /// at y 314.
        /// </summary>
        public void LoadButtons()
        {
			List<MenuButtonElement> buttons = new List<MenuButtonElement>();
			
			int baseX = 115;
			int baseY = 264;
			int width = 70;
			int height = 82;
			int index = 0;
			
			MenuButtonElement button;
			ImageElement pip;
			
			buttons.Add(button = new MenuButtonElement(UI, new Rectangle(baseX, baseY, 306, 39), UI.Fonts.Moire, UIFontSize.Bold14, "< Back", "But.Back"));
			button.Opacity = 0;
			button.Tip = "Go back to the main menu.";
			button.OnSelect = delegate { Engine.Scenes.Add(new MainMenuScene(), true); Engine.Scenes.Remove(this); };
			
			buttons.Add(button = new MenuButtonElement(UI, new Rectangle(baseX, baseY + 50, 306, 39), UI.Fonts.Moire, UIFontSize.Bold14, "Statistics", "Stats.Back"));
			button.Opacity = 0;
			button.Tip = "View your gamer statistics.";
			button.OnSelect = delegate { Engine.Scenes.Add(new StatisticsScene(), true); Engine.Scenes.Remove(this); };

			for (int ver = 0; ver < 3; ver++)
            {
	            for (int hor = 0; hor < 10; hor++)
	            {
					int x = baseX + 356 + (hor) * (width + 10);
					int y = baseY + (ver) * 92;

					Rectangle bounds = new Rectangle(x, y, width, height);
				
					string label = (index + 1).ToString();

				    // The continue also skips index++, so in trial the index stays at 5 and no
				    // grid button past the fifth level is added.
				    if (Engine.IsTrial && index > 4) continue; // Stop adding buttons after level 5 for trial
				
					//	Add buttons
					buttons.Add(button = new MenuButtonElement(UI, bounds, UI.Fonts.Moire, UIFontSize.Bold14, label, "Label" + label));
					button.Opacity = 0;
					
					// Cells past the end of the profile's level list still get a button, but it is
					// disabled and has an empty tip.
					bool exists = index < Engine.PlayerProfile.Levels.Count;
					
					if (exists)
					{
						//	Check if the current player has completed this level or not. If enabled, allow selection of level, else lock the button.
	                    var level = Engine.PlayerProfile.Levels[index];

					    // A level is disabled unless the level before it is complete. The loop
					    // keeps overwriting the selection, so it ends on the last unlocked level.
					    // With levels 1 to 3 complete, level 4 (index 3, position 5) is selected
					    // and level 5 is disabled.
					    if (index > 0)
					    {
					        PlayerProfileLevel lastLevel = Engine.PlayerProfile.Levels[index - 1];

					        if (!lastLevel.IsComplete)
					        {
					            button.IsEnabled = false;
					        }
					        else if (!Engine.IsTrial || index <= 4)
					        {
                                selectionIndex = index + 2;
					            currentButton = button;
							}

					    } else if(index == 0) {
							selectionIndex = index + 2;
					        currentButton = button;
						}
						
	                    button.Tip = "Click to start level: " + level.Title;
						
						var isComplete = Engine.PlayerProfile.Levels[index].IsComplete;
	                    // Every level button runs the same handler, which starts the level at
	                    // selectionIndex rather than one tied to this button.
	                    button.OnSelect = delegate { PlaySelectedLevel(); };

						if (level.HasStar)
						{
                            pip = new ImageElement(button, "Sprites/star_icon");
                            pip.X = button.X + 30;
                            pip.Y = button.Y - 4;
                            
                            button.Children.Add(pip);
						}
						
						if (isComplete)
						{
                            pip = new ImageElement(button, "Sprites/tick_icon");
                            pip.X = button.X + 30;
                            pip.Y = button.Y + 30;
                            
                            button.Children.Add(pip);
						}
						
						if (Engine.IsTrial)
                        {
						    if (index > 4)
						    {
						        button.IsEnabled = false;
						    }
						}
					}
					else
					{
						button.Tip = "";
						button.IsEnabled = false;
					}
					
					index++;
	            }

			}
			
			this.menuButtons = buttons;
			
			foreach (UIElement button2 in buttons)
			{
				UI.Children.Add(button2);
			}
        }
		
        public override void Update(GameTime gameTime)
        {
			base.Update(gameTime);

			if (currentButton != null)
			{
				// Buttons start at opacity 0 and rise by 0.05 per update to their cap, so the
				// selected button reaches 0.8 after 16 updates.
				for (int i=0; i<menuButtons.Count(); i++)
				{
					if (i == selectionIndex)
					{
						if (menuButtons[i].Opacity < .8f)
						{
							menuButtons[i].Opacity += .05f;
						}
						
						if (menuButtons[i].Opacity > .8f)
						{
							menuButtons[i].Opacity = .8f;
						}
					} else
					{
						if (menuButtons[i].Opacity < .3f)
						{
							menuButtons[i].Opacity += .05f;
						}
						
						if (menuButtons[i].Opacity > .3f)
						{
							menuButtons[i].Opacity = .3f;
						}
					}
				}
			}
			
			if (Engine.Input.IsClicked(Buttons.DPadUp) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Up))
			{
                // Probing 30 pixels above the top-left corner lands in the row above: from row 2
                // at y 356 the probe at 326 falls in row 1 (264 to 346), and from Statistics it
                // falls in Back.
                MenuButtonElement btn = FindButton(currentButton.Bounds.X, currentButton.Bounds.Y - 30);
				
				if (btn != null && btn.IsEnabled)
				{
					selectionIndex = menuButtons.IndexOf(btn);
					currentButton = btn;
					tipLabel.Text = btn.Tip;
					Sounds.Play("Blip2");
				}
			}

			if(Engine.Input.IsClicked(Buttons.DPadLeft) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Left))
			{
                // From the first grid column of the top row, the probe at x 401 falls inside the
                // Back button, so moving left leaves the grid there.
                MenuButtonElement btn = FindButton(currentButton.Bounds.X - 70, currentButton.Bounds.Y);
				
				if (btn != null && btn.IsEnabled)
				{
					selectionIndex = menuButtons.IndexOf(btn);
					currentButton = btn;
					tipLabel.Text = btn.Tip;
					Sounds.Play("Blip2");
				}
			}
			
			if (Engine.Input.IsClicked(Buttons.DPadDown) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Down))
			{
                // The +100 probe moves down one grid row. The later +52 probe, taken from the
                // possibly updated button, reaches Statistics from Back, because 264 + 52 = 316
                // lies in its 314 to 353 band.
                MenuButtonElement btn = FindButton(currentButton.Bounds.X, currentButton.Bounds.Y + 100);
				
				if (btn != null && btn.IsEnabled)
				{
					selectionIndex = menuButtons.IndexOf(btn);
					currentButton = btn;
					tipLabel.Text = btn.Tip;
					Sounds.Play("Blip2");
				}

				btn = FindButton(currentButton.Bounds.X, currentButton.Bounds.Y + 52);
				
				if (btn != null && btn.IsEnabled)
				{
					selectionIndex = menuButtons.IndexOf(btn);
					currentButton = btn;
					tipLabel.Text = btn.Tip;
					Sounds.Play("Blip2");
				}
			}

			if(Engine.Input.IsClicked(Buttons.DPadRight) || Engine.Input.IsClicked(ThumbID.Left, ThumbDirection.Right))
			{
                // The probe 50 pixels past the right edge reaches the next column: from the first
                // column, 471 + 70 + 50 = 591, which lies inside the second column (551 to 621).
                // From Back it lands on the first grid button.
                MenuButtonElement btn = FindButton(currentButton.Bounds.X + currentButton.Bounds.Width + 50, currentButton.Bounds.Y + 1);
				
				if (btn != null && btn.IsEnabled)
				{
					selectionIndex = menuButtons.IndexOf(btn);
					currentButton = btn;
					tipLabel.Text = btn.Tip;
					Sounds.Play("Blip2");
				}
			}
			
			if (Engine.Input.IsClicked(Buttons.A))
			{
				if (currentButton.OnSelect != null)
				{
					Sounds.Play("Blip3");
					currentButton.OnSelect();
				}
			}

			// Label sliding effect
			if (xSlideOffset > 0)
			{
				xSlideOffset -= 1f;
			}

			if (xSlideOffset < 0)
			{
				xSlideOffset = 0;
			}
			
			if (xSlideAcceleration > 0)
			{
				xSlideAcceleration -= .05f;
			}
			
			if (xSlideAcceleration < 0)
			{
				xSlideAcceleration = 0;
			}

			for(int l = 0; l < menuButtons.Count(); l++)
			{
				menuButtons[l].OffsetX = (int)(xSlideOffset * xSlideAcceleration);
			}

			if (Engine.Input.IsClicked(Buttons.B))
			{					
				Sounds.Play("Blip3");
				Engine.Scenes.Add(new MainMenuScene(), true);
				Engine.Scenes.Remove(this);
			}
        }
		
		/// <summary>
		/// Returns the first button in list order whose bounds contain the point, or null when none
		/// do; disabled buttons are returned too and are filtered by the callers.
		/// </summary>
		private MenuButtonElement FindButton(int x, int y)
		{
            for (int i=0; i<menuButtons.Count; i++)
			{
				if (menuButtons[i].Bounds.Contains(x, y))
				{
					return menuButtons[i];
				}
			}
			
			return null;
		}

        public override void GotFocus(Scene previousScene)
        {
            base.GotFocus(previousScene);
            // LoadUI rebuilds the buttons each time the scene gains focus, so the profile's
            // completion and star state and the default selection are recomputed.
            LoadUI();
			
			xSlideOffset = 20f;
			xSlideAcceleration = 1f;

            UI.Bounds = new Rectangle(0, 0, 1366, 768);

            if (UI.Children.Count(t => t.Name == "Logo") > 0)
            {
                UI.Children["Logo"].Opacity = .7f;
            }

            Engine.SetPresence(GamerPresenceMode.AtMenu);
        }

        private void PlaySelectedLevel()
        {
            // Subtracting 2 removes the Back and Statistics entries that come before the level
            // buttons in menuButtons.
            var selectedLevel = Engine.PlayerProfile.Levels[selectionIndex - 2];

            RuleSet.CreateInstance(RuleSetType.SingleCampaign);
            Engine.Scenes.Add(new PlayScene(selectedLevel), true);
            Engine.Scenes.Remove(this);
        }
	}
}
