#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core;

#endregion

namespace Obvofen.Core.Managers
{
    ///<summary>
    /// Static song management.
    ///</summary>
    public class MusicManager
    {
        #region Properties

        public string CurrentSong
        {
            get;
            private set;
        }
        public Scene CurrentScene
        {
            get;
            private set;
        }
        public List<Song> Playlist
        {
            get;
            private set;
        }
        /// <summary>
        /// Determines whether a song is currently playing.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return MediaPlayer.State == MediaState.Playing;
            }
        }

        /// <summary>
        /// Determines whether a song is currently paused.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return MediaPlayer.State == MediaState.Paused;
            }
        }

        /// <summary>
        /// Determines whether the player is stopped.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return MediaPlayer.State == MediaState.Stopped;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the player should continue playing the
        /// playlist at the end of a song.
        /// </summary>
        public bool ContinuousPlay
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the playlist should automatically start playing
        /// if all songs have stopped.
        /// </summary>
        public bool Autoplay
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the song by the specified song name.
        /// </summary>
        public Song this[string songName]
        {
            get
            {
                return Playlist.FirstOrDefault(t => t.Name == songName);
            }
        }

        public bool WaitingForPlay;
        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of MusicManager.
        /// </summary>
        /// <param name="songNames">Collection of song names to load.</param>
        public MusicManager(params string[] songNames)
        {
            CurrentSong = "";
            Playlist = new List<Song>();
            ContinuousPlay = true;
            Autoplay = true;

            //Load the songs.
            foreach (string songName in songNames)
                if (!IsLoaded(songName))
                {
                    string assetname = "Audio/Music/" + songName;
                    Playlist.Add(Engine.SharedContent.Load<Song>(assetname));
                }
        }


        /// <summary>
        /// Determines if a song is loaded.
        /// </summary>
        /// <param name="songName">The name of the song to test.</param>
        /// <returns>A boolean value indicating whether the specified song is loaded.</returns>
        public bool IsLoaded(string songName)
        {
            // Matches on Song.Name, which must equal the names used in scenes' MusicTracks.
            return Playlist.Count(t => t.Name == songName) > 0;
        }

        /// <summary>
        /// Picks a random track of the scene and plays it.
        /// </summary>
        /// <param name="scene"></param>
        public void LoadScene(Scene scene)
        {
            CurrentScene = scene;

            // Random.Next(0) returns 0, so an empty track list is safe here; the count check below
            // keeps it from being indexed.
            int index = Engine.Randomizer.Next(scene.MusicTracks.Count);
            if (scene.MusicTracks.Count > 0)
            {
                Play(scene.MusicTracks[index]);
            }
        }

        /// <summary>
        /// Plays the specified song.
        /// </summary>
        /// <param name="songName">The name of the song to play.</param>
        private void Play(string songName)
        {
            //We don't need to load this song.
            if (CurrentScene.MusicTracks.Count == 0)
            {
                return;
            }

            // Asking for the song already playing or paused does not restart it.
            if (CurrentSong == songName && !IsStopped)
                return;

            // Falls back to a lookup with a backslash path; if neither lookup matches, nothing is
            // played.
            Song song = (this[songName] != null) ? this[songName] : this["Audio\\Music\\" + songName];
            if (song == null)
                return;
            CurrentSong = songName;

            // Until MediaPlayer reports Playing, Update must not read the still-Stopped state as
            // the song having ended and skip ahead.
            WaitingForPlay = true;
            MediaPlayer.Play(song);
        }

        public void Stop()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Skips the current song.
        /// </summary>
        internal void NextSong()
        {
            if (CurrentScene.MusicTracks.Count == 0)
            {
                return;
            }
            // The index wraps to 0 once it reaches Count. With 3 tracks the sequence is 1, 2, 0.
            CurrentScene.MusicTrackIndex++;
            if (CurrentScene.MusicTrackIndex >= CurrentScene.MusicTracks.Count)
            {
                CurrentScene.MusicTrackIndex = 0;
            }

            //We don't need to load this song.
            if (CurrentScene.MusicTracks.Count == 0)
            {
                return;
            }

            if (CurrentScene.MusicTrackIndex < CurrentScene.MusicTracks.Count)
            {
                Play(CurrentScene.MusicTracks[CurrentScene.MusicTrackIndex]);
            }
        }
        #endregion

        public void Update()
        {
            // When the user's own music has control, the manager neither tracks nor advances
            // songs.
            if (!MediaPlayer.GameHasControl)
                return;
            if (WaitingForPlay && IsPlaying)
                WaitingForPlay = false;

            if (WaitingForPlay)
                return;
            
            if (IsStopped && Playlist.Count > 0 && Autoplay)
            {
                //No songs have been loaded, don't continue.
                if (CurrentScene == null || CurrentScene.MusicTracks.Count == 0)
                    return;
                // Without continuous play, playback stops once the song matching the last playlist
                // entry has finished.
                if (CurrentSong == Playlist.Last().Name && !ContinuousPlay)
                    return;
                // NextSong advances through the current scene's tracks, not through the playlist
                // order.
                this.NextSong();
            }
        }
    }
}
