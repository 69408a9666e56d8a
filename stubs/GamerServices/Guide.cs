// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices.Guide (the Xbox Guide: trial licence,
// marketplace, sign-in and message boxes). It shows nothing; it answers trial (unpaid) always.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Only a test's own call sets this; nothing the game runs can.
        /// </summary>
        internal static bool Purchased { get; set; }

        /// <summary>
        /// True unless the game was bought, and always while trial mode is simulated.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode || !Purchased; }
        }

        /// <summary>
        /// Forces IsTrialMode to answer trial.
        /// </summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// The stand-in never shows an overlay.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace here: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Shows no sign-in panes; nobody signs in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Shows nothing and completes at once with the focus button chosen.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return CompletedResult.Begin((int?)focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return CompletedResult.End<int?>(result);
        }
    }
}
