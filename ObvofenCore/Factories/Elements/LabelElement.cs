/*
 * Draws a text label, Text followed by Postfix, in one size of a UIFont, with an optional drop
 * shadow underneath. Only the top-left corner of Bounds positions the text. The colour, shadow and
 * opacity settings are multiplied with the element's MultipliedOpacity when the label is drawn.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Obvofen.Core.Factories.Elements
{
    public class LabelElement : UIElement
    {
        public string Text
        {
            get;
            set;
        }
        public UIFont Font
        {
            get;
            set;
        }
        public UIFontSize FontSize
        {
            get;
            set;
        }
        public Color FontColor
        {
            get;
            set;
        }
        public string Postfix
        {
            get;
            set;
        }

        public bool DropShadow
        {
            get;
            set;
        }
        public Color DropShadowColor
        {
            get;
            set;
        }
        public int DropShadowOffset
        {
            get;
            set;
        }
        public float DropShadowOpacity
        {
            get;
            set;
        }

        public LabelElement(UIElement parent, UIFont font, UIFontSize size)
            : this(parent, font, size, "", "")
        {
        }
        /// <summary>
        /// By default the text is white and has no shadow; when the shadow is turned on, it is
        /// opaque black and offset two pixels right and down.
        /// </summary>
        public LabelElement(UIElement parent, UIFont font, UIFontSize size, string text, string name)
            : base(parent, name)
        {
            Text = text;
            Font = font;
            FontSize = size;
            FontColor = Color.White;
            DropShadow = false;
            DropShadowColor = Color.Black;
            DropShadowOffset = 2;
            DropShadowOpacity = 1;
        }
        public override void Draw(GameTime gameTime, UserInterface root)
        {
            var pos = new Vector2(Bounds.X, Bounds.Y);
            // The shadow is drawn first, so the main text at pos lies on top of it.
            if (DropShadow)
            {
                Vector2 shadowPos = pos + new Vector2(DropShadowOffset, DropShadowOffset);
                root.SpriteBatch.DrawString(Font[FontSize], Text + Postfix, shadowPos, DropShadowColor * DropShadowOpacity * MultipliedOpacity);
            }
            root.SpriteBatch.DrawString(Font[FontSize], Text + Postfix, pos, FontColor * MultipliedOpacity);
            base.Draw(gameTime, root);
        }

        public override void Unload()
        {
            base.Unload();
            // This drops the font reference without disposing the font.
            Font = null;
        }

        /// <summary>
        /// Centralizes the text box
        /// </summary>
        internal void CenterScreen()
        {
            var size = Font[FontSize].MeasureString(Text);
            // Only Text is measured, not Postfix, and the 1x1 Bounds carries just the corner.
            // Example: a 200x40 text gives x = 960 - 100 = 860 and y = 384 - 20 = 364.
            int x = 960 - ((int)size.X / 2);
            int y = 384 - ((int)size.Y / 2); //Exactly half a screen.
            this.Bounds = new Rectangle(x, y, 1, 1);
        }
    }
}
