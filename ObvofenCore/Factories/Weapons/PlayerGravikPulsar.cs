/*
 * Implements a charge-and-release weapon. While shoot is held, charge time builds up, the player's
 * first mesh flickers every 40 ms with a controller rumble, and a looping charge sound plays. When
 * the charge passes 7 seconds, or shoot is released after more than 50 ms of charge, the charge is
 * turned into a burst of SkarKageLaser projectiles. The ship's look is then restored, and
 * GravikSound swaps the loop for a release sound.
 */
namespace Obvofen.Core.Factories.Weapons
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Media;
    using Obvofen.Core.Managers;

    public class PlayerGravikPulsar : Weapon
    {
        #region Fields

        private const string PLAYER_LASER = "PlayerLaser";

        private const string GRAVIK_PULSAR_SOUND = "Laser";

        /// <summary>
        /// Charge time. It grows only while shoot is held, and it is kept rather than cleared when
        /// shoot is released at 50 ms or less, so it carries over into the next press.
        /// </summary>
        private TimeSpan accumulation = TimeSpan.Zero;

        private TimeSpan flashAccumulation = TimeSpan.Zero;

        private float thisRotationY;

        private GravikSound sounds;

        /// <summary>
        /// 32 spreads of up to 9 degrees either way, used for charged bursts; straight_transforms
        /// holds the fixed -5 and +5 degree pair used for short taps.
        /// </summary>
        private Matrix[] random_transforms = new Matrix[32];

        private Matrix[] straight_transforms = new Matrix[2];

        private Vector3 rot = Vector3.Zero;
        
        public bool Charging;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerGravikPulsar"/> class.
        /// </summary>
        public PlayerGravikPulsar(WeaponManager owner, bool isEnabled)
            : base(owner, 5, "Gravik Pulsar", isEnabled, true, true, TimeSpan.FromMilliseconds(1000))
        {
            // Triples the ammo set by the base constructor and makes that the maximum.
            Ammo *= 3;
            MaxAmmo = Ammo;
            thisRotationY = 0.01f;
            ProjectileIndex = 9;

            bool positive = false;
            for (int a = 0; a < 32; a++)
            {
                // The sign alternates, so even indices get positive angles and odd indices
                // negative ones; a random value of 0.5 gives 4.5 degrees.
                positive = !positive;
                float rand = (float)Engine.Randomizer.NextDouble() * 9;

                float degrees = positive ? rand : -rand;

                random_transforms[a] = Matrix.CreateRotationY(MathHelper.ToRadians(degrees));
            }

            straight_transforms[0] = Matrix.CreateRotationY(MathHelper.ToRadians(-5f));
            straight_transforms[1] = Matrix.CreateRotationY(MathHelper.ToRadians(5f));

            this.sounds = new GravikSound(this);
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="gameTime">
        /// The game time.
        /// </param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // A burst subtracts ammo for each shot without checking the count, so it can end below
            // zero; this line brings it back to zero.
            if (Ammo < 0)
            {
                Ammo = 0;
            }

            if (Ammo <= 0)
            {
                return;
            }

            if (thisRotationY != Owner.Master.RotationY)
            {
                thisRotationY = Owner.Master.RotationY;
                // RotationY is in degrees; rot is the ship's forward direction turned by that
                // angle.
                rot = Vector3.Transform(Vector3.Forward, Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(Owner.Master.RotationY)));
            }

            if (ShootIsDown)
            {
                flashAccumulation += gameTime.ElapsedGameTime;
                if (flashAccumulation > TimeSpan.FromMilliseconds(40))
                {
                    flashAccumulation = TimeSpan.Zero;
                    // Toggles the opacity between 1 and 0.8. The diffuse colour then reads the new
                    // opacity, so fully opaque frames are yellow and faded frames are white.
                    OwnerScene.PlayerShip.Model.Meshes[0].Opacity = OwnerScene.PlayerShip.Model.Meshes[0].Opacity == 1f ? 0.8f : 1f;
                    OwnerScene.PlayerShip.Model.Meshes[0].Diffuse = OwnerScene.PlayerShip.Model.Meshes[0].Opacity == 1f ? Color.Yellow : Color.White;
                    Engine.Input.Vibrate(0.2f, 0.2f);
                }
                accumulation += gameTime.ElapsedGameTime;

                sounds.Hold();
                Charging = true;
            }

            if (accumulation > TimeSpan.FromSeconds(7) || (!ShootIsDown && accumulation > TimeSpan.FromMilliseconds(50)))
            {
                Charging = false;
                // One shot per 50 ms of charge: 800 ms gives 16 shots, and a full 7-second charge
                // gives 140, which the loop limit cuts to 26.
                float shots = (float)accumulation.TotalMilliseconds / 50f;
                accumulation = TimeSpan.Zero;
                // Fewer than 3 shots, meaning less than 150 ms of charge, fires the fixed pair at
                // -5 and +5 degrees instead and uses two ammo.
                if (shots < 3)
                {
                    for (int a = 0; a < 2 && a < 26; a++)
                    {
                        Vector3 v = Vector3.Transform(rot, straight_transforms[a]);
                        this.OwnerScene.Projectiles.Shoot(ProjectileType.SkarKageLaser, ref this.Owner.Master.Position, ref v, this.Owner.Master.RotationY);
                        Ammo--;
                        Engine.Input.Vibrate(true, true);
                    }
                }
                else
                {
                    for (int a = 0; a < (int)Math.Floor(shots) && a < 26; a++)
                    {
                        // Each shot picks one of the 32 spreads at random, so the same angle can
                        // repeat within a burst.
                        Vector3 v = Vector3.Transform(rot, random_transforms[Engine.Randomizer.Next(32)]);
                        this.OwnerScene.Projectiles.Shoot(ProjectileType.SkarKageLaser, ref this.Owner.Master.Position, ref v, this.Owner.Master.RotationY);
                        Engine.Input.Vibrate(2f, 2f);
                        Ammo--;
                    }
                }

                this.OwnerScene.PlayerShip.Model.Meshes[0].Opacity = 1f;
                this.OwnerScene.PlayerShip.Model.Meshes[0].Diffuse = Color.White;

                sounds.Release();
            }
        }
    }

    internal class GravikSound
    {
        private SoundEffect HoldEffect;
        private SoundEffectInstance HoldInstance;

        private PlayerGravikPulsar Owner;

        public GravikSound(PlayerGravikPulsar owner)
        {
            this.Owner = owner;
            HoldEffect = owner.OwnerScene.Content.Load<SoundEffect>("Audio/Sounds/GravikCharge");
            HoldInstance = HoldEffect.CreateInstance();
            HoldInstance.Volume = 0.1f;
        }

        public void Hold()
        {
            // Called every frame while charging; it starts the loop only when the loop is not
            // already playing.
            if (HoldInstance.State == SoundState.Playing)
            {
                return;
            }

            HoldInstance.Play();
        }

        public void Release()
        {
            if (HoldInstance.State == SoundState.Playing)
            {
                HoldInstance.Stop();
            }

            Owner.OwnerScene.Sounds.Play("GravikRelease", 1);
        }
    }
}
