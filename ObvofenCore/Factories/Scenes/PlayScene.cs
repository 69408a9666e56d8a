/*
 * Runs one level of play. It loads the map, the player ship and its owned weapons, enemies,
 * pickups, the HUD and an end-of-level menu. Each frame it turns gamepad input into ship movement,
 * weapon changes, pausing and menu choices, then draws the world followed by the HUD. Update calls
 * UpdateInput, which moves the ship through MovePlayerShip and UpdateDrift; MovePlayerShip tests
 * the level, then enemy ships, then pickups. State and two pending Guide message-box results
 * decide how much of Update runs. The rule set reports completion and failure, and EndLevel reads
 * it to record stats and choose the next scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Pipeline.Lib;
using Obvofen.Core.Managers;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Pooling;
using Obvofen.Core.Factories.Cameras;
using Obvofen.Core.Factories.Elements;
using Obvofen.Core.Factories.Weapons;
using TalreNo;
using TalreNo.Modelling;

using Obvofen.Core.Factories.RuleSets;

namespace Obvofen.Core.Factories.Scenes
{    
	public class PlayScene : Scene
	{
		/// <summary>
		/// Intro runs the opening camera sweep. Playing is the only state that accepts ship
		/// control. Complete is forced every frame once the rules report the level done. QuickExit
		/// makes Update swap to the roster menu. Paused and MessageBox stop ship input in
		/// UpdateInput, and MessageBox also ends Update early.
		/// </summary>
		internal enum PlaySceneState
		{
			Intro,
			Playing,
			Paused,
			Complete,
            QuickExit,
            MessageBox
		}
		const string STR_PLAYER   = "player";
		const string STR_FORWARD = "Forward";

		/// <summary>
		/// Static, so it carries over to the next PlayScene; GetNextBackground reads it to avoid
		/// showing the same background twice in a row.
		/// </summary>
		static int      lastBk;

		internal ObvofenLevel                Level;
		internal PlayerProfileLevel        LevelProfile;
		internal BoundingLineCollection    Colliders;

		internal RuleSet                   Rules;


		internal PlayerShip                PlayerShip;
		internal ProjectilePool            Projectiles;
		internal AnimationPool             Animations;
        internal TrailPool Trails;

		/// <summary>
		/// Reused for every enemy-collision test; HasPlayerCollidedWithEnemy overwrites its center
		/// and radius before each use.
		/// </summary>
		BoundingSphere                     ShipCollisionSphere = new BoundingSphere(Vector3.Zero, 0.5f);

		internal PlaySceneState State;

		/// <summary>
		/// Drift velocities along the strafe (x) and forward (y) directions. Input adds 2 per
		/// frame, and UpdateDrift clamps them to ±10 and bleeds 0.2 off each frame.
		/// </summary>
		internal float xVel;
		internal float yVel;

		/// <summary>
		/// Scissor testing must be enabled here, or the ScissorRectangle values set in
		/// DrawHUD_Health have no effect.
		/// </summary>
		RasterizerState                    HudRasterState     = new RasterizerState() { ScissorTestEnable = true };
		Texture2D                          HudOverlay;
        Texture2D HudOverlayB;
		Texture2D                          HudHealth;
		Texture2D                          HudAmmo;
		Texture2D                          HudKeyTexture;
		
		/// <summary>
		/// Four fixed slots for key icons. LoadContentHUD fills one color pair per map key: A is
		/// the key color at 9% for keys not yet taken, and B is the full color.
		/// </summary>
		Vector2[]                          HudKeyPos          = new Vector2[4];
		Color[]                            HudKeyColorsA      = new Color[4];
		Color[]                            HudKeyColorsB      = new Color[4];
		int                                HudKeyCount;

        internal LabelElement LabelTimeTaken;
        internal LabelElement LabelKills;
        internal LabelElement LabelStageResult;

        /// <summary>
        /// Shown once the level is complete. Index 0 continues and index 1 goes back;
        /// MenuButtonIndex holds the highlighted one.
        /// </summary>
        internal MenuButtonElement[]      MenuButtons;
        LabelElement                 PauseLabel;
        TimeSpan                      PauseLabelAcc = TimeSpan.Zero;

        int MenuButtonIndex;

        public DiagramModel      Circle;

        /// <summary>
        /// Set by LoadContentEnemies to each boss it creates, or left null when the map has none.
        /// It gates boss-only weapon pickups, the boss health bar and enemy-collision rules.
        /// </summary>
        private ShipEntity bossEntity;
        public BossScreen bossScreen;
        public Texture2D waverTexture;

		/// <summary>
		/// Sets up what needs no loaded content: a loading model picked at random from 14 paths,
		/// the rule set, music and sounds. The rules are created and initialized here, before
		/// LoadContent runs.
		/// </summary>
		public PlayScene(PlayerProfileLevel profile) : base("PlayScene")
		{
			LevelProfile = profile;
            string[] loadFiles = new string[] { "Models/Enemies/ClawFish", "Models/Enemies/DuTank", "Models/Enemies/Jumper", 
                "Models/Enemies/LaserTurret", "Models/Enemies/QuadBot", "Models/Enemies/SpinDevil", "Models/Enemies/TriBot",
            "Models/Bosses/Adeamus", "Models/Bosses/ArmouredQueen", "Models/Bosses/BrainBot", 
                "Models/Bosses/DeathTank", "Models/Bosses/EyeBot", "Models/Bosses/SkullSentry", "Models/Bosses/GiantClawFish" };
            // Select a random model.
            LoadingModel = loadFiles[Engine.Randomizer.Next(loadFiles.Length)];
			Rules        = new SingleCampaignRules();
			Rules.Initialize(this);

            UseLoadingScreen = true;
            MusicTracks.Add("Obvofen_Dead_Bot");
            MusicTracks.Add("Obvofen_Morph");
            MusicTracks.Add("Obvofen_Adeamus");
            MusicTracks.Add("Obvofen_Elephant");
            // Draws an index from 0 to 3, one for each of the four tracks added above.
            MusicTrackIndex = Engine.Randomizer.Next(4);
            LoadSounds(new string[] { "Explosion", "Explosion2", "Laser", "Laser2", "Plasma", "GotKey", "EndLevel", "Denied", "ChangeWeapon", "EnemyShoot", "OpenDoor", "GravikRelease", "Blip1", "Blip2", "Blip3", "WaverCharger" });
		}
		/// <summary>
		/// Loads the level in a fixed order: map and colliders, pools, player ship and weapons,
		/// camera, finish marker, then pickups, enemies, HUD, UI and a background, before the base
		/// load.
		/// </summary>
		public override void LoadContent()
		{
			Level               = new ObvofenLevel(Content.Load<ObvofenMapModel>(LevelProfile.LevelName), this);
			Level.ProfileLevel  = LevelProfile;
			
			Level.Model.InitializeBuffers(Engine.Device);

            // The colliders are built from the level after its buffers are initialized.
            Colliders = new BoundingLineCollection(Level);

			Projectiles = ProjectilePool.Create(this,100);
            Trails = new TrailPool(this);
			Animations  = new AnimationPool(this,new string[] { 
				"Sprites/explode_1", 
				"Sprites/explode_2", 
				"Sprites/explode_3",
                "Sprites/boss_bang",
                "Sprites/WaverCharger"
			});
            // Entry 3 is boss_bang in the list above, and its speed entry is set to 0.5.
            Animations.speeds[3] = 0.5f;

            // The ship joins Entities like any other entity and is also kept in PlayerShip for
            // input, HUD and pickup handling.
            Entities.Add(PlayerShip = new PlayerShip(this, "Models/ObvofenShip", 0.07f, 0.4f));
			PlayerShip.IsComputer = false;
			
			// The laser is always added. Each weapon below is added only if the profile records it
			// as owned.
			PlayerShip.Weapons.Add(new PlayerLaser(PlayerShip.Weapons,true),true);
			
			if(Engine.PlayerProfile.HasRapidPulveriser)
			{
				PlayerShip.Weapons.Add(new PlayerRapidPulveriser(PlayerShip.Weapons,true), false);
			}
			
			if(Engine.PlayerProfile.HasPlasmaCannon)
			{
				PlayerShip.Weapons.Add(new PlayerPlasmaCannon(PlayerShip.Weapons,true, true), false);
			}
			
			if(Engine.PlayerProfile.HasGravikPulsar)
			{
				PlayerShip.Weapons.Add(new PlayerGravikPulsar(PlayerShip.Weapons,true), false);
			}

			if(Engine.PlayerProfile.HasPlasmaBurner)
			{
				PlayerShip.Weapons.Add(new PlayerPlasmaBurner(PlayerShip.Weapons,true), false);
			}

            if (Engine.PlayerProfile.HasProxy)
            {
                PlayerShip.Weapons.Add(new PlayerProxyWeapon(PlayerShip.Weapons, true), false);
            }

            if (Engine.PlayerProfile.HasNovaBetty)
            {
                PlayerShip.Weapons.Add(new PlayerNovaBettyWeapon(PlayerShip.Weapons, true), false);
            }

            if (Engine.PlayerProfile.HasWaverCharger)
            {
                PlayerShip.Weapons.Add(new PlayerWaverCharger(PlayerShip.Weapons), false);
            }
            waverTexture = Content.Load<Texture2D>("Sprites/Projectiles/Waver"); 
			// Starts on the second weapon when the profile supplied at least one weapon beyond the
			// laser, otherwise on the laser at index 0.
			PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count > 1 ? 1 : 0;

			// The ship starts at the first spawn point, and the shader's ship position and the
			// camera are placed there as well.
			PlayerShip.Position = Level.Model.Map.SpawnPoints[0].Position;
			
			DiagramModel.Shader.DiffuseColor = Color.White;
			DiagramModel.Shader.ShipPosition = PlayerShip.Position;

			// Zoom 4 and rotation 270 are the starting values of the intro sweep. UpdateInput's
			// Intro branch lowers zoom to about 2.23 and turns rotation down to 0 before play
			// begins.
			this.Camera = new PlayCamera(Level.Model.Map.SpawnPoints[0].Position);
			((PlayCamera)this.Camera).Zoom = 4f;
			this.Camera.RotationY = 270f;

			// Finish Point Model
			Circle				= Content.Load<DiagramModelContent>("Models/Circle_1x1");

			// The finish marker is a flat sprite scaled to the finish circle's diameter on X and
			// Z. For example, a radius of 1.5 gives a 3 by 3 sprite.
			float size = Level.Model.Map.FinishPoint.Radius*2f;
			Entities.Add(new SpriteEntity(this, "Sprites/FinishPoint")
			{
				Position = Level.Model.Map.FinishPoint.Center,
				Scale    = new Vector3(size,1,size),
				Tint     = Color.White*0.6f
			});

			State = PlaySceneState.Intro;
			// The level's own pickups come first, so a boss's reward, added to the map by the
			// boss, keeps the locked state the boss gives it.
			LoadContentPickups();
            LoadContentEnemies();
			LoadContentHUD();
			LoadContentUI();

            UI.Children.Add(new Obvofen.Core.Factories.Elements.HintElement(UI, Buttons.A, "Select", new Point(130, 375)));
            // Backgrounds are numbered 0 to 5, and the one chosen differs from the last scene's
            // when GetNextBackground finds another within its draw limit.
            lastBk = GetNextBackground(6);
            string Texture = string.Format("Backgrounds/back{0}", lastBk);
            SpriteEntity sprite = new SpriteEntity(this, Texture);
            sprite.Scale = new Vector3(130, 1, 130);
            // The background is centered over the map bounds at y -10, scaled by 130 and dimmed to
            // 60%.
            Vector3 center = Vector3.Lerp(Level.Model.Map.Bounds.Min, Level.Model.Map.Bounds.Max, 0.5f);
           sprite.Position = new Vector3(center.X, -10, center.Z);
            sprite.Tint = Color.White * 0.6f;

           this.Entities.Add(sprite);
            
            base.LoadContent();
		}

        /// <summary>
        /// Draws random values below capacity until one differs from lastBk, with at most 50 draws.
        /// b starts equal to lastBk, so at least one draw always happens. For example, with lastBk
        /// 2, draws of 2 then 4 return 4. If all 50 draws match, lastBk's value is returned. The
        /// caller stores the result back into lastBk.
        /// </summary>
        private int GetNextBackground(int capacity)
        {
            int b = lastBk;
            for (int x = 0; b == lastBk && x < 50; b = Engine.Randomizer.Next(capacity), x++) ;
            return b;
        }
		/// <summary>
		/// Creates one entity per map enemy by its type string, and a type not listed adds nothing.
		/// Boss types also set bossEntity.
		/// </summary>
		void LoadContentEnemies()
		{
            foreach (ObvofenMapEnemy ent in Level.Model.Map.Enemies)
            {
                switch (ent.Type)
                {
                    case "QuadBot":
                        Entities.Add(new QuadBotEntity(this, ent.Position));
                        break;
                    case "DuTank":
                        Entities.Add(new DuTankEntity(this, ent.Position));
                        break;
                    case "SpinDevil":
                        Entities.Add(new SpinDevilEntity(this, ent.Position));
                        break;
                    case "ClawFish":
                        Entities.Add(new ClawFishEntity(this, ent.Position));
                        break;
                    // Both spellings of the type name create the same serpent entity, with the
                    // enemy's constraint and 7.
                    case "Serpintine":
                        Entities.Add(new SerpentineEntity(this, ent.Position, ent.Constraint, 7));
                        break;
                    case "Serpentine":
                        Entities.Add(new SerpentineEntity(this, ent.Position, ent.Constraint, 7));
                        break;
                    case "LaserTurret":
                        Entities.Add(new LaserTurretEntity(this, ent));
                        break;
                    case "TriBot":
                        Entities.Add(new TriBotEntity(this, ent));
                        break;
                    case "WallTurret":
                        Entities.Add(new WallTurretEntity(this, ent));
                        break;
                    case "Jumper":
                        Entities.Add(new JumperEntity(this, ent));
                        break;
                    case "BugBot":
                        Entities.Add(bossEntity = new BugBotEntity(this, ent));
                        break;
                    case "EyeBot":
                        Entities.Add(bossEntity = new EyeBotEntity(this, ent));
                        break;
                    case "GiantClawFish":
                        Entities.Add(bossEntity = new GiantClawFishEntity(this, ent));
                        break;
                    case "Adeamus":
                        Entities.Add(bossEntity = new AdeamusEntity(this, ent));
                        break;
                    case "BrainBot":
                        Entities.Add(bossEntity = new BrainBotEntity(this, ent));
                        break;
                    case "SkullSentry":
                        Entities.Add(bossEntity = new SkullSentryEntity(this, ent));
                        break;
                    case "DeathTank":
                        Entities.Add(bossEntity = new DeathTankEntity(this, ent));
                        break;
                    case "ArmouredQueen":
                        Entities.Add(bossEntity = new ArmouredQueenEntity(this, ent));
                        break;
                   
                }
                // Only the first boss found gets a BossScreen, with its texture loaded from
                // BossScreens/ plus the type name, and it sets the bar's maximum and last health.
                // Later bosses still replace bossEntity.
                if (bossEntity != null)
                {
                    if (bossScreen == null)
                    {
                        bossMaxHealth = bossLastHealth = bossEntity.Health;
                        bossScreen = new BossScreen(bossEntity, Content.Load<Texture2D>("BossScreens/" + ent.Type));
                    }
                }
            }

            // The static list is emptied before Entities.ListShips runs, so entries left by an
            // earlier scene are dropped. EndLevel later reads its count as the level's enemy
            // total.
            ProjectilePool.collisionShips.Clear();
            Entities.ListShips();
		}

        /// <summary>
        /// Also empties the static collision list once base unloading is done.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            ProjectilePool.collisionShips.Clear();
        }
		/// <summary>
		/// Adds a PickupEntity for each map pickup, with two exceptions. Duplicator keys are
		/// skipped before runtime setup. A star pickup is initialized but not added when this
		/// level's star is already held.
		/// </summary>
		void LoadContentPickups()
		{
            foreach (ObvofenMapPickup box in Level.Model.Map.Pickups)
            {
                if(box.Type == ObvofenMapPickupType.DuplicatorKey)
                {
                    continue;
                }
                box.InitRuntime();
                if(box.Type == ObvofenMapPickupType.OpenStar && LevelProfile.HasStar)
                {
                    continue; // skip.
                }
                Entities.Add(new PickupEntity(this, box));
            }
		}

		public void Spark(ref Vector3 pos, Color tint)
		{
		}
		/// <summary>
		/// Uses the default scale of 0.5.
		/// </summary>
		public void Explode(ref Vector3 pos)
		{
			Explode(ref pos, 0.5f);
		}
		/// <summary>
		/// Picks one of the first three animations, the three explosion sprites, at random.
		/// </summary>
		public void Explode(ref Vector3 pos, float baseScale)
		{
            int i     = Engine.Randomizer.Next(3);
			Animations.Enqueue(i, pos, baseScale, 0f, true);
		}
        /// <summary>
        /// Same random choice, and the callback is passed to the pool with the animation.
        /// </summary>
        public void Explode(ref Vector3 pos, float baseScale, Action afterAnimation)
        {
            int i = Engine.Randomizer.Next(3);
            Animations.Enqueue(i, pos, baseScale, 0f, true, afterAnimation);
        }
        /// <summary>
        /// ani indexes the list loaded in LoadContent, for example 3 for boss_bang or 4 for
        /// WaverCharger.
        /// </summary>
        public void Explode(int ani, ref Vector3 pos)
		{
			Explode(ani, ref pos, 0.5f);
		}
		public void Explode(int ani, ref Vector3 pos, float baseScale)
		{
            Animations.Enqueue(ani, pos, baseScale, 0f, true);
        }
        public void Explode(int ani, ref Vector3 pos, float baseScale, Action afterAnimation)
        {
            Animations.Enqueue(ani, pos, baseScale, 0f, true, afterAnimation);
        }

		/// <summary>
		/// Every path adds the next scene, removes this one and unloads this scene's content. Only
		/// a success with rules that did not fail records stats and saves the profile.
		/// </summary>
		public void EndLevel(bool success, bool gotoNextLevel)
		{
			if(success)
			{
                if (!Rules.failed)
                {
                    LevelProfile.IsComplete = true;
                    LevelProfile.StatTimeTaken = Rules.timeTaken;
                    // Kills are the listed ships minus those the rules still count. For example,
                    // 12 ships with 3 remaining records 9 kills of 12.
                    LevelProfile.StatEnemiesKilled = ProjectilePool.collisionShips.Count - Rules.enemiesRemaining;
                    LevelProfile.StatTotalEnemies = ProjectilePool.collisionShips.Count;
                    Engine.SetPresence(GamerPresenceMode.Winning);
                    Engine.PlayerProfile.Save();
                }
            
				if(gotoNextLevel)
				{
                    // Finds the first incomplete level in list order. This level was marked
                    // complete just above unless the rules failed.
                    PlayerProfileLevel nextLevel = Engine.PlayerProfile.Levels.FirstOrDefault(t => !t.IsComplete);

                    // Failed rules replay this same level, even though success was passed in.
                    if (Rules.failed)
                    {
                        Engine.Scenes.Remove(this);
                        Engine.Scenes.Add(new PlayScene(LevelProfile), true);
                        UnloadContent();
                    }
                    else if (nextLevel != null)
                    {
                        // In trial mode, moving on to the sixth level in the list (index 5) ends
                        // the demo instead.
                        if(Engine.PlayerProfile.Levels.IndexOf(nextLevel) == 5 && Engine.IsTrial)
                        {
                            Engine.Scenes.Add(new EndDemoScene(), true);
                            Engine.Scenes.Remove(this);
                            UnloadContent();
                        }
                        else
                        {
                            Engine.Scenes.Remove(this);
                            Engine.Scenes.Add(new PlayScene(nextLevel), true);
                            UnloadContent();
                        }
                    }
                    else
                    {
                        // No incomplete level left means the campaign is finished.
                        Engine.Scenes.Add(new EndGameScene(), true);
                        Engine.Scenes.Remove(this);
                        UnloadContent();
                    }
                    
				} else
				{
                    Engine.Scenes.Add(new RosterMenuScene(), true);
					Engine.Scenes.Remove(this);
                    UnloadContent();
				}
			}
			else
			{
				// On failure, gotoNextLevel retries the same level, and otherwise returns to the
				// roster menu with the presence set to the menu.
				if(gotoNextLevel)
				{
					Engine.Scenes.Remove(this);
					Engine.Scenes.Add(new PlayScene(LevelProfile), true);
                    UnloadContent();
				}
				else
				{
                    Engine.SetPresence(GamerPresenceMode.AtMenu);
                    Engine.Scenes.Add(new RosterMenuScene(), true);
					Engine.Scenes.Remove(this);
                    UnloadContent();
				}
			}
		}

		/// <summary>
		/// Loads HUD textures and sets fixed screen rectangles. The health bar starts at x 166 and
		/// the ammo bar at x 1405, and both are 351 pixels wide.
		/// </summary>
		void LoadContentHUD()
		{
			HudOverlay          = Content.Load<Texture2D>("Hud/HudOverlay");
            HudOverlayB = Content.Load<Texture2D>("Hud/HudOverlayB");
			HudHealth           = Content.Load<Texture2D>("Hud/HudHealth");
			HudHealthRect       = new Rectangle(166,915,351,48);

			HudAmmo             = Content.Load<Texture2D>("Hud/HudAmmo");
			HudAmmoRect         = new Rectangle(1405,915,351,49);

			HudKeyTexture       = Content.Load<Texture2D>("Hud/NewCard");

			HudKeyPos[0]        = new Vector2(480f,902f);
			HudKeyPos[1]        = new Vector2(530f,902f);
			HudKeyPos[2]        = new Vector2(580f,902f);
			HudKeyPos[3]        = new Vector2(630f,902f);

			HudKeyCount         = Level.Model.Map.Keys.Length;

			for(int i=0;i<Level.Model.Map.Keys.Length;i++)
			{
				ObvofenMapKey key  = Level.Model.Map.Keys[i];
				HudKeyColorsA[i] = key.Color*(0.09f);
				HudKeyColorsB[i] = key.Color;
			}
		}
		/// <summary>
		/// The full-size bar rectangles, plus the clipped "S" copies that ModifyHudHealthValue and
		/// ModifyHudAmmoValue derive from them.
		/// </summary>
		Rectangle HudHealthRect;
		Rectangle HudAmmoRect;
		Rectangle HudHealthRectS;
		Rectangle HudAmmoRectS;
		float HudHealthValue;
		float HudAmmoValue;
		Vector2 HudWeaponPos = new Vector2(1338f,850f);
		string HudWeapon     = "";
		int    HudWeaponIndex = -1;
		Rectangle weaponIconRect = new Rectangle(1292,842,34,34);

        /// <summary>
        /// A is the full 1520-pixel background of the boss bar. B is the filled part, whose width
        /// follows the boss's health.
        /// </summary>
        Rectangle bossBarRectA = new Rectangle(200, 100, 1520, 15);
        Rectangle bossBarRectB = new Rectangle(200, 100, 1520, 15);

        /// <summary>
        /// Replaced by the boss's starting health in LoadContentEnemies before the bar is ever
        /// drawn.
        /// </summary>
        float bossLastHealth = 10000f;
        Color bossRectColA = Color.Black * 0.7f;
        Color bossRectColB = Color.Red * 0.6f;
        float bossMaxHealth = 100f;
        string outOfAmmoString = "OUT OF AMMO";
        TimeSpan outOfAmmoWarning = TimeSpan.Zero;
        Color outOfAmmoColor = Color.Red * 0.7f;
		/// <summary>
		/// Recomputes bar widths and the weapon label, then draws in one SpriteBatch using the
		/// scissor-enabled raster state. The order is: first overlay, bars and icons, second
		/// overlay, weapon name, key icons. The finally block ensures End runs even if a draw
		/// throws.
		/// </summary>
		void DrawHUD()
		{
			// Health is read as a share of 100, so 75 health gives 0.75.
			ModifyHudHealthValue(PlayerShip.Health/100f);
			// Ammo is read as a share of the selected weapon's maximum, for example 30 of 120
			// gives 0.25.
			ModifyHudAmmoValue(PlayerShip.Weapons.SelectedWeapon.Ammo/(float)PlayerShip.Weapons.SelectedWeapon.MaxAmmo);
			ModifyHudWeapon();

			try
			{
				SpriteBatch.Begin(
                    SpriteSortMode.FrontToBack, 
                    BlendState.AlphaBlend, 
                    SamplerState.AnisotropicClamp, 
                    DepthStencilState.Default, 
                    HudRasterState);

				
				SpriteBatch.Draw(HudOverlay, Engine.BackBuffer.Bounds, Color.White);

				DrawHUD_Health();

                SpriteBatch.Draw(HudOverlayB, Engine.BackBuffer.Bounds, Color.White);

				SpriteBatch.DrawString(UI.Fonts.Moire[UIFontSize.Bold14], HudWeapon, HudWeaponPos, Color.Red);

				// Each key icon uses the full color once its key is picked up, and the dim color
				// before that.
				for(int i=0;i<HudKeyCount;i++)
				{
					SpriteBatch.Draw(HudKeyTexture,HudKeyPos[i],Level.Model.Map.Keys[i].PickedUp ? HudKeyColorsB[i] : HudKeyColorsA[i]);
				}
			} finally
			{
				SpriteBatch.End();
			}
		}
        /// <summary>
        /// Draws inside DrawHUD's open batch. It saves the device scissor rectangle, sets it to
        /// each bar's clipped rectangle while that bar is drawn, then restores it.
        /// </summary>
        private void DrawHUD_Health()
        {
            Rectangle oldScissor = Engine.Device.ScissorRectangle;

            // A zero or negative width, meaning health at or below 0, skips the health bar
            // entirely.
            if (HudHealthRectS.Width > 0)
            {
                // force set in-case damage has lead to health dropping into the negative values,
                // this simply fixes it so it doesn't spill over the edge of the display.
                if (HudHealthRectS.Width > HudHealthRect.Width) HudHealthRectS.Width = HudHealthRect.Width;

                Engine.Device.ScissorRectangle = HudHealthRectS;
                SpriteBatch.Draw(HudHealth, HudHealthRect, Color.White);
            }

            // The ammo bar is also skipped when the selected weapon has no ammo, whatever width is
            // stored.
            if (HudAmmoRectS.Width > 0 && PlayerShip.Weapons.SelectedWeapon.Ammo > 0)
            {

                // Force set
                if (HudAmmoRectS.Width > HudAmmoRect.Width) HudAmmoRectS.Width = HudAmmoRect.Width;

                Engine.Device.ScissorRectangle = HudAmmoRectS;
                SpriteBatch.Draw(HudAmmo, HudAmmoRect, Color.White);
            }

            // Restores the previous scissor rectangle so later draws are not clipped to a bar.
            Engine.Device.ScissorRectangle = oldScissor;

            // The Waver Charger has its own icon texture. Every other weapon shows the texture of
            // its projectile group, chosen by ProjectileIndex.
            if (PlayerShip.Weapons.SelectedWeapon is PlayerWaverCharger)
            {
                SpriteBatch.Draw(waverTexture, weaponIconRect, Color.White);
            }
            else
            {
                SpriteBatch.Draw(Projectiles.Groups[PlayerShip.Weapons.SelectedWeapon.ProjectileIndex].Texture, weaponIconRect, Color.White);
            }
            // The bar appears only while the boss is alive and after its boss screen has flashed.
            // It fades in as the screen's opacity drops.
            if (bossEntity != null && bossEntity.Health > 0f && bossScreen.HasFlashed)
            {
                if (bossEntity.Health != bossLastHealth)
                {
                    // Recomputed only when health changes. For example, 250 of 1000 health gives
                    // 1520 × 0.25 = 380 pixels.
                    bossBarRectB.Width = (int)(bossBarRectA.Width * (bossEntity.Health / bossMaxHealth));

                    bossLastHealth = bossEntity.Health;
                }
                SpriteBatch.Draw(UI.WhiteSquare, bossBarRectA, bossRectColA * (1f - bossScreen.Opacity));
                SpriteBatch.Draw(UI.WhiteSquare, bossBarRectB, bossRectColB * (1f - bossScreen.Opacity));
            }
        }

		/// <summary>
		/// Converts a share into a pixel width, for example 0.75 × 351 = 263.25, which rounds to
		/// 263. A negative share gives a negative width that DrawHUD_Health skips, and a share
		/// above 1 is clamped there.
		/// </summary>
		void ModifyHudHealthValue(float value)
		{
			if(value == HudHealthValue) return;
			int width = Convert.ToInt32(HudHealthRect.Width * value);
			HudHealthRectS = new Rectangle(HudHealthRect.X,HudHealthRect.Y,width,HudHealthRect.Height);
		}
		/// <summary>
		/// Same conversion for ammo, for example 0.25 × 351 = 87.75, which rounds to 88.
		/// </summary>
		void ModifyHudAmmoValue(float value)
		{
			if(value == HudAmmoValue) return;
			int width = Convert.ToInt32(HudAmmoRect.Width * value);
			HudAmmoRectS = new Rectangle(HudAmmoRect.X,HudAmmoRect.Y,width,HudAmmoRect.Height);
		}
		/// <summary>
		/// Builds the label from the selected index and the upper-cased weapon name, as "index -
		/// NAME".
		/// </summary>
		void ModifyHudWeapon()
		{
			if(HudWeaponIndex == PlayerShip.Weapons.SelectedIndex) return;
            HudWeapon = string.Format("{0} - {1}", PlayerShip.Weapons.SelectedIndex, PlayerShip.Weapons.SelectedWeapon.Name.ToUpper());
		}
		/// <summary>
		/// The completion panel starts hidden at opacity 0 until UpdateInput fades it in. Headings
		/// are laid out left to right, with baseX advancing by each heading's measured width plus
		/// 100. Value labels sit at y 200 under their headings.
		/// </summary>
		void LoadContentUI()
		{
			UI.IsScaled = true;
			UI.Opacity  = 0f;
			
			Rectangle hudBackBounds = new Rectangle(0,0,Engine.BackBuffer.Width,165);

			RectangleElement hudBacking = new RectangleElement(UI,hudBackBounds, Color.Green*0.8f);
			UI.Children.Add(hudBacking);

			SpriteFont font = UI.Fonts.WascoSans[UIFontSize.Bold24];

			float baseX = 130;

			LabelStageResult = new LabelElement(UI, UI.Fonts.WascoSans, UIFontSize.Bold24, "Stage Complete", "");
			LabelStageResult.X = 130;
			LabelStageResult.Y = 100;
			baseX += font.MeasureString(LabelStageResult.Text).X + 100;
			hudBacking.Children.Add(LabelStageResult);

			LabelElement lblTimeTaken = new LabelElement(UI, UI.Fonts.WascoSans, UIFontSize.Bold24, "Time Taken", "");
			lblTimeTaken.X = (int)baseX + 100;
			lblTimeTaken.Y = 100;
			// Headings are drawn at half opacity, while the value labels below keep full opacity.
			lblTimeTaken.Opacity *= 0.5f;
			baseX += font.MeasureString(lblTimeTaken.Text).X + 100;
			hudBacking.Children.Add(lblTimeTaken);		
			
			LabelElement lblKills = new LabelElement(UI, UI.Fonts.WascoSans, UIFontSize.Bold24, "Kills", "");
			lblKills.X = (int)baseX + 100;
			lblKills.Y = 100;
			lblKills.Opacity *= 0.5f;
            hudBacking.Children.Add(lblKills);


			LabelTimeTaken		= new LabelElement(UI,UI.Fonts.WascoSans,UIFontSize.Bold24,"00:00","");
			LabelTimeTaken.X	= lblTimeTaken.X;
			LabelTimeTaken.Y	= 200;
			hudBacking.Children.Add(LabelTimeTaken);

			LabelKills			= new LabelElement(UI,UI.Fonts.WascoSans,UIFontSize.Bold24,"0 of 5","");
            LabelKills.X = lblKills.X;
			LabelKills.Y		= 200;
			hudBacking.Children.Add(LabelKills);

			LoadContentUI_Buttons();

            // The pause label has no parent UI. Draw renders it directly with its own Begin and
            // End while the scene is paused.
            PauseLabel               = new LabelElement(null, UI.Fonts.Moire, UIFontSize.Bold24, "Paused", "");
			PauseLabel.CenterScreen();
			PauseLabel.IsVisible     = true;
		}
		
		/// <summary>
		/// Creates two buttons at x 115, at y 264 and 315. Both call EndLevel with the rules'
		/// completion flag; Next passes gotoNextLevel true and Back passes false.
		/// </summary>
		void LoadContentUI_Buttons()
		{
			MenuButtons    = new MenuButtonElement[2];

			int x = 115;
			int y = 264;
            MenuButtons[0] = new MenuButtonElement(UI, new Rectangle(x, y, 306, 39), UI.Fonts.Moire, UIFontSize.Bold14, "Next Level >", "But.Next");
			MenuButtons[0].Opacity = 1f;
			MenuButtons[0].OnSelect = delegate
			{
				EndLevel(Rules.IsComplete, true);
			};
			y+=51;
			MenuButtons[1] = new MenuButtonElement(UI, new Rectangle(x, y, 306, 39), UI.Fonts.Moire, UIFontSize.Bold16, "< Back", "But.Back");
			MenuButtons[1].Opacity = 1f;
			MenuButtons[1].OnSelect = delegate
			{
				EndLevel(Rules.IsComplete, false);
			};

            MenuButtonIndex = 0;

			foreach (UIElement element in MenuButtons)
			{
				UI.Children.Add(element);
			}
		}
		/// <summary>
		/// A pending exit box, an open message box or the Guide overlay each end Update early.
		/// Otherwise input is handled first, then projectiles, animations, trails, base entities,
		/// level, rules and boss screen are updated in that order.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// While the exit box is pending nothing else updates. Once it completes the choice is
			// read, and choosing Exit swaps this scene for the roster menu.
			if (quickExitRes != null)
			{
				if (quickExitRes.IsCompleted)
				{
					EndQuickExit(quickExitRes);
					if (State == PlaySceneState.QuickExit)
					{
						Engine.Scenes.Add(new RosterMenuScene(), true);
						Engine.Scenes.Remove(this);
					}
				}
				return;
			} else
				ProcessShowMessage();

			// An open message box stops the rest of Update until ProcessShowMessage sees it close.
			if (State == PlaySceneState.MessageBox || msgBoxRes != null)
				return;

            if (Guide.IsVisible)
				return;
			
			UpdateInput(gameTime);

            // Outside trial mode, the right shoulder button skips to the next music track.
            if (Engine.Input.IsClicked(Buttons.RightShoulder) && !Engine.IsTrial)
			{
				Engine.Music.NextSong();
			}
			
			if(!IsDisposed)
			{
				Projectiles.Update(gameTime);
				Animations.Update(gameTime);
                Trails.Update(gameTime);
				base.Update(gameTime);
				Level.Update(gameTime);
				Rules.Update(gameTime);
                if (bossScreen != null)
                {
                    bossScreen.Update(gameTime);
                }

			}

            // The out-of-ammo check runs on every call that gets this far, even when the scene is
            // disposed.
            UpdateOutOfAmmo(gameTime);
		}
        TimeSpan trailAccumulation = TimeSpan.Zero;
		/// <summary>
		/// Covers, in order: forced pause, the completion menu, the pause toggle, the exit request,
		/// the intro sweep, and then ship control only while Playing.
		/// </summary>
		void UpdateInput(GameTime gameTime)
		{		
			PlayCamera cc = this.Camera as PlayCamera;

            // A disconnected controller or the Guide overlay pauses play. This is skipped while a
            // box is pending, because those boxes set their own states.
            if (msgBoxRes == null && quickExitRes == null)
            {
                // check if the player needs calling back
                if (Engine.Input.IsControllerDisconnected || Guide.IsVisible)
                {
                    State = PlaySceneState.Paused;
                }
            }
            
            // Once the rules report completion, input drives only the menu. State is forced to
            // Complete and the UI fades in by 0.05 per frame, taking 20 frames from 0. The camera
            // spins 0.3 degrees per frame, and the early return skips ship control.
            if (Rules.IsComplete)
            {
                // Up on either stick or the D-pad highlights index 0, and down highlights index 1.
                if (Engine.Input.LeftThumb.Y > 0 || Engine.Input.RightThumb.Y > 0 || Engine.Input.IsClicked(Buttons.DPadUp))
                {
                    MenuButtonIndex = 0;
                    Sounds.Play("Blip2");
                }
                if (Engine.Input.LeftThumb.Y < 0 || Engine.Input.RightThumb.Y < 0 || Engine.Input.IsClicked(Buttons.DPadDown))
                {
                    MenuButtonIndex = 1;
                    Sounds.Play("Blip2");
                }
                if (Engine.Input.IsClicked(Buttons.A))
                {
                    Sounds.Play("Blip3");
                    MenuButtons[MenuButtonIndex].OnSelect();
                }
                
				State = PlaySceneState.Complete;
                
				if(UI.Opacity < 1f)
					UI.Opacity += 0.05f;
				
				this.Camera.RotationY+=0.3f;
				// The highlighted button rises toward 0.8 opacity and the other toward 0.3, by
				// 0.05 per frame with clamping.
				for(int i = 0; i < 2; i++)
                {
                    if (i == MenuButtonIndex)
                    {
                        if (MenuButtons[i].Opacity < 0.8f)
                            MenuButtons[i].Opacity += 0.05f;

                        if (MenuButtons[i].Opacity > 0.8f)
                            MenuButtons[i].Opacity = 0.8f;
                    }
                    else
                    {

                        if (MenuButtons[i].Opacity < 0.3f)
                            MenuButtons[i].Opacity += 0.05f;

                        if (MenuButtons[i].Opacity > 0.3f)
                            MenuButtons[i].Opacity = 0.3f;
                    }
                }
				
				return;
			}
			
			
			// Start toggles only between Playing and Paused, so the intro cannot be paused.
			if(State == PlaySceneState.Paused || State == PlaySceneState.Playing)
			{
				if(Engine.Input.IsClicked(Buttons.Start))
				{
					if(State == PlaySceneState.Paused)
					{
						State = PlaySceneState.Playing;
						Engine.SetPresence(GamerPresenceMode.CampaignMode);
					} else if(State == PlaySceneState.Playing)
					{
						State = PlaySceneState.Paused;
                        Engine.SetPresence(GamerPresenceMode.Paused);

					}
				}
			}
			
            // Back opens the exit box from any state that reaches this point, including the intro.
            if (Engine.Input.IsClicked(Buttons.Back))
            {
                BeginQuickExit();
			}
			
			if(State == PlaySceneState.Intro)
			{
				// This loop brings zoom from 4 down in a single call. It takes about 253 steps of
				// 0.007 and ends near 2.229.
				while(cc.Zoom > 2.232)
				{
					cc.Zoom -= 0.007f;
				}
				
				// The step per call is 2.5 − clamp(0.7 × scene seconds, 0, 2.4). That gives 2.5
				// degrees at 0 s and 1.1 at 2 s, and from about 3.43 s on it stays at 0.1.
				if(cc.RotationY > 0)
				{
					float angle = (float)SceneTime.TotalSeconds * 0.7f;
					angle		= MathHelper.Clamp(angle, 0f, 2.4f);
					
					cc.RotationY -=2.5f - angle;
				}
				
				// Reaching 0 snaps the rotation to exactly 0, starts play and shows the level
				// title for 2 seconds.
				if(this.Camera.RotationY <= 0)
				{
					this.Camera.RotationY = 0;
					State = PlaySceneState.Playing;
					Messages.Show(Level.ProfileLevel.Title, TimeSpan.FromSeconds(2));
				}
				
				// Entities are updated here during the intro as well.
				this.Entities.Update(gameTime);
			}
			
			if(State != PlaySceneState.Playing)
				return;
			
            bool usethrust = Engine.Input.IsDown(Buttons.X);
            bool usebrake = Engine.Input.IsDown(Buttons.Y);
            bool d_forward = Engine.Input.LeftThumb.Y > 0 || Engine.Input.IsDown(Buttons.DPadUp);
            bool d_backward = Engine.Input.LeftThumb.Y < 0 || Engine.Input.IsDown(Buttons.DPadDown);
            bool d_rotateleft = Engine.Input.RightThumb.X < 0;
            bool d_rotateright = Engine.Input.RightThumb.X > 0;
            bool d_strafeleft = Engine.Input.LeftThumb.X < 0 || Engine.Input.IsDown(Buttons.DPadLeft);
            bool d_straferight = Engine.Input.LeftThumb.X > 0 || Engine.Input.IsDown(Buttons.DPadRight);
            bool nextweapon = Engine.Input.IsClicked(Buttons.B);

			// Rotation speed scales with the stick's deflection: full deflection gives 3 degrees
			// per call and half gives 1.5.
			float rotateSpeed = 3.0f;
			float strafeSpeed = 0.08f;
            
			float thumbX  = Engine.Input.RightThumb.X;
			if(thumbX != 0)
			{
				rotateSpeed *= (thumbX > 0 ? thumbX : -thumbX) / 1.0f;
			}

			// Strafe speed scales with the left stick in the same way. D-pad-only strafing keeps
			// the full 0.08, because the stick X is 0.
			float strafeX  = Engine.Input.LeftThumb.X;
			if(strafeX != 0)
			{
				strafeSpeed *= (strafeX > 0 ? strafeX : -strafeX) / 1.0f;
			}

			// B cycles weapons, except while the Gravik Pulsar is charging, when it plays Denied
			// instead.
			if(nextweapon)
			{
				if(PlayerShip.Weapons.SelectedWeapon is PlayerGravikPulsar && ((PlayerGravikPulsar)PlayerShip.Weapons.SelectedWeapon).Charging)
				{
					Sounds.Play("Denied");
				} else
				{
					PlayerShip.Weapons.NextWeapon();
					Sounds.Play("ChangeWeapon");
				}
			}

			// While MovementFrozen is above zero, movement input is ignored and the time counts
			// down, though rotation below still works. The message shows on the call where the
			// remaining ticks reach zero or below.
			if(MovementFrozen.TotalMilliseconds <= 0)
			{
                if (d_forward)
				{
                    // Forward and back move 0.04 directly and also add ±2 to yVel, which feeds the
                    // drift.
                    MovePlayerShip(ShipMovement.Forward, 0.04f, gameTime);
					yVel += 2f;				
				}
                if (d_backward)
				{
                    MovePlayerShip(ShipMovement.Backward, 0.04f, gameTime);
					yVel -= 2f;
				}		
                if (d_strafeleft)
				{
                    MovePlayerShip(ShipMovement.StrafeLeft, strafeSpeed, gameTime);
					// Strafing left adds 2 to xVel and right subtracts 2, matching the signs
					// UpdateDrift expects.
					xVel += 2f;
				}
                if (d_straferight)
				{
                    MovePlayerShip(ShipMovement.StrafeRight, strafeSpeed, gameTime);
					xVel -= 2f;
				}
			} else
			{
				this.MovementFrozen-=gameTime.ElapsedGameTime;
				if(this.MovementFrozen.Ticks <= 0)
				{
					Messages.Show("Power Restored", TimeSpan.FromSeconds(2), Color.Green*0.5f);
				}
			}
            if (d_rotateleft)
			{
                MovePlayerShip(ShipMovement.RotateLeft, rotateSpeed, gameTime);
			}
            if (d_rotateright)
			{
                MovePlayerShip(ShipMovement.RotateRight, rotateSpeed, gameTime);   
			}


            // While held, X lowers the camera zoom by 0.05 per frame and Y raises it.
            if (usethrust)
				cc.Zoom -= 0.05f;
            if (usebrake)
				cc.Zoom += 0.05f;
            
			// Drift runs after the direct moves, using the velocities built up this frame.
			UpdateDrift(gameTime);
		}

        IAsyncResult msgBoxRes;

        internal ShipMovement LastMovement;

        /// <summary>
        /// Sets the MessageBox state and opens an OK-only Guide box. ProcessShowMessage restores
        /// Playing once the box closes.
        /// </summary>
        public void BeginShowMessage(string title, string message)
        {
            State = PlaySceneState.MessageBox;
            msgBoxRes = Guide.BeginShowMessageBox(title, message, new List<string>(new string[] { "OK" }), 0, MessageBoxIcon.None, null, null);
        }
        /// <summary>
        /// Called on each Update while no exit box is pending. A completed box is ended and cleared
        /// so Update resumes.
        /// </summary>
        void ProcessShowMessage()
        {
            if ((State == PlaySceneState.MessageBox) && (msgBoxRes != null))
            {
                if (msgBoxRes.IsCompleted)
                {
                    State = PlaySceneState.Playing;
                    EndShowMessage(msgBoxRes);
                    msgBoxRes = null;
                }
            }
        }

		void EndShowMessage(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        IAsyncResult quickExitRes;

        /// <summary>
        /// Pauses and opens a two-button box: button 0 exits the level and button 1 resumes play.
        /// </summary>
        void BeginQuickExit()
        {
            State = PlaySceneState.Paused;
            quickExitRes = Guide.BeginShowMessageBox(
                    "Exit Level",
                    "Are you sure you wish to exit?",
                    new List<string>(new string[] { "Exit Level", "Keep Playing"}),
                    0, MessageBoxIcon.None, null, null);
        }

        /// <summary>
        /// A missing result, meaning no button was chosen, leaves the state Paused.
        /// </summary>
        void EndQuickExit(IAsyncResult result)
        {
            int? returnValue = Guide.EndShowMessageBox(result);
            if (returnValue.HasValue)
            {
                switch (returnValue.Value)
                {
                    case 0:
                        State = PlaySceneState.QuickExit;
                        break;
                    case 1:
                        State = PlaySceneState.Playing;
                        break;
                }
            }
            quickExitRes = null;
        }

        /// <summary>
        /// While this is above zero the ship cannot translate; UpdateInput counts it down.
        /// </summary>
        public TimeSpan MovementFrozen = TimeSpan.Zero;

        /// <summary>
        /// Clamping and decay give each move a fading tail. After holding forward, yVel sits at 10,
        /// which moves 0.05 per frame. It then drops by 0.2 each frame, so it takes about 50 frames
        /// to run down after release.
        /// </summary>
        void UpdateDrift(GameTime gameTime)
		{
            this.yVel = MathHelper.Clamp(yVel, -10f, 10f);
            this.xVel = MathHelper.Clamp(xVel, -10f, 10f);

            if (yVel > 0)
            {
                MovePlayerShip(ShipMovement.Forward, yVel / 200f, gameTime);
                yVel -= 0.2f;
            }

            if (yVel < 0)
            {
                MovePlayerShip(ShipMovement.Backward, (-yVel) / 200f, gameTime);
                yVel += 0.2f;
            }

            if (xVel > 0)
            {
                MovePlayerShip(ShipMovement.StrafeLeft, xVel / 200f, gameTime);
                xVel -= 0.2f;
            }
            if (xVel < 0)
            {
                MovePlayerShip(ShipMovement.StrafeRight, (-xVel) / 200f, gameTime);
                xVel += 0.2f;
            }
		}
		/// <summary>
		/// Called from MovePlayerShip on each qualifying move, with each call adding the frame's
		/// elapsed time. A trail is spawned once 200 ms have built up, and the sum is then reset.
		/// </summary>
		public void UpdateTrail(GameTime gameTime)
		{
            trailAccumulation += gameTime.ElapsedGameTime;
            // Check if accumulation is above limit
            if (trailAccumulation < TimeSpan.FromMilliseconds(200))
                return;
            // Reset accumulation value
            trailAccumulation = TimeSpan.Zero;
			// Adding 180 to the ship's rotation gives its backward direction. The trail starts 0.2
			// units that way and uses that direction.
			float    angle  = (PlayerShip.RotationY+180);
			Vector3  moveVector  = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(angle)));
            Vector3 pos = PlayerShip.Position + moveVector * 0.2f;
            Trails.ActivateSlot(ref pos, ref moveVector);
		}

        /// <summary>
        /// While the selected weapon is empty, "OUT OF AMMO" flashes for half a second every 2
        /// seconds.
        /// </summary>
        private void UpdateOutOfAmmo(GameTime gameTime)
        {
            if (PlayerShip.Weapons.SelectedWeapon.Ammo <= 0)
            {
                outOfAmmoWarning += gameTime.ElapsedGameTime;
                if (outOfAmmoWarning > TimeSpan.FromSeconds(2))
                {
                    outOfAmmoWarning = TimeSpan.Zero;
                    Messages.Show(outOfAmmoString, TimeSpan.FromSeconds(0.5), outOfAmmoColor);
                }
            }
           
        }
		/// <summary>
		/// Move directions come from the camera's rotation, not the ship's. Rotations change the
		/// heading and return at once. Other moves apply only when neither the level nor an enemy
		/// blocks them, and the camera, shader and pickup checks follow.
		/// </summary>
		internal void MovePlayerShip(ShipMovement type, float value, GameTime gameTime)
		{
            LastMovement = type;
            
			Vector3 viewVec   = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.ToRadians(this.Camera.RotationY)));
			Vector3 moveVec   = Vector3.Zero;

			switch(type)
			{
				case ShipMovement.Forward:
					moveVec        = viewVec * value;
					// Holding the left shoulder doubles forward and backward steps, but not
					// strafes.
					if(Engine.Input.IsDown(Buttons.LeftShoulder))
					{
						moveVec *= 2f;
					}
					break;
				case ShipMovement.Backward:
					Vector3 bViewVec = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(MathHelper.ToRadians(this.Camera.RotationY)));
					
					moveVec = bViewVec * value;
					if(Engine.Input.IsDown(Buttons.LeftShoulder))
					{
						moveVec*=2f;
					}
					break;
				case ShipMovement.StrafeLeft:
					// Strafe directions are the view vector turned by +90 or −90 degrees about Y.
					Vector3 sleftVec   = Vector3.Transform(viewVec, Matrix.CreateRotationY(MathHelper.ToRadians(90)));
					
					moveVec        = sleftVec * value;
					break;
				case ShipMovement.StrafeRight:
					Vector3 srightVec  = Vector3.Transform(viewVec, Matrix.CreateRotationY(MathHelper.ToRadians(-90)));

					moveVec        = srightVec * value;
					break;
				case ShipMovement.RotateLeft:
					// Rotating also sets the camera's rotation to the ship's, which keeps later
					// move vectors aligned with the ship. The early return skips the collision and
					// pickup checks, since the position is unchanged.
					PlayerShip.RotationY  += value;
					this.Camera.RotationY  = PlayerShip.RotationY;
					return;
				case ShipMovement.RotateRight:
					PlayerShip.RotationY  -= value;
					this.Camera.RotationY  = PlayerShip.RotationY;
					return;
			}

			Vector3 newPosition = PlayerShip.Position + moveVec;

			// A blocked move leaves the position untouched. Only steps above 0.01 leave a trail,
			// so a direct forward step of 0.04 does, but drift at yVel 1, giving 0.005, does not.
			if(!Level.TestCollision(ref newPosition, moveVec, true))
			{
				if(!HasPlayerCollidedWithEnemy(ref moveVec))
				{
					PlayerShip.Position += moveVec;
					if(value > 0.01f)
					{
						UpdateTrail(gameTime);
					}
				}
			}
			
			// The camera and shader follow the ship even when the move was blocked, and then
			// pickups are checked.
			this.Camera.Position  = PlayerShip.Position;
			DiagramModel.Shader.ShipPosition = PlayerShip.Position;
			TestCollidedWithPickup();
		}
		/// <summary>
		/// Scans every map pickup on each translation. A pickup is collected when it is not yet
		/// taken, can be picked up, and its bounds contain or touch the ship's position. It is
		/// marked taken before its effect is applied.
		/// </summary>
		void TestCollidedWithPickup()
		{
            for (int i = 0; i < Level.Model.Map.Pickups.Length; i++)
            {
                if (!Level.Model.Map.Pickups[i].HasPickedUp && Level.Model.Map.Pickups[i].CanPickup)
                {
                    if (Level.Model.Map.Pickups[i].Bounds.Contains(PlayerShip.Position) != ContainmentType.Disjoint)
                    {
                        ObvofenMapPickup pickup = Level.Model.Map.Pickups[i];

                        pickup.HasPickedUp = true;
                        Sounds.Play("GotKey");

                        switch (pickup.Type)
                        {
                            case ObvofenMapPickupType.HealthPickup:
                                // Adds 20 health capped at 100, so 90 health becomes 100.
                                PlayerShip.Health += 20;
                                if (PlayerShip.Health > 100)
                                {
                                    PlayerShip.Health = 100;
                                }
                                Messages.Show("+ 20 HP", TimeSpan.FromSeconds(1));
                                break;
                            case ObvofenMapPickupType.AmmoPickup:
                                // Adds 20% of the selected weapon's maximum, rounded, to that
                                // weapon only. For example, a maximum of 150 adds 30, and no cap
                                // is applied here.
                                int amount = Convert.ToInt32(PlayerShip.Weapons.SelectedWeapon.MaxAmmo * 0.200f);
                                PlayerShip.Weapons.SelectedWeapon.Ammo += amount;
                                Messages.Show("+ 20% Ammo", TimeSpan.FromSeconds(1));
                                break;
                            case ObvofenMapPickupType.OpenStar:
                                // Marks this level's star as held, and the message shows the
                                // profile's star count out of 30.
                                LevelProfile.HasStar = true;
                                Messages.Show(string.Format("{0} of 30 Stars Acquired", Engine.PlayerProfile.Stars), TimeSpan.FromSeconds(2));
                                break;
                            case ObvofenMapPickupType.PulseAmmo:
                                // In a level with a boss, the weapon is granted only after the
                                // boss is dead, but the pickup is still used up if it is touched
                                // earlier.
                                if (bossEntity == null || !bossEntity.IsAlive)
                                {
                                    // Each new weapon is selected by setting the last index in the
                                    // weapon list.
                                    PlayerShip.Weapons.Add(new PlayerRapidPulveriser(PlayerShip.Weapons, true), false);

                                    PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                    BeginShowMessage("New Weapon: Rapid Pulveriser", "You just picked up a new weapon! To switch between this and other weapons you find, press B on your gamepad.");
                                }
                                break;
                            case ObvofenMapPickupType.PlasmaAmmo:
                                if (bossEntity == null || !bossEntity.IsAlive)
                                {
                                    PlayerShip.Weapons.Add(new PlayerPlasmaCannon(PlayerShip.Weapons, true, true), false);

                                    PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                    Messages.Show("New Weapon: Plasma Cannon", TimeSpan.FromSeconds(3));
                                }
                                break;
                            case ObvofenMapPickupType.GravikAmmo:
                                if (bossEntity == null || !bossEntity.IsAlive)
                                {
                                    PlayerShip.Weapons.Add(new PlayerGravikPulsar(PlayerShip.Weapons, true), false);

                                    PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                    BeginShowMessage("New Weapon: Gravik Pulsar", "You just picked up the Gravik Pulsar weapon!\n\nThis is a single shot weapon that charges the longer you hold either trigger, charging increases spread and damage.");
                                }
                                break;
                            case ObvofenMapPickupType.BurnerAmmo:
                                if (bossEntity == null || !bossEntity.IsAlive)
                                {
                                    PlayerShip.Weapons.Add(new PlayerPlasmaBurner(PlayerShip.Weapons, true), false);

                                    PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                    Messages.Show("New Weapon: Plasma Burner", TimeSpan.FromSeconds(3));
                                }
                                break;
                            case ObvofenMapPickupType.ProxyAmmo:
                                if (bossEntity == null || !bossEntity.IsAlive)
                                {
                                    PlayerShip.Weapons.Add(new PlayerProxyWeapon(PlayerShip.Weapons, true), false);
                                    PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                    BeginShowMessage("New Weapon: Armed Proxy", "You just picked up the proximity mine weapon!\n\nPlace these mines in the path of enemies, beware though if you get too close once they are set, you'll recieve damage too!");
                                }
                                break;
                            case ObvofenMapPickupType.NovaBetty:
                                // Nova Betty, Warhead and Waver Charger are granted whether or not
                                // a boss is alive.
                                PlayerShip.Weapons.Add(new PlayerNovaBettyWeapon(PlayerShip.Weapons, true), false);
                                PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                Messages.Show("New Weapon: Nova Betty", TimeSpan.FromSeconds(3));
                                break;
                            case ObvofenMapPickupType.WarheadAmmo:
                                PlayerShip.Weapons.Add(new PlayerWarhead(PlayerShip.Weapons, true), false);

                                PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                Messages.Show("New Weapon: Warhead", TimeSpan.FromSeconds(3));
                                break;
                            case ObvofenMapPickupType.WaverCharger:
                                PlayerShip.Weapons.Add(new PlayerWaverCharger(PlayerShip.Weapons), false);
                                PlayerShip.Weapons.SelectedIndex = PlayerShip.Weapons.Count - 1;
                                BeginShowMessage("New Weapon: Armed Proxy", "You just picked up the waver charger EMP weapon!\n\nUse this weapon to disable enemies that are close by.");
                                break;
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Tests the ship's destination against enabled ships in the static collision list. The
		/// first hit calls its Bump action if set and blocks the move.
		/// </summary>
		bool HasPlayerCollidedWithEnemy(ref Vector3 moveVec)
		{
			// The sphere sits at the prospective position and uses the ship's current bounds
			// radius.
			ShipCollisionSphere.Center = PlayerShip.Position+moveVec;
			ShipCollisionSphere.Radius = PlayerShip.Bounds.Radius;
            foreach (ShipEntity colship in ProjectilePool.collisionShips)
            {
                if (colship.IsEnabled)
                {
                    // With no boss screen, every enabled ship counts. Otherwise the boss counts
                    // only after its screen has flashed, and a SkullSentry boss never counts while
                    // cloaking.
                    if (bossScreen == null || ((colship != bossScreen.Boss || bossScreen.HasFlashed) && !(colship == bossScreen.Boss && colship is SkullSentryEntity && ((SkullSentryEntity)colship).State == SkullSentryState.eCloaking)))
                    {
                        if (ShipCollisionSphere.Intersects(colship.Bounds))
                        {
                            if (colship.Bump != null)
                                colship.Bump();
                            return true;
                        }
                    }
                }
            }
			return false;
		}
		
		/// <summary>
		/// Draws nothing while unloading or disposed. The order is: level, sprites, projectiles,
		/// trails, animations, base entities, boss screen, HUD, UI, then the pause label. Any
		/// exception thrown while drawing is caught and dropped.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if(!SceneUnloading)
			{
				try
				{
                    if (IsDisposed)
                        return;
					Level.Draw(Matrix.Identity, this.Camera.ViewMatrix,	this.Camera.ProjectionMatrix);
                    SpriteEntity.DrawBatch(this);
                    Projectiles.Draw();
                    Trails.Draw(gameTime);
					Animations.Draw(this.Camera.ViewMatrix, this.Camera.ProjectionMatrix);
					base.Draw(gameTime);

                    if (bossScreen != null)
                    {
                        bossScreen.Draw(SpriteBatch);
                    }
					DrawHUD();
					UI.BeginDraw(gameTime);
					
                    // While paused before completion, the pause label blinks, toggling visibility
                    // every 300 ms of accumulated draw time.
                    if (State == PlaySceneState.Paused && !Rules.IsComplete)
                    {
                        PauseLabelAcc += gameTime.ElapsedGameTime;
                        if (PauseLabelAcc > TimeSpan.FromMilliseconds(300))
                        {
                            PauseLabelAcc = TimeSpan.Zero;
                            PauseLabel.IsVisible = !PauseLabel.IsVisible;
                        }

                        if (PauseLabel.IsVisible)
                        {
                            UI.SpriteBatch.Begin();
                            PauseLabel.Draw(gameTime, UI);
                            UI.SpriteBatch.End();
                        }
                    }
				} catch(Exception)  { }
			}
		}
		
		/// <summary>
		/// Disposes the raster state, animation and projectile pools and boss screen, and nulls
		/// each one so a second call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(HudRasterState != null)
				{
					HudRasterState.Dispose();
					HudRasterState = null;
				}

				if(Animations != null)
				{
					Animations.Dispose();
					Animations = null;
				}

				if(Projectiles != null)
				{
					Projectiles.Dispose();
					Projectiles = null;
				}
                if (bossScreen != null)
                {
                    bossScreen.Dispose();
                    bossScreen = null;
                }
			}
			
			base.Dispose(disposing);
		}




        /// <summary>
        /// Regaining focus sets the presence back to campaign play.
        /// </summary>
        public override void GotFocus(Scene previousScene)
        {
            base.GotFocus(previousScene);
            Engine.SetPresence(GamerPresenceMode.CampaignMode);
        }
	}
}
