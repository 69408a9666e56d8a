using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// Runs the game as Program.Main builds it on one thread of its own, which owns the GL
    /// context; tests hand it work and advance it frame by frame. The game keeps device and
    /// shader state in statics, so one game serves every test of the "Game" collection.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        // MonoGame binds itself to the thread that made the first game, so every game runs there.
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static readonly Thread thread = new Thread(() =>
        {
            foreach (var action in work.GetConsumingEnumerable())
                action();
        }) { IsBackground = true };

        static GameHost()
        {
            thread.Start();
        }

        public ObvofenGame Game { get; private set; }

        public GameHost()
        {
            Invoke(() =>
            {
                Game = new ObvofenGame(false);
                Game.RunOneFrame();
            });
        }

        public T Invoke<T>(Func<T> function)
        {
            if (Thread.CurrentThread == thread)
                return function();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke(() => { action(); return 0; });
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given number of frames.
        /// </summary>
        public void RunUntil(Func<bool> condition, int maxFrames = 2000)
        {
            Invoke(() =>
            {
                for (int i = 0; i < maxFrames && !condition(); i++)
                    Game.RunOneFrame();
                Assert.True(condition(), "the game did not get there in " + maxFrames + " frames");
            });
        }

        public VirtualGamePad Pad
        {
            get { return Game.Components.OfType<VirtualGamePad>().Single(); }
        }

        public Scene Scene
        {
            get { return Invoke(() => Engine.Scenes.CurrentScene); }
        }

        public void Frames(int count)
        {
            Invoke(() =>
            {
                for (int i = 0; i < count; i++)
                    Game.RunOneFrame();
            });
        }

        /// <summary>
        /// Presses and releases a pad button; the game sees the click as the button comes up.
        /// </summary>
        public void Press(Buttons button)
        {
            Invoke(() =>
            {
                Pad.SetButton(button, true);
                Frames(3);
                Pad.SetButton(button, false);
                Frames(3);
            });
        }

        /// <summary>
        /// Waits for the named scene to come up and take input.
        /// </summary>
        public void WaitForScene(string name, int maxFrames = 2000)
        {
            RunUntil(() => Engine.Scenes.CurrentScene != null && Engine.Scenes.CurrentScene.Name == name &&
                Engine.Scenes.CurrentScene.SceneTime > TimeSpan.FromSeconds(0.6), maxFrames);
        }

        /// <summary>
        /// Starts the game's flow again from the intro, with a fresh profile and settings, as
        /// Engine.LoadContent sets them up.
        /// </summary>
        public void Restart()
        {
            Invoke(() =>
            {
                Pad.Release();
                Engine.Scenes.Clear();
                Engine.LoadContent();
            });
        }

        /// <summary>
        /// From the start: skips the intro and the logo and presses Start.
        /// </summary>
        public void StartToMainMenu()
        {
            WaitForScene("eldelin_intro");
            Press(Buttons.A);
            WaitForScene("LogoScene");
            Press(Buttons.A);
            WaitForScene("SelectController");
            Press(Buttons.Start);
            WaitForScene("MainMenu");
        }

        public void Dispose()
        {
            Invoke(() => Game.Dispose());
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
