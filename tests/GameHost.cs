using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Obvofen.Core.Factories.Scenes;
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

        public PlayScene Play
        {
            get { return (PlayScene)Scene; }
        }

        /// <summary>
        /// Flies the ship straight at a point of the map with the left stick, whatever its
        /// heading, until it gets there or the play stops.
        /// </summary>
        public void FlyTo(float x, float z)
        {
            Invoke(() =>
            {
                var ship = Play.PlayerShip;
                for (int i = 0; i < 600 && Play.State == PlayScene.PlaySceneState.Playing && Vector2.Distance(new Vector2(ship.Position.X, ship.Position.Z), new Vector2(x, z)) > 0.3f; i++)
                {
                    var heading = MathHelper.ToRadians(ship.RotationY);
                    var toTarget = new Vector3(x, 0, z) - ship.Position;
                    float ahead = Vector3.Dot(toTarget, new Vector3((float)-Math.Sin(heading), 0, (float)-Math.Cos(heading)));
                    float right = Vector3.Dot(toTarget, new Vector3((float)Math.Cos(heading), 0, (float)-Math.Sin(heading)));
                    Pad.SetSticks(new Vector2(MathHelper.Clamp(right * 3, -1, 1), ahead > 0.1f ? 1 : ahead < -0.1f ? -1 : 0), Vector2.Zero, 0, 0);
                    Game.RunOneFrame();
                }
                Pad.Release();
            });
        }

        /// <summary>
        /// Turns the ship with the right stick until it heads the given way (degrees, 0 is -Z).
        /// </summary>
        public void TurnTo(float degrees)
        {
            Invoke(() =>
            {
                var ship = Play.PlayerShip;
                for (int i = 0; i < 600; i++)
                {
                    float error = MathHelper.WrapAngle(MathHelper.ToRadians(degrees - ship.RotationY));
                    if (Math.Abs(error) < MathHelper.ToRadians(3))
                        break;
                    // Pushing right turns clockwise, lowering the heading; the push stays clear of
                    // the stick's dead zone.
                    Pad.SetSticks(Vector2.Zero, new Vector2(-Math.Sign(error) * MathHelper.Clamp(Math.Abs(error), 0.4f, 1), 0), 0, 0);
                    Game.RunOneFrame();
                }
                Pad.Release();
            });
        }

        /// <summary>
        /// Starts a level the way the level select does, and waits for its intro to end.
        /// </summary>
        public void StartLevel(int index)
        {
            Invoke(() =>
            {
                RuleSet.CreateInstance(RuleSetType.SingleCampaign);
                Engine.Scenes.Add(new PlayScene(Engine.PlayerProfile.Levels[index]), true);
            });
            RunUntil(() => Engine.Scenes.CurrentScene is PlayScene && Play.State == PlayScene.PlaySceneState.Playing);
        }

        /// <summary>
        /// Plays a level to its end: the ship is put on the finish, and "Next Level >" is
        /// chosen on the stage complete panel.
        /// </summary>
        public void FinishLevel(int index)
        {
            StartLevel(index);
            Invoke(() => Play.PlayerShip.Position = Play.Level.Model.Map.FinishPoint.Center);
            RunUntil(() => Play.State == PlayScene.PlaySceneState.Complete);
            Press(Buttons.DPadUp);
            Press(Buttons.A);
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
