/*
 * Draws a menu button as a filled rectangle with a line of text inside it. The button is shifted
 * left by the element's OffsetX, dimmed when disabled, and can draw a drop shadow under the text.
 * Colours, shadow settings and the select action are plain properties set after construction. Draw
 * reads them each frame and then hands over to the base element.
 */
namespace Obvofen.Core.Factories.Elements
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// Represents a UI MenuButton.
    /// </summary>
    public class MenuButtonElement : UIElement
    {
        public string Text { get; set; }

        public UIFont Font { get; set; }

        public UIFontSize FontSize { get; set; }

        public Color FontColor { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// Appended to Text whenever the label is drawn, for both the shadow string and the main
        /// string.
        /// </summary>
        public string Postfix { get; set; }

        public bool DropShadow { get; set; }

        public Color DropShadowColor { get; set; }

        public int DropShadowOffset { get; set; }

        public float DropShadowOpacity { get; set; }

        public Action OnSelect { get; set; }

        public string Tip { get; set; }

        /// <summary>
        /// Delegates to the full constructor with empty text and an empty name.
        /// </summary>
        public MenuButtonElement(UIElement parent, Rectangle bounds, UIFont font, UIFontSize size) : this(parent, bounds, font, size, "", "")

        {
        }

        public MenuButtonElement(UIElement parent, Rectangle bounds, UIFont font, UIFontSize size, string text, string name) : base(parent, name)
        {
            Bounds = bounds;
            Text = text;
            Font = font;
            FontSize = size;
            FontColor = Color.White;
            DropShadow = false;
            DropShadowColor = Color.Black;
            DropShadowOffset = 2;
            DropShadowOpacity = 1.0f;
            Color = new Color(58, 153, 39);
            Tip = "";
        }

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="gameTime">
        /// The game time.
        /// </param>
        public override void Draw(GameTime gameTime, UserInterface root)
        {
            // Text sits 25 pixels right of and 10 below the top-left of the bounds. With Bounds at
            // (100, 50) and OffsetX 10, the rectangle starts at x 90 and the text at (115, 60).
            Vector2 position = new Vector2(Bounds.X + 25 - OffsetX, Bounds.Y + 10);
            // A disabled button draws a half-transparent black rectangle instead of its own
            // colour, and its text is also drawn at half opacity.
            Color color = IsEnabled ? Color : Color.Black * 0.5f;
            Rectangle currentRect = Bounds; currentRect.Offset(-OffsetX, 0);
            root.SpriteBatch.Draw(root.WhiteSquare, currentRect, color * MultipliedOpacity);

            // The shadow is drawn before the main text so that the text lands on top of it.
            if (DropShadow)
            {
                Vector2 pos = position + new Vector2(DropShadowOffset, DropShadowOffset);
                root.SpriteBatch.DrawString(Font[FontSize], Text + Postfix, pos, DropShadowColor * DropShadowOpacity * MultipliedOpacity);
            }

            root.SpriteBatch.DrawString(Font[FontSize], Text + Postfix, position, FontColor * MultipliedOpacity * (IsEnabled ? 1.0f : 0.5f));

            base.Draw(gameTime, root);
        }

        public override void Unload()
        {
            base.Unload();
            Font = null;
        }
    }
}
