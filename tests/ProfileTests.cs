/*
 * Checks PlayerProfile's text format and the counts derived from its levels. Reading a profile
 * also writes Engine.Settings and Engine.Input, so those steps run in host.Invoke. The settings
 * the test expects are set or spoiled around those steps. Read feeds a string to DeserializeFrom
 * as UTF-8 bytes. The trial test instead points XNA_STORAGE_ROOT at a new folder to see whether
 * Save writes anything.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Obvofen.Core;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// The rules the saved profile rests on. Reading a profile sets the game's settings, so these
    /// run beside the game.
    /// </summary>
    [Collection("Game")]
    public class ProfileTests
    {
        private readonly GameHost host;

        public ProfileTests(GameHost host)
        {
            this.host = host;
            // Each test gets its own instance and so a restarted game before it touches the shared
            // settings.
            host.Restart();
        }

        private static PlayerProfile Read(string text)
        {
            return PlayerProfile.DeserializeFrom(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void ProfileTextRoundTrips()
        {
            var profile = new PlayerProfile();
            profile.Levels.Add(new PlayerProfileLevel("Level 1", "NewLevels/Level01", true, true)
            {
                StatEnemiesKilled = 3, StatTimeTaken = TimeSpan.FromSeconds(42), StatTotalEnemies = 5
            });
            profile.Levels.Add(new PlayerProfileLevel("Level 2", "NewLevels/Level02", false, false));
            // These settings are written into the stream with the levels; they are spoiled below,
            // so only the read can bring them back.
            host.Invoke(() =>
            {
                Engine.Settings.SoundVolume = 0.35f;
                Engine.Settings.MusicVolume = 0.6f;
                Engine.Input.IsVibrationEnabled = false;
            });
            var stream = new MemoryStream();
            host.Invoke(() => profile.SerializeTo(stream));

            host.Invoke(() =>
            {
                Engine.Settings.SoundVolume = Engine.Settings.MusicVolume = 0.2f;
                Engine.Input.IsVibrationEnabled = true;
            });
            // The stream's bytes go back through text and the same Read helper an old profile
            // string uses.
            var read = host.Invoke(() => Read(Encoding.UTF8.GetString(stream.ToArray())));

            Assert.Equal(0.35f, Engine.Settings.SoundVolume, 3);
            Assert.Equal(0.6f, Engine.Settings.MusicVolume, 3);
            Assert.False(Engine.Input.IsVibrationEnabled);
            // Levels are compared field by field and in order, the first level's stats included.
            Assert.Equal(
                profile.Levels.Select(l => (l.Title, l.LevelName, l.IsComplete, l.HasStar, l.StatEnemiesKilled, l.StatTimeTaken, l.StatTotalEnemies)),
                read.Levels.Select(l => (l.Title, l.LevelName, l.IsComplete, l.HasStar, l.StatEnemiesKilled, l.StatTimeTaken, l.StatTotalEnemies)));
        }

        [Fact]
        public void OldProfilesReadWithTheirDefaults()
        {
            var read = host.Invoke(() =>
            {
                Engine.Settings.SoundVolume = 0.2f;
                // Old settings lines held fractions: they are skipped; a record may stop after
                // its third field.
                var profile = Read("S:0.5\r\nM:40\r\nLevel 1,NewLevels/Level01,1\r\n");
                // S:0.5 is skipped, so the 0.2 set beforehand stands; M:40 is a whole number read
                // as 40 / 100 = 0.4.
                Assert.Equal(0.2f, Engine.Settings.SoundVolume, 3);
                Assert.Equal(0.4f, Engine.Settings.MusicVolume, 3);
                return profile;
            });
            var level = Assert.Single(read.Levels);
            // The third field, 1, gives IsComplete true; the missing star and stats fall back to
            // false, zero and TimeSpan.Zero.
            Assert.Equal((true, false, 0, TimeSpan.Zero), (level.IsComplete, level.HasStar, level.StatEnemiesKilled, level.StatTimeTaken));
        }

        [Fact]
        public void TrialSavesNothing()
        {
            // A new Guid in the name means the folder cannot exist before the test, so its absence
            // afterwards shows nothing was written.
            var storage = Path.Combine(Path.GetTempPath(), "obvofen-trial-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storage);
            try
            {
                host.Invoke(() => Engine.PlayerProfile.Save());
                // Ten frames pass before checking, so a save carried out over later frames would
                // still be caught.
                host.Frames(10);
                Assert.True(Engine.IsTrial);
                // The profile still reports itself saved even though the trial wrote nothing.
                Assert.True(Engine.PlayerProfile.IsSaved);
                Assert.False(Directory.Exists(storage));
            }
            finally
            {
                // Cleared in finally, so even a failed assertion leaves later tests on the normal
                // storage root.
                Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
            }
        }

        [Fact]
        public void StarsCountAndWeaponsUnlockByLevel()
        {
            var profile = new PlayerProfile();
            for (int i = 0; i < 30; i++)
                profile.Levels.Add(new PlayerProfileLevel("Level " + (i + 1), "", false, true));
            // Thirty starred levels give 30 stars and the Warhead; dropping one star to 29 takes
            // the Warhead away.
            Assert.Equal(30, profile.Stars);
            Assert.True(profile.HasWarhead);
            profile.Levels[0].HasStar = false;
            Assert.Equal(29, profile.Stars);
            Assert.False(profile.HasWarhead);

            Func<bool>[] unlocks =
            {
                () => profile.HasRapidPulveriser, () => profile.HasPlasmaCannon, () => profile.HasGravikPulsar,
                () => profile.HasPlasmaBurner, () => profile.HasProxy, () => profile.HasNovaBetty, () => profile.HasWaverCharger
            };
            // One level index per unlock, in the same order; each weapon is checked false before
            // its level is completed, so it cannot come from any level completed earlier in the
            // list.
            var levels = new[] { 3, 7, 11, 15, 19, 23, 26 };
            for (int i = 0; i < unlocks.Length; i++)
            {
                Assert.False(unlocks[i]());
                profile.Levels[levels[i]].IsComplete = true;
                Assert.True(unlocks[i]());
            }
        }
    }
}
