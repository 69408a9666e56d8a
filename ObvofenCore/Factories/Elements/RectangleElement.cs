/*
 * A UI element that fills its Bounds with one tinted, opacity-scaled color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyneRix;

namespace Obvofen.Core.Factories.Elements
{
    public class RectangleElement : UIElement
    {

        public Color Color { get; set; }

        public RectangleElement(UIElement parent, Rectangle rect, Color color) : this(parent, rect, color, "")
        {
        }

        public RectangleElement(UIElement parent, Rectangle rect, Color color, string name)
            : base(parent, name)
        {
            Bounds = rect;
            Color = color;
        }
        
        public override void Draw(GameTime gameTime, UserInterface root)
        {
            // The rectangle is drawn before base.Draw, so anything the base draw adds appears on
            // top of it.
            root.SpriteBatch.Draw(root.WhiteSquare, Bounds, Color * MultipliedOpacity);
            base.Draw(gameTime, root);
        }

    }
}
