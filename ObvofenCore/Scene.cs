/*
 * An abstract base for scenes that owns each scene's resources: a content manager rooted at the
 * engine's shared content directory, a sprite batch, a sound manager, UI and message boxes, and an
 * entity manager for play scenes only. Content loads lazily on the first GotFocus, which can first
 * draw and present a single loading-screen frame, and the scene's music is handed to the engine on
 * every focus gain. Update and Draw run entities, then UI, then messages, and do nothing once the
 * scene is disposed. Dispose releases content, the sprite batch and sounds and clears those
 * references.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Core.Managers;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework.Storage;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Cameras;

namespace Obvofen.Core
{
    public abstract class Scene : IDisposable
    {
        public Camera Camera;
        public MessageBoxManager Messages;
        public List<string> MusicTracks;
        public int MusicTrackIndex;

        public string Name { get; private set; }
        public bool UseLoadingScreen { get; set; }
        public ContentManager Content { get; private set; }
        public bool IsContentLoaded { get; private set; }
        public bool IsContentLoading { get; private set; }
        public bool DisableLoadingImage { get; set; }
        public EntityManager Entities { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public TimeSpan SceneTime { get; private set; }
        public AdvancedSoundManager Sounds { get; private set; }
        public UserInterface UI { get; private set; }
        public bool IsDisposed { get; private set; }
        public bool SceneUnloading { get; set; }

        /// <summary>
        /// Replaces the sound manager with one built for the given names; the constructor calls it
        /// with no names so Sounds starts out non-null.
        /// </summary>
        public void LoadSounds(params string[] sounds)
        {
            Sounds = new AdvancedSoundManager(this, sounds);
        }

        public Scene(string name)
        {
            SceneUnloading = false;
            Name = name;
            DisableLoadingImage = false;
            Content = new ContentManager(Engine.Services, Engine.SharedContent.RootDirectory);
            Camera = new PlayCamera(Vector3.Zero);
            // Only PlayScene instances get an entity manager; for every other scene Entities stays
            // null, which is why Update and Draw check it.
            if (this is PlayScene) Entities = new EntityManager(this as PlayScene);
            SpriteBatch = new SpriteBatch(Engine.Device);
            LoadSounds();
            UI = new UserInterface(Engine.Services, Engine.PreferTitleSafeArea);
            MusicTracks = new List<string>();
            Messages = new MessageBoxManager(this);
        }

        public virtual void LoadContent()
        {
            this.IsContentLoaded = true;
        }

        public virtual void UnloadContent()
        {
            SceneUnloading = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (!IsDisposed)
            {
                // While the engine's music is waiting to start and the game controls the media
                // player, the whole update is skipped, so SceneTime does not advance during that
                // wait.
                if (Engine.Music.WaitingForPlay && MediaPlayer.GameHasControl) return;
                SceneTime += gameTime.ElapsedGameTime;
                if (Entities != null) Entities.Update(gameTime);
                UI.BeginUpdate(gameTime);
                Messages.Update(gameTime);
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            if (!IsDisposed)
            {
                if (Entities != null) Entities.Draw(gameTime);
                UI.BeginDraw(gameTime);
                Messages.Draw(gameTime);
            }
        }

        public virtual void GotFocus(Scene previousScene)
        {
            // Content loads once: the loaded flag stops a reload on later focus gains, and the
            // loading flag blocks a nested call made while LoadContent is still running.
            if (!this.IsContentLoaded && !this.IsContentLoading)
            {
                this.IsContentLoading = true;
                Engine.Device.Clear(Color.Black);
                if (UseLoadingScreen)
                {
                    Engine.LoadingScreen.DisableLoadingImage = DisableLoadingImage;
                    if (!(this is EldelinIntroScene)) Engine.LoadingScreen.SetModel(this.LoadingModel);
                    // The loading screen gets one update and one draw with a fixed 10 ms elapsed
                    // time and is presented straight away, so a frame is on screen before the
                    // blocking LoadContent call.
                    Engine.LoadingScreen.Update(new GameTime(SceneTime, TimeSpan.FromMilliseconds(10)));
                    Engine.LoadingScreen.Draw(new GameTime(SceneTime, TimeSpan.FromMilliseconds(10)));
                    Engine.Device.Present();
                }
                this.LoadContent();
                this.IsContentLoading = false;
                this.IsContentLoaded = true;
            }
            // Runs on every focus gain, including when content was already loaded earlier.
            Engine.Music.LoadScene(this);
        }

        public virtual void LostFocus(Scene nextScene)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resources are released only on the disposing path; each reference is set to null
        /// afterwards, so a second call skips what was already released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Content != null)
                {
                    Content.Dispose();
                    Content = null;
                }
                if (SpriteBatch != null)
                {
                    SpriteBatch.Dispose();
                    SpriteBatch = null;
                }
                if (Sounds != null)
                {
                    Sounds.Dispose();
                    Sounds = null;
                }
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Passed to the loading screen in GotFocus when UseLoadingScreen is set, so it must be
        /// assigned before the scene first gains focus.
        /// </summary>
        public string LoadingModel { get; set; }
    }
}
