// Stand-in for XNA 4's signed-in gamers (Xbox profiles). Nobody is signed in; a test's own call can
// sign a gamer in or out, which raises the SignedIn and SignedOut events.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        public static event EventHandler<SignedOutEventArgs> SignedOut;

        private SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Presence = new GamerPresence();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPresence Presence { get; private set; }

        internal static SignedInGamer SignIn(PlayerIndex playerIndex)
        {
            var gamer = new SignedInGamer(playerIndex);
            SignedInGamers.Set(playerIndex, gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        internal static void SignOut(PlayerIndex playerIndex)
        {
            var gamer = SignedInGamers[playerIndex];
            SignedInGamers.Set(playerIndex, null);
            if (gamer != null && SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    /// <summary>
    /// XNA's SignedInGamerCollection can also be counted and enumerated; this one can only look up
    /// a pad.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        private readonly Dictionary<PlayerIndex, SignedInGamer> gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        /// <summary>
        /// The gamer signed in on that pad, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                SignedInGamer gamer;
                return gamers.TryGetValue(index, out gamer) ? gamer : null;
            }
        }

        internal void Set(PlayerIndex index, SignedInGamer gamer)
        {
            gamers[index] = gamer;
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// A gamer's profile; the stand-in holds nothing to release.
    /// </summary>
    public sealed class GamerProfile : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
