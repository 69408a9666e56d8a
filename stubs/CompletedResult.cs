// Stand-in helper: the completed IAsyncResult that the XNA 4 Begin/End stand-ins hand back.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// An asynchronous operation that finished when it began; Value holds what End returns.
    /// </summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        private readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        public CompletedResult(object value, object state)
        {
            Value = value;
            AsyncState = state;
        }

        public object Value { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }

        public bool CompletedSynchronously { get { return true; } }

        public bool IsCompleted { get { return true; } }

        /// <summary>
        /// Completes at once: the callback runs before the result is returned.
        /// </summary>
        public static IAsyncResult Begin(object value, AsyncCallback callback, object state)
        {
            var result = new CompletedResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static T End<T>(IAsyncResult result)
        {
            return (T)((CompletedResult)result).Value;
        }
    }
}
