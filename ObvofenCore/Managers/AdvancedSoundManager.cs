/*
 * Plays a fixed set of sound effects, loaded once at construction from Audio/Sounds, each with its
 * own pool of pre-created instances. The manager finds an effect by name and asks it to play. The
 * effect starts its first slot that is not playing; if every slot is busy, the request is dropped
 * without error. Pool sizes therefore cap how many copies of one sound can overlap. Disposing the
 * manager disposes every effect, and each effect disposes its slots.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Obvofen.Core.Managers
{
    public class AdvancedSoundManager : IDisposable
    {
        /// <summary>
        /// Slot count for every name that has no size of its own below.
        /// </summary>
        const int POOL_CAPACITY = 16;

        private readonly AdvancedSoundEffect[] instances;
        private readonly Scene owner;

        public AdvancedSoundManager(Scene owner, string[] names)
        {
            this.owner = owner;
            instances = new AdvancedSoundEffect[names.Length];

            // Checked after the array is allocated but before any asset is loaded; an owner
            // without content fails the whole construction.
            if (owner.Content == null)
                throw new InvalidOperationException("The owner scene's content manager is not loaded, so you can't create a new sound manager yet.");

            for (int i = 0; i < names.Length; i++)
            {
                string assetName = @"Audio/Sounds/" + names[i];
                // Per-name pool sizes: Denied has one slot and never overlaps itself, the blips
                // and WaverCharger allow 3 copies, Explosion 30 and Explosion2 20.
                if (names[i] == "Denied")
                {
                    instances[i] = new AdvancedSoundEffect(names[i], owner.Content.Load<SoundEffect>(assetName), 1);
                }
                else if (names[i] == "Blip1" || names[i] == "Blip2" || names[i] == "Blip3" || names[i] == "WaverCharger")
                {
                    instances[i] = new AdvancedSoundEffect(names[i], owner.Content.Load<SoundEffect>(assetName), 3);
                }
                else if (names[i] == "Explosion")
                {
                    instances[i] = new AdvancedSoundEffect(names[i], owner.Content.Load<SoundEffect>(assetName), 30);
                }
                else if (names[i] == "Explosion2")
                {
                    instances[i] = new AdvancedSoundEffect(names[i], owner.Content.Load<SoundEffect>(assetName), 20);
                }
                else
                {
                    instances[i] = new AdvancedSoundEffect(names[i], owner.Content.Load<SoundEffect>(assetName), POOL_CAPACITY);
                }
            }
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive name match.
        /// </summary>
        public bool Contains(string name)
        {
            return instances.Where(t => t.Name == name).Count() > 0;
        }

        /// <summary>
        /// Each Play overload throws ArgumentException for a name not given to the constructor,
        /// then forwards to the first effect with that name. Omitted values default to volume 1,
        /// pan 0 and pitch 0.
        /// </summary>
        public void Play(string name)
        {
            if (!Contains(name))
                throw new ArgumentException(name + " was never loaded.");

            instances.Where(t => t.Name == name).FirstOrDefault().Play(1f, 0f, 0f);
        }

        public void Play(string name, float volume)
        {
            if (!Contains(name))
                throw new ArgumentException(name + " was never loaded.");

            instances.Where(t => t.Name == name).FirstOrDefault().Play(volume, 0f, 0f);
        }
        public void Play(string name, float volume, float pan)
        {
            if (!Contains(name))
                throw new ArgumentException(name + " was never loaded.");

            instances.Where(t => t.Name == name).FirstOrDefault().Play(volume, pan, 0f);
        }
        
        public void Play(string name, float volume, float pan, float pitch)
        {
            if (!Contains(name))
                throw new ArgumentException(name + " was never loaded.");

            instances.Where(t => t.Name == name).FirstOrDefault().Play(volume, pan, pitch);
        }


        public void Dispose()
        {
            // Cleanup code.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each effect once and nulls its entry, so a repeated Dispose skips entries
        /// already cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Since this class owns the pool, it must call Dispose.
                for (int i = 0; i < instances.Length; i++)
                {
                    if (instances[i] != null)
                    {
                        instances[i].Dispose();
                        instances[i] = null;
                    }
                }
            }
        }
    }

    public class AdvancedSoundInstance : IDisposable
    {
        public SoundEffectInstance Instance;

        /// <summary>
        /// Only a playing instance counts as busy; a paused or stopped one is treated as free and
        /// can be restarted.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                if (Instance == null) return false;
                return Instance.State == SoundState.Playing;
            }
        }

        public AdvancedSoundInstance(SoundEffectInstance instance)
        {
            Instance = instance;
        }

        /// <summary>
        /// Clamps volume to 0..1 and pan and pitch to -1..1 before playing. For example, a volume
        /// of 1.4 plays at 1.
        /// </summary>
        public void Activate(float volume, float pan, float pitch)
        {
            Instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
            Instance.Pan = MathHelper.Clamp(pan, -1f, 1f);
            Instance.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
            Instance.Play();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Instance != null)
                {
                    Instance.Dispose();
                    Instance = null;
                }
            }
        }
    }

    public class AdvancedSoundEffect : IDisposable
    {
        public SoundEffect OriginalEffect;
        public AdvancedSoundInstance[] Slots; // Pool.
        public readonly string Name;

        /// <summary>
        /// Creates all instances up front from the effect; a capacity of 0 leaves an empty pool
        /// that never plays.
        /// </summary>
        public AdvancedSoundEffect(string name, SoundEffect effect, int capacity)
        {
            Name = name;
            Slots = new AdvancedSoundInstance[capacity];
            for (int i = 0; i < capacity; i++)
            {
                Slots[i] = new AdvancedSoundInstance(effect.CreateInstance());
            }
        }

        /// <summary>
        /// Starts only the first free slot. With Denied's single slot, a second Play while the
        /// first is still sounding is ignored.
        /// </summary>
        public void Play(float volume, float pan, float pitch)
        {
            for (int i = 0; i < Slots.Length; i++)
            {
                if (!Slots[i].IsActivated)
                {
                    Slots[i].Activate(volume, pan, pitch);
                    break;
                }
            }
        }


        public void Dispose()
        {
            // Cleanup code.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Since this class owns pool and OriginalEffect, it must call Dispose on them.
                for (int i = 0; i < Slots.Length; i++)
                {
                    if (Slots[i] != null)
                    {
                        Slots[i].Dispose();
                        Slots[i] = null;
                    }
                }
                if (OriginalEffect != null)
                {
                    OriginalEffect.Dispose();
                    OriginalEffect = null;
                }
            }
        }
    }
}
