/*
 * A label whose text mirrors a MainMenuOption. The constructor shows the option's current value,
 * and every Update reads the value again, so a change to the option appears on the next frame.
 */
using Microsoft.Xna.Framework;
using Obvofen.Core;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Factories.Elements
{
    public class OptionElement : LabelElement
    {
        #region Properties
        /// <summary>
        /// Game option to modify
        /// </summary>
        public MainMenuOption OptionReference
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Passes an empty name to the full constructor.
        /// </summary>
        public OptionElement(
            UIElement parent,
            UIFont font,
            UIFontSize size,
            MainMenuOption option)
            : this(parent, font, size, option, "")
        {
        }

        public OptionElement(
            UIElement parent,
            UIFont font,
            UIFontSize size,
            MainMenuOption option,
            string name)
            : base(parent, font, size, option.GetValue(), name)
        {
            OptionReference = option;
        }

        public override void Update(GameTime gameTime, UserInterface root)
        {
            base.Update(gameTime, root);
            // Text is overwritten here on every update, so setting Text directly on this element
            // does not last.
            Text = OptionReference.GetValue();
        }
        #endregion
    }
}
