using System;
using System.Linq;

namespace Obvofen
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Any argument containing "debug" in any letter case turns on debug mode, so "-Debug"
            // or "--debug-run" both count.
            var debug = args.Count(t => t.ToLowerInvariant().Contains("debug")) > 0;

            using (var game = new ObvofenGame(debug))
            {
                game.Run();
            }
        }
    }
}
