using System;
using System.Collections.Generic;
using System.Linq;


namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// Represents a main menu item.
    /// </summary>
    public class MainMenuItem
    {
        /// <summary>
        /// Name of menu item.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Parent item.
        /// </summary>
        public MainMenuItem Owner { get; private set; }
        /// <summary>
        /// Child items.
        /// </summary>
        public List<MainMenuItem> Children { get; private set; }
        /// <summary>
        /// Main menu option, how to get the current value and change the value.
        /// </summary>
        public MainMenuOption Option { get; set; }

        /// <summary>
        /// Indexer property to find child by name.
        /// </summary>
        public MainMenuItem this[string name]
        {
            // Returns the first child with that name, so a later duplicate name can never be
            // found. Returns null if none matches.
            get { return Children.FirstOrDefault(t => t.Name == name); }
        }
        /// <summary>
        /// Tests if the main menu item is the root (has no owner) or not.
        /// </summary>
        public bool IsRoot { get { return Owner == null; } }
        /// <summary>
        /// Action to run when selecting menu item.
        /// </summary>
        public Action OnSelect { get; set; }
        /// <summary>
        /// Gets or sets the tip of what to do/expect by selecting this item.
        /// </summary>
        public string Tip { get; set; }

        /// <summary>
        /// Main menu item, no parent
        /// </summary>
        /// <param name="name">Name of menu item</param>
        public MainMenuItem(string name)
            : this(name, null, null, "")
        {
        }

        /// <summary>
        /// Main menu item, no parent but has an OnSelect event.
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <param name="onSelect">Action when item is selected.</param>
        public MainMenuItem(string name, Action onSelect)
            : this(name, onSelect, null, "")
        {
        }

        /// <summary>
        /// Main menu item constructor.
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <param name="onSelect">Action when item is selected.</param>
        /// <param name="owner">Owner of this item, (null for none)</param>
        public MainMenuItem(string name, Action onSelect, MainMenuItem owner)
            : this(name, onSelect, owner, "")
        {
        }

        /// <summary>
        /// Main menu item constructor.
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <param name="onSelect">Action when item is selected.</param>
        /// <param name="owner">Owner of this item, (null for none)</param>
        /// <param name="tip">Description of item when hovering over.</param>
        public MainMenuItem(string name, Action onSelect, MainMenuItem owner, string tip)
        {
            // Option starts null, so a plain item has no value text and left/right input ignores
            // it.
            this.Name = name;
            this.Owner = owner;
            this.Children = new List<MainMenuItem>();
            this.OnSelect = onSelect;
            this.Tip = tip;
            this.Option = null;
        }

        /// <summary>
        /// Add menu item
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <returns>Return instance of newly added item.</returns>
        public MainMenuItem Add(string name)
        {
            return Add(name, null, "");
        }

        /// <summary>
        /// Add menu item
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <param name="onSelect">Delegate when selected.</param>
        /// <returns>Return instance of newly added item.</returns>
        public MainMenuItem Add(string name, Action onSelect)
        {
            return Add(name, onSelect, "");
        }

        /// <summary>
        /// Add menu item
        /// </summary>
        /// <param name="name">Name of menu item</param>
        /// <param name="onSelect">Delegate when selected.</param>
        /// <param name="tip">Tip of what the menu item does.</param>
        /// <returns>Return instance of newly added item.</returns>
        public MainMenuItem Add(string name, Action onSelect, string tip)
        {
            // The new child's Owner is set to this item, which is what the B button and the Back
            // rows use to go up a level.
            MainMenuItem item = new MainMenuItem(name, onSelect, this, tip);
            this.Children.Add(item);
            return item;
        }

        /// <summary>
        /// Remove menu item
        /// </summary>
        /// <param name="name">Name of item to remove</param>
        /// <returns>Returns true if the item was removed or false if it was not found.</returns>
        public bool Remove(string name)
        {
            // If the name is not found, this[name] is null and List.Remove(null) returns false,
            // leaving the list unchanged.
            return this.Children.Remove(this[name]);
        }

    }

}
