#region Using Statements

using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Obvofen.Core
{
    /// <summary>
    /// A collection of fonts with a specific size.
    /// </summary>
    public sealed class UIFontCollection : Dictionary<string, UIFont>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the owner of this <see cref="UIFontCollection"/>
        /// </summary>
        public UserInterface Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the spritefont for creating pixel graphics.
        /// </summary>
        public UIFont Moire
        {
            // The dictionary indexer throws KeyNotFoundException if this font family was never
            // added.
            get { return this["Moire"]; }
        }

        /// <summary>
        /// Gets the spritefont for the Segoe UI Windows XP & Vista.
        /// </summary>
        public UIFont SegoeUI
        {
            get { return this["SegoeUI"]; }
        }

        public UIFont Kootenay
        {
            get { return this["Kootenay"]; }
        }
        public UIFont WascoSans
        {
            get { return this["WascoSans"]; }
        }
        #endregion

        #region Methods

        public UIFontCollection(UserInterface owner)
        {
            Owner = owner;
            // Every family is loaded at construction, seven sizes each, so creating a
            // UserInterface loads 28 sprite fonts.
            Add("Moire");
            Add("SegoeUI");
            Add("Kootenay");
            Add("WascoSans");
        }

        public void Add(string fontName)
        {
            UIFontSize[] sizes = new UIFontSize[7]
            {
                UIFontSize.Regular12,
                UIFontSize.Regular14,
                UIFontSize.Regular16,
                UIFontSize.Bold12,
                UIFontSize.Bold14,
                UIFontSize.Bold16,
                UIFontSize.Bold24,
            };
            Add(fontName, new UIFont(Owner, fontName, sizes));
        }

        public void Add(string fontName, params UIFontSize[] sizes)
        {
            // Dictionary.Add throws ArgumentException if a family with this name already exists.
            Add(fontName, new UIFont(Owner, fontName, sizes));
        }

        #endregion
    }

    /// <summary>
    /// A collection of spritefonts with a specific size.
    /// </summary>
    public sealed class UIFont : Dictionary<UIFontSize, SpriteFont>
    {
        #region Methods

        public UIFont(UserInterface root, string fontName, params UIFontSize[] sizes)
        {
            // Each size loads from an asset named after the enum member, for example
            // "Fonts/Moire/Regular14"; every listed size must exist as an asset.
            string assetRoot = string.Format("Fonts/{0}/", fontName);
            foreach (UIFontSize size in sizes)
                Add(size, root.Content.Load<SpriteFont>(assetRoot + size.ToString()));
        }

        #endregion
    }
}
