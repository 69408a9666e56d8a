/*
 * Holds the player's per-level progress and converts it, together with the sound, music and
 * vibration settings, to and from a line-based text format. A fresh profile lists every level path
 * with its map's name. Saving goes through Engine.Storage with a callback that marks the profile
 * saved or, on failure, swaps in an error screen. Weapon unlocks depend on the completion of
 * levels at fixed positions, so the order of the level list matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Obvofen.Core.Factories.Scenes;
using TalreNo.Modelling;

namespace Obvofen.Core
{
    public sealed class PlayerProfile
    {
        public Boolean IsSaved { get; private set; }
        public List<PlayerProfileLevel> Levels { get; set; }

        public Int32 Stars
        {
            get
            {
                return Levels.Count((t) => { return t.HasStar; });
            }
        }

        public PlayerProfile()
        {
            Levels = new List<PlayerProfileLevel>();
            IsSaved = false;
        }

        public static PlayerProfile Create()
        {
            PlayerProfile profile = new PlayerProfile();

            // Each level asset is loaded only to read its map's name for the Title. Every level
            // starts incomplete and without a star.
            String[] levels = ObvofenLevel.GetLevelPaths();

            foreach (String asset in levels)
            {
                ObvofenMapModel model = Engine.SharedContent.Load<ObvofenMapModel>(asset);
                String title = model.Map.Name;
                profile.Levels.Add(new PlayerProfileLevel(title, asset, false, false));
            }

            return profile;
        }

        public void Save()
        {
            // Saving doesn't work on trial mode
            if (Engine.IsTrial)
            {
                // Trial play is marked saved without writing anything.
                this.IsSaved = true;
                return;
            }

            // Saved is passed as the completion handler and removes itself from Engine.Storage
            // when it runs.
            Engine.Storage.TrySave(this, Saved);
        }

        private void Saved(Managers.StorageTask t)
        {
            Engine.Storage.ClearHandlers(Saved);

            if (t.Success)
            {
                this.IsSaved = true;
            }
            else
            {
                // On failure the current scene is flagged as unloading, and the error scene is
                // added and selected. Only then is the old scene removed, which unloads and
                // disposes it.
                Scene curScene = Engine.Scenes.CurrentScene;
                curScene.SceneUnloading = true;
                Engine.Scenes.Add(new SelectControllerScene("Obvofen encountered an error while trying to save to the device you chose when launching the game.", "Error", true), true);
                Engine.Scenes.Remove(curScene);
            }
        }

        /// <summary>
        /// Rebuilds the level list in place like Create, dropping all progress and stats; settings
        /// are untouched.
        /// </summary>
        internal void Reset()
        {
            Levels = new List<PlayerProfileLevel>();
            IsSaved = false;

            String[] levels = ObvofenLevel.GetLevelPaths();

            foreach (String asset in levels)
            {
                ObvofenMapModel model = Engine.SharedContent.Load<ObvofenMapModel>(asset);
                String title = model.Map.Name;
                Levels.Add(new PlayerProfileLevel(title, asset, false, false));
            }

            return;
        }

        public void SerializeTo(Stream stream)
        {
            // Disposing the writer flushes it and also closes the stream passed in.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                // Save the settings
                writer.WriteLine("S:{0}", Convert.ToInt32(Math.Round(Engine.Settings.SoundVolume * 100, 0)));
                writer.WriteLine("M:{0}", Convert.ToInt32(Math.Round(Engine.Settings.MusicVolume * 100, 0)));
                writer.WriteLine("V:{0}", Engine.Input.IsVibrationEnabled ? "1" : "0");

                if (Levels.Count > 0)
                {
                    // Each level record has seven comma-separated fields: title, level name,
                    // complete and star flags as 1 or 0, enemies killed, time taken in ticks, and
                    // total enemies. The extra newline leaves a blank line after each record,
                    // which the reader drops. Titles and names must not contain commas, because
                    // reading splits on them.
                    for (Int32 i = 0; i < Levels.Count; i++)
                        writer.WriteLine(String.Format("{0},{1},{2},{3},{4},{5},{6}\n",
                            Levels[i].Title,
                            Levels[i].LevelName,
                            Levels[i].IsComplete ? "1" : "0",
                            Levels[i].HasStar ? "1" : "0",
                            Levels[i].StatEnemiesKilled,
                            Levels[i].StatTimeTaken.Ticks,
                            Levels[i].StatTotalEnemies
                            ));
                }
            }
        }

        public static PlayerProfile DeserializeFrom(Stream stream)
        {
            PlayerProfile profile = new PlayerProfile();


            using (StreamReader reader = new StreamReader(stream))
            {
                // Splitting on CR and LF with empty entries removed ignores blank lines and
                // handles either line ending.
                String[] lines = reader.ReadToEnd().Split(new Char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (String line in lines)
                {
                    if (line.StartsWith("S:"))
                    {
                        // Backwards-compatible
                        if (!line.Contains("."))
                        {
                            // S:76 gives 0.76. A value containing a point never reaches here and
                            // leaves the current setting unchanged.
                            Engine.Settings.SoundVolume = (Int32.Parse(line.Substring(2)) * 0.01f);
                            if (Engine.Settings.SoundVolume == 0.999999f) Engine.Settings.SoundVolume = 1.0f;
                        }
                    }
                    else
                    if (line.StartsWith("M:"))
                    {
                        if (!line.Contains("."))
                        {
                            Engine.Settings.MusicVolume = (Int32.Parse(line.Substring(2)) * 0.01f);
                        }
                    }
                    else
                    if (line.StartsWith("V:"))
                    {
                        if (!line.Contains("."))
                        {
                            // Only an exact V:1 after trimming enables vibration; anything else
                            // disables it.
                            Engine.Input.IsVibrationEnabled = line.Trim() == "V:1";
                        }
                    }
                    else
                    {
                        // A record needs at least three fields, or fa[2] throws. The star flag and
                        // the three stats are optional, so A,B,1 reads as complete and unstarred
                        // with zero stats. A non-numeric stat throws FormatException.
                        String[] fa = line.Split(',');

                        Boolean hasStar = fa.Length > 3 ? (fa[3] == "1") : false;
                        PlayerProfileLevel level = new PlayerProfileLevel(fa[0], fa[1], fa[2] == "1", hasStar);
                        level.StatEnemiesKilled = Int32.Parse(readArray(ref fa, 4, "0"));
                        level.StatTimeTaken = TimeSpan.FromTicks(Int64.Parse(readArray(ref fa, 5, "0")));
                        level.StatTotalEnemies = Int32.Parse(readArray(ref fa, 6, "0"));

                        profile.Levels.Add(level);
                    }
                }
            }

            return profile;
        }

        private static String readArray(ref String[] array, Int32 index, String defaultVal)
        {
            try
            {
                // Returns the default when the index is past the end, so shorter records still
                // load.
                return index < array.Length ? array[index] : defaultVal;
            }
            catch { }

            return defaultVal;
        }

        public Boolean HasRapidPulveriser
        {
            get
            {
                // Requires the level at index 3, the fourth in the list, to be complete; three or
                // fewer levels give false. The properties below follow the same pattern at indexes
                // 7, 11, 15, 19, 23 and 26.
                if (Levels.Count <= 3) return false;
                return Levels[3].IsComplete;
            }
        }

        public Boolean HasPlasmaCannon
        {
            get
            {
                if (Levels.Count <= 7) return false;
                return Levels[7].IsComplete;
            }
        }

        public Boolean HasGravikPulsar
        {
            get
            {
                if (Levels.Count <= 11) return false;
                return Levels[11].IsComplete;
            }
        }

        public Boolean HasPlasmaBurner
        {
            get
            {
                if (Levels.Count <= 15) return false;
                return Levels[15].IsComplete;
            }
        }

        public Boolean HasProxy
        {
            get
            {
                if (Levels.Count <= 19) return false;
                return Levels[19].IsComplete;
            }
        }

        public Boolean HasNovaBetty
        {
            get
            {
                if (Levels.Count <= 23) return false;
                return Levels[23].IsComplete;
            }
        }

        public Boolean HasWaverCharger
        {
            get
            {
                if (Levels.Count <= 26) return false;
                return Levels[26].IsComplete;
            }
        }

        public Boolean HasWarhead
        {
            get
            {
                // True only when exactly 30 levels have a star, the same count that Stars returns.
                return Levels.Count((t) => { return t.HasStar; }) == 30;
            }
        }
    }

    public class PlayerProfileLevel
    {
        public String Title { get; set; }
        public String LevelName { get; set; }
        public Boolean IsComplete { get; set; }
        public Boolean HasStar { get; set; }

        public TimeSpan StatTimeTaken { get; set; }
        public Int32 StatEnemiesKilled { get; set; }
        public Int32 StatTotalEnemies { get; set; }

        public PlayerProfileLevel()
        {
            Title = "";
            LevelName = "";
            IsComplete = false;
            StatTimeTaken = TimeSpan.Zero;
            StatEnemiesKilled = 0;
            StatTotalEnemies = 0;
        }

        public PlayerProfileLevel(String title, String levelName, Boolean isComplete, Boolean hasStar)
        {
            Title = title;
            LevelName = levelName;
            IsComplete = isComplete;
            HasStar = hasStar;
            StatTimeTaken = TimeSpan.Zero;
            StatEnemiesKilled = 0;
            StatTotalEnemies = 0;
        }
    }
}
