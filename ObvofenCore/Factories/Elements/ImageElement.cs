#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Obvofen.Core.Factories.Elements
{
    /// <summary>
    /// A texture drawn at the element's bounds, at the element's opacity combined with its
    /// parents'. The bounds start at the origin with the texture's own size.
    /// </summary>
    public class ImageElement : UIElement
    {
        #region Properties

        /// <summary>
        /// Gets the texture of this <see cref="ImageElement"/>.
        /// </summary>
        public Texture2D Texture
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new instance of <see cref="ImageElement"/> showing the specified texture.
        /// </summary>
        /// <param name="parent">The parent of this <see cref="ImageElement"/>.</param>
        /// <param name="textureAsset">The name of the texture asset.</param>
        public ImageElement(UIElement parent, string textureAsset)
            : this(parent, textureAsset, "")
        {
        }

        /// <summary>
        /// Creates a new named instance of <see cref="ImageElement"/> showing the specified texture.
        /// </summary>
        /// <param name="parent">The parent of this <see cref="ImageElement"/>.</param>
        /// <param name="textureAsset">The name of the texture asset.</param>
        /// <param name="name">The name of the element.</param>
        public ImageElement(UIElement parent, string textureAsset, string name)
            : base(parent, name)
        {
            // Loads through the root's ContentManager, as HintElement does.
            Texture = Parent.FindRoot().Content.Load<Texture2D>(textureAsset);
            Bounds = new Rectangle(0, 0, Texture.Width, Texture.Height);
        }

        public override void Draw(GameTime gameTime, UserInterface root)
        {
            if (!IsVisible)
                return;
            root.SpriteBatch.Draw(Texture, Bounds, Color.White * MultipliedOpacity);
            base.Draw(gameTime, root);
        }

        #endregion
    }
}
