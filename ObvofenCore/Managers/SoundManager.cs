/*
 * Plays sound effects by name, loading each one from Audio/Sounds the first time it is asked for
 * and creating a fresh instance for every play. Each instance goes into a bin so that Update can
 * dispose it once it has stopped. Update creates the bin on its first call, so it has to run
 * before any Play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Obvofen.Core.Managers
{
    /// <summary>
    /// Pairs an instance with the name it was started under, so the bin can be searched by name.
    /// </summary>
    public struct SoundEffectInstanceEx
    {
        public readonly string Name;
        public readonly SoundEffectInstance Instance;

        public SoundEffectInstanceEx(string name, SoundEffectInstance instance)
        {
            this.Name = name;
            this.Instance = instance;
        }
    }

    public class SoundManager : Dictionary<string, SoundEffect>
    {
        public Scene Owner;
        
        private List<SoundEffectInstanceEx> instanceBin;

        public SoundManager(Scene owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Skips names already in the dictionary. When the owner's content manager is null nothing
        /// is loaded, and Play then returns at its ContainsKey check.
        /// </summary>
        public void Load(params string[] names)
        {
            foreach (string str in names)
            {
                if (!this.ContainsKey(str))
                {
                    string assetName = @"Audio/Sounds/" + str;
                    if (Owner.Content != null)
                        this.Add(str, Owner.Content.Load<SoundEffect>(assetName));
                }
            }
        }

        public void Play(string name)
        {
            Play(name, 1.0f, 0.0f, 0.0f, false);
        }

        public void Play(string name, float volume)
        {
            Play(name, volume, 0.0f, 0.0f, false);
        }

        public void Play(string name, float volume, float pan)
        {
            Play(name, volume, pan, 0.0f, false);
        }

        public void Play(string name, float volume, float pan, float pitch)
        {
            Play(name, volume, pan, pitch, false);
        }

        public void Play(string name, float volume, float pan, float pitch, bool singleInstance)
        {
            Load(name);

            // With singleInstance set, any bin entry with this name blocks the play, including one
            // that has stopped but not yet been purged by Update.
            if (singleInstance && instanceBin.Where(t => t.Name == name).Count() > 0) return;

            if (!this.ContainsKey(name)) return;

            SoundEffectInstance instance;
            // Every call makes a new instance, so overlapping plays of one name have no cap,
            // unlike the pooled AdvancedSoundManager.
            instanceBin.Add(new SoundEffectInstanceEx(name, instance = this[name].CreateInstance()));

            instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
            instance.Pan = MathHelper.Clamp(pan, -1f, 1f);
            instance.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
            instance.Play();
        }

        /// <summary>
        /// This method updates "instance bin" that SoundManager uses to manage instances
        /// </summary>
        public void Update()
        {
            if (instanceBin == null)
                instanceBin = new List<SoundEffectInstanceEx>();

            // Walks backwards so removing finished instances does not skip entries; each one is
            // disposed as it is removed.
            for (int i = instanceBin.Count - 1; i >= 0; i--)
                if (instanceBin[i].Instance.State == SoundState.Stopped)
                {
                    instanceBin[i].Instance.Dispose();
                    instanceBin.Remove(instanceBin[i]);
                }
        }
    }
}
