#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Obvofen.Core.Factories.Elements
{
    /// <summary>
    /// Button-hint icon with a text label to its right, drawn at the element's opacity combined
    /// with its parents'.
    /// </summary>
    public class HintElement : UIElement
    {
        #region Properties

        /// <summary>
        /// Gets the texture of this <see cref="HintElement"/>.
        /// </summary>
        public Texture2D Texture
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the hint text.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font of the text.
        /// </summary>
        public SpriteFont Font
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the position of the hint text.
        /// </summary>
        public Vector2 TextPos
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new instance of <see cref="HintElement"/> with the specified parameters.
        /// </summary>
        /// <param name="parent">The parent of this <see cref="HintElement"/>.</param>
        /// <param name="button">The xbox 360 controller button.</param>
        /// <param name="text">The hint text.</param>
        /// <param name="location">The location of the hint.</param>
        public HintElement(UIElement parent, Buttons button, string text, Point location)
            : base(parent)
        {
            Text = text;
            // Only A, B, X and Y load an icon; any other button leaves Texture unset, and only the
            // text is drawn.
            switch (button)
            {
                case Buttons.A:
                    SetImage("Icons/Xbox_Button_A");
                    break;

                case Buttons.B:
                    SetImage("Icons/Xbox_Button_B");
                    break;

                case Buttons.X:
                    SetImage("Icons/Xbox_Button_X");
                    break;

                case Buttons.Y:
                    SetImage("Icons/Xbox_Button_Y");
                    break;
            }

            // The icon is a fixed 32x32 square at the given location, whatever the texture's own
            // size.
            Bounds = new Rectangle(location.X, location.Y, 32, 32);
            // The parent must be the UserInterface root; any other parent makes this cast yield
            // null and the Fonts lookup throw.
            Font = (Parent as UserInterface).Fonts.Moire[UIFontSize.Regular14];
            // The text starts 40 px right of the icon's left edge (an 8 px gap after the 32 px
            // icon) and 6 px down, so it sits roughly level with the icon.
            TextPos = new Vector2(Bounds.X + 40, Bounds.Y + 6);
        }

        /// <summary>
        /// Sets the texture of this <see cref="HintElement"/>.
        /// </summary>
        /// <param name="assetName">The name of the asset to use.</param>
        public void SetImage(string assetName)
        {
            // Loads through the root's ContentManager, so the texture shares that manager's cache
            // with every other element under the same root.
            this.Texture = Parent.FindRoot().Content.Load<Texture2D>(assetName);
        }

        public override void Draw(GameTime gameTime, UserInterface root)
        {
            if (!IsVisible)
                return;
            // Parent opacity is multiplied in, so fading a container fades the icon and its text
            // together.
            if (Texture != null)
                root.SpriteBatch.Draw(Texture, Bounds, Color.White * MultipliedOpacity);
            root.SpriteBatch.DrawString(Font, Text, TextPos, Color.White * MultipliedOpacity);
        }

        public override void Unload()
        {
            base.Unload();
            // The texture belongs to the root's ContentManager and may be drawn by other elements,
            // so it is let go of here, not disposed.
            Texture = null;
        }
        #endregion
    }
}
