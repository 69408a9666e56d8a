/*
 * Shows one timed message at a time as text over a padded rectangle and fades both out when its
 * time runs out. Each Show overload replaces any current message, measures the text to centre it
 * on a 1920-pixel width and builds the box around it. Update counts elapsed game time and moves
 * the state from Shown to FadingOut to Hidden, and Draw renders only while the state is not
 * Hidden. Both Update and Draw must be called each frame for the fade to advance and appear.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    public class MessageBoxManager
    {
        private TimeSpan duration = TimeSpan.Zero;
        private TimeSpan accumulation = TimeSpan.Zero;
        private SpriteBatch spriteBatch;

        public SpriteFont messageFont;
        private Vector2 position;
        private Vector2 textSize;
        private String textToDraw = null;

        private float boxOpacity = 0f;
        private Texture2D boxTex;
        /// <summary>
        /// Draw skips drawing only in the Hidden state.
        /// </summary>
        internal MessageBoxState state = MessageBoxState.Hidden;
        Rectangle boxRect;

        private Color boxBack = Color.Black;

        public MessageBoxManager(Scene scene)
        {
            this.spriteBatch = scene.SpriteBatch;
            this.messageFont = scene.UI.Fonts.Moire[UIFontSize.Bold24];
            this.state = MessageBoxState.Hidden;
            // A white texture tinted by boxBack draws the solid rectangle.
            boxTex = scene.Content.Load<Texture2D>("white");
            boxRect = new Rectangle(0, 0, 1, 1);
        }

        public void Show(string message, TimeSpan duration)
        {
            textToDraw = message;
            this.duration = duration;
            accumulation = TimeSpan.Zero;
            textSize = messageFont.MeasureString(message);
            // Example: text measuring 400 by 30 pixels gets position (760, 300) and a box from
            // (750, 290) of 420 by 50, which adds 10 pixels of padding on each side.
            position = new Vector2((1920 / 2) - (textSize.X / 2), 300f);
            state = MessageBoxState.Shown;
            boxOpacity = 0.9f;
            boxRect = new Rectangle((int)position.X - 10, (int)position.Y - 10, (int)textSize.X + 20, (int)textSize.Y + 20);
            this.boxBack = Color.Black;
        }

        public void Show(string message, TimeSpan duration, int yOffset)
        {
            textToDraw = message;
            this.duration = duration;
            accumulation = TimeSpan.Zero;
            textSize = messageFont.MeasureString(message);
            position = new Vector2((1920 / 2) - (textSize.X / 2), 300f + yOffset);
            state = MessageBoxState.Shown;
            boxOpacity = 0.9f;
            boxRect = new Rectangle((int)position.X - 10, (int)position.Y - 10, (int)textSize.X + 20, (int)textSize.Y + 20);
            // Transparent scaled by any opacity stays transparent, so this overload shows only the
            // text.
            this.boxBack = Color.Transparent;
        }

        public void Show(string message, TimeSpan duration, Color background)
        {
            textToDraw = message;
            this.duration = duration;
            accumulation = TimeSpan.Zero;
            textSize = messageFont.MeasureString(message);
            position = new Vector2((1920 / 2) - (textSize.X / 2), 300f);
            state = MessageBoxState.Shown;
            boxOpacity = 0.9f;
            boxRect = new Rectangle((int)position.X - 10, (int)position.Y - 10, (int)textSize.X + 20, (int)textSize.Y + 20);
            this.boxBack = background;
        }

        public void Update(GameTime gameTime)
        {
            // Elapsed time keeps accumulating in every state, and each Show resets it.
            accumulation += gameTime.ElapsedGameTime;
            if (state == MessageBoxState.Shown && accumulation > duration)
            {
                state = MessageBoxState.FadingOut;
            }
            if (state == MessageBoxState.FadingOut)
            { 
                // Starting from 0.9 and dropping 0.05 per update, the fade takes about 19 updates
                // to go below zero.
                boxOpacity -= 0.05f;
            }
            // This check runs in every state; clamping to zero and hiding ends the fade.
            if (boxOpacity < 0f)
            { 
                boxOpacity = 0f;
                state = MessageBoxState.Hidden; 
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (state != MessageBoxState.Hidden)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(boxTex, boxRect, boxBack * boxOpacity);
                spriteBatch.DrawString(messageFont, textToDraw, position, Color.White * boxOpacity);
                spriteBatch.End();
            }
        }
    }
}
