using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// Runs the game as Program.Main builds it on one thread of its own, which owns the GL
    /// context; tests hand it work and advance it frame by frame.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        public ObvofenGame Game { get; private set; }

        public GameHost()
        {
            thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            });
            thread.Start();
            Invoke(() =>
            {
                Game = new ObvofenGame(false);
                Game.RunOneFrame();
            });
        }

        public T Invoke<T>(Func<T> function)
        {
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

        public void Dispose()
        {
            Invoke(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
