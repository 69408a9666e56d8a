/*
 * Holds the game-wide services as static state and drives each frame. Initialize must run first:
 * it records the main thread, graphics device, shared content, scene and input managers, music,
 * storage and a fixed 1920x1080 offscreen target. LoadContent then queues the opening scenes and
 * builds the player profile. Each frame, Update advances input, music, scenes and storage in that
 * order, and Draw renders every scene into the offscreen target before stretching it onto the
 * screen. The gamer region ties a signed-in gamer to the active controller and sends the player
 * back to controller selection when that gamer signs out during play.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core.Managers;
using Obvofen.Core.Factories.Scenes;
using TalreNo;

namespace Obvofen.Core
{
    public static class Engine
    {
        public static Game Game { get; private set; }
        public static GraphicsDevice Device { get; private set; }
        public static GraphicsDeviceManager DeviceManager { get; private set; }
        public static IServiceProvider Services { get; private set; }
        public static ContentManager SharedContent { get; private set; }
        public static InputManager Input { get; private set; }
        public static RenderTarget2D BackBuffer { get; private set; }
        public static SceneManager Scenes { get; private set; }
        public static bool IsPaused { get; set; }
        public static bool PreferTitleSafeArea { get; set; }

        public static ObvofenSettings Settings { get; private set; }
        public static MusicManager Music { get; private set; }

        public static LoadingManager LoadingScreen { get; private set; }

        /// <summary>
        /// Created by LoadContent, so it is unset until then; BrainBotEntity reads HasProxy from
        /// it.
        /// </summary>
        public static PlayerProfile PlayerProfile { get; set; }

        public static Random Randomizer { get; set; }

        public static SpriteBatch SharedSpriteBatch { get; private set; }

        public static StorageManager Storage { get; private set; }

        /// <summary>
        /// Set to the calling thread by Initialize and cleared by UnloadContent.
        /// </summary>
        public static Thread MainThread { get; private set; }


        /// <summary>
        /// Screen rectangle that the offscreen target is stretched into. It is read from the
        /// viewport once in Initialize, after ChangeResolution has applied its changes.
        /// </summary>
        static Rectangle RealDrawBounds;

        #region Gamer information

        public static bool IsTrial
        {
            get { return Guide.IsTrialMode; }
        }
        /// <summary>
        /// Null when play started from a bare controller index or before any gamer was chosen;
        /// SetPresence relies on this.
        /// </summary>
        public static SignedInGamer XboxGamer { get; private set; }
        public static GamerProfile XboxProfile { get; private set; }

        /// <summary>
        /// Binds input to a controller with no signed-in gamer and clears any stored gamer and
        /// profile. It is ignored unless SelectControllerScene is current, so calls made from other
        /// scenes do nothing.
        /// </summary>
        public static void InitializeGamer(PlayerIndex trialIndex)
        {
            if (!(Scenes.CurrentScene is SelectControllerScene)) return;
            XboxGamer = null;
            XboxProfile = null;
            Input.SetCurrentPlayerIndex(trialIndex);
        }

        /// <summary>
        /// Binds input to the gamer's controller and subscribes to sign-out. Like the index
        /// overload, it acts only while SelectControllerScene is current, and it adds the
        /// subscription on every accepted call.
        /// </summary>
        public static void InitializeGamer(SignedInGamer gamer)
        {
            if (!(Scenes.CurrentScene is SelectControllerScene)) return;
            XboxGamer = gamer;
            XboxProfile = null;
            Input.SetCurrentPlayerIndex(gamer.PlayerIndex);

            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Ignores sign-outs from other controllers and every sign-out in trial mode.
        /// </summary>
        static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            if (e.Gamer.PlayerIndex != Input.CurrentPlayerIndex) return;
            if (Guide.IsTrialMode) return;

            // It'll probably cause weird glitches if we sign out in certain scenes, so I detail the scenes
            // here that they can sign out in.
            if (Scenes.CurrentScene is PlayScene ||
                Scenes.CurrentScene is MainMenuScene ||
                Scenes.CurrentScene is RosterMenuScene ||
                Scenes.CurrentScene is ControlSetupScene ||
                Scenes.CurrentScene is MontageScene ||
                Scenes.CurrentScene is StatisticsScene ||
                Scenes.CurrentScene is EndGameScene)
            {
                // Unsubscribes before switching scenes; a new subscription is made only when
                // InitializeGamer is called again with a gamer.
                SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
                // Captured before Add, so the scene that was showing is the one removed, not the
                // new SelectControllerScene.
                Scene current = Scenes.CurrentScene;
                Scenes.Add(new SelectControllerScene(
                    "Sorry but Obvofen requires you to keep signed in when playing.",
                    "Signed Out", true), true);
                Scenes.Remove(current);

            }
        }
        #endregion

        /// <summary>
        /// Expects the service provider to hold a GraphicsDeviceManager. Update, Draw, LoadContent
        /// and ChangeResolution all depend on what is assigned here.
        /// </summary>
        public static void Initialize(IServiceProvider services, Game game)
        {
            MainThread = Thread.CurrentThread;
            Game = game;
            Services = services;
            DeviceManager = services.GetService(typeof(GraphicsDeviceManager)) as GraphicsDeviceManager;
            Device = DeviceManager.GraphicsDevice;
            SharedContent = new ContentManager(services, "Content");
            Scenes = new SceneManager();
            IsPaused = false;
            Input = new InputManager();

            // Has to come after DeviceManager is assigned, since ChangeResolution returns early
            // while it is null.
            ChangeResolution(1920, 1080);

            // Scenes always render at 1920x1080 with a depth buffer and no multisampling, since
            // MonoGame 3.8.3 on OpenGL draws a multisampled target that has depth as plain black.
            // The result is then scaled to the real viewport.
            BackBuffer = new RenderTarget2D(Device, 1920, 1080, true, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.DiscardContents);
            RealDrawBounds = Device.Viewport.Bounds;

            Music = new MusicManager(
                "Obvofen_Dead_Bot",
                "Obvofen_Doors_Shorter",
                "Obvofen_Morph",
                "Obvofen_Racket",
                "Obvofen_Adeamus",
                "Obvofen_Elephant",
                "Obvofen_Doors_Full");

            LoadingScreen = new LoadingManager();
            Randomizer = new Random();

            SharedSpriteBatch = new SpriteBatch(Device);
            Storage = new StorageManager();
        }

        /// <summary>
        /// Must follow Initialize, because it adds to the SceneManager created there. Scenes are
        /// added in a fixed order: logo, intro, controller selection, then control setup.
        /// </summary>
        public static void LoadContent()
        {
            Settings = new ObvofenSettings();
            Scenes.Add(new LogoScene("LogoScene"), false);
            Scenes.Add(new EldelinIntroScene("eldelin_intro"), true);
            Scenes.Add(new SelectControllerScene(), false);
            Scenes.Add(new ControlSetupScene(), false);

            PlayerProfile = PlayerProfile.Create();
        }

        /// <summary>
        /// Stops music and clears scenes before unloading shared content and disposing storage,
        /// then drops the gamer and disposes any stored profile.
        /// </summary>
        public static void UnloadContent()
        {
            MainThread = null;
            Music.Stop();
            Scenes.Clear();
            SharedContent.Unload();
            Storage.Dispose();
            if (XboxGamer != null)
                XboxGamer = null;
            if (XboxProfile != null)
            {
                XboxProfile.Dispose();
                XboxProfile = null;
            }
        }

        /// <summary>
        /// Input updates ahead of the scenes, so scene logic in the same call works on the input
        /// gathered this frame.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            Input.Update(gameTime);
            Music.Update();
            Scenes.Update(gameTime);
            Storage.Update(gameTime);
        }

        /// <summary>
        /// Runs in two passes. Scenes first draw into the cleared 1920x1080 BackBuffer; then the
        /// screen is cleared and the whole target is drawn over RealDrawBounds with a white tint,
        /// which scales it to the window.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            Device.SetRenderTarget(BackBuffer);
            Device.Clear(Color.Black);
            Scenes.Draw(gameTime);
            Device.SetRenderTarget(null);

            Device.Clear(Color.Black);
            Device.BlendState = BlendState.Additive;
            SharedSpriteBatch.Begin();
            SharedSpriteBatch.Draw(BackBuffer, RealDrawBounds, Color.White);
            SharedSpriteBatch.End();
        }

        /// <summary>
        /// Does nothing before Initialize sets DeviceManager. The multisampling set here applies to
        /// the window's back buffer, not to the offscreen BackBuffer, which is created with zero
        /// samples.
        /// </summary>
        public static void ChangeResolution(int width, int height)
        {
            if (DeviceManager == null) return;

            DeviceManager.PreferredBackBufferWidth = width;
            DeviceManager.PreferredBackBufferHeight = height;
            DeviceManager.PreferMultiSampling = true;
            DeviceManager.ApplyChanges();
        }

        /// <summary>
        /// Does nothing without a signed-in gamer, for example after the index-only InitializeGamer
        /// overload.
        /// </summary>
        public static void SetPresence(GamerPresenceMode mode)
        {
            if (XboxGamer != null)
                XboxGamer.Presence.PresenceMode = mode;
        }
    }
}
