using System.Drawing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Obvofen.Core
{
    public class ObvofenSettings
    {
        private Size _Resolution;
        private float _SoundVolume;
        private float _MusicVolume;

        /// <summary>
        /// Gets or sets the master SFX volume with a value between 0 and 1
        /// </summary>
        public float SoundVolume
        {
            get
            {
                return _SoundVolume;
            }
            set
            {
                // Values outside 0..1 are clamped. Setting the property also changes the global
                // SFX master volume at once.
                _SoundVolume = MathHelper.Clamp(value, 0, 1);
                SoundEffect.MasterVolume = _SoundVolume;
            }
        }
        /// <summary>
        /// Gets or sets the master MP3 music volume with a value between 0 and 1
        /// </summary>
        public float MusicVolume
        {
            get
            {
                return _MusicVolume;
            }
            set
            {
                _MusicVolume = MathHelper.Clamp(value, 0, 1);
                // Music plays at 60% of the stored value. For example, 0.2 gives a player volume
                // of 0.12.
                MediaPlayer.Volume = _MusicVolume * 0.6F;
            }
        }

        public ObvofenSettings()
        {
            _Resolution = new Size(1280, 720);
            // Set through the properties so the audio system picks up the defaults on
            // construction.
            SoundVolume = 0.2F;
            MusicVolume = 0.2F;
        }
    }
}
