/*
 * Shows a full-screen boss intro image and fades the boss's meshes in as the image fades out.
 * Flash starts the sequence once by setting the image opacity to 1. Each Update then lowers that
 * opacity by 0.005 and sets the boss meshes to 1 minus it, so after about 200 updates the image is
 * gone and the boss is fully visible. Some boss types are excluded from this mesh fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Obvofen.Core.Factories.Entities;

namespace Obvofen.Core.Factories.Scenes
{
    public class BossScreen : IDisposable
    {
        public float Opacity;
        public bool HasFlashed;

        private Rectangle rect;

        public Texture2D Texture;
        public ShipEntity Boss;

        bool stopSettingOpacity = false;

        public BossScreen(ShipEntity boss, Texture2D texture)
        {
            Texture = texture; Boss = boss;
            setBossOpacity(0);
            rect = Engine.Device.Viewport.Bounds;
            // The image covers the viewport's size but is shifted 100 pixels down.
            rect.Offset(0, 100);
        }

        private void setBossOpacity(float opacity)
        {
            if (stopSettingOpacity)
                return;
            // Skull sentries keep their own opacity, and armoured queens are never set to 0.99 or
            // above here.
            if (Boss is SkullSentryEntity)
                return;
            if (Boss is ArmouredQueenEntity && opacity >= 0.99f)
                return;
            foreach (var mesh in Boss.Model.Meshes)
            {
                mesh.Opacity = opacity;
            }
            // Once a value above 1 has been applied, later calls change nothing.
            if (opacity > 1)
                stopSettingOpacity = true;
        }

        public void Flash()
        {
            if (HasFlashed)
                return;
            // Later calls return early, so the sequence plays once per screen; the first call also
            // sets boss presence and makes a skull sentry take its fReapears state.
            Opacity = 1f;
            HasFlashed = true;
            Engine.SetPresence(GamerPresenceMode.BattlingBoss);
            if (Boss is SkullSentryEntity)
                (Boss as SkullSentryEntity).State = SkullSentryState.fReapears;
        }

        public void Update(GameTime gameTime)
        {
            if (Opacity > 0)
            {
                Opacity -= 0.005f;
                setBossOpacity(1f - Opacity);
            }
            else
                setBossOpacity(HasFlashed ? 1 : 0f);
        }

        public void Draw(SpriteBatch sb)
        {
            if (Opacity > 0)
            {
                sb.Begin();
                // The colour is scaled by twice the opacity and clamped, so the image stays fully
                // opaque until opacity falls below 0.5, then fades over about the last 100
                // updates.
                sb.Draw(Texture, rect, Color.White * (Opacity * 2));
                sb.End();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The screen owns the texture passed to it and disposes it.
                Texture.Dispose();
            }
        }
    }
}
