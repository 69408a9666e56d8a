/*
 * Base for a tree of interface elements. Each node updates and draws its children in ascending
 * DrawOrder, while hit testing walks them in descending order so the topmost child wins. Position
 * and size live in Bounds, which X, Y, Size and Scale replace as a whole. Visibility is stored as
 * Opacity, and FindRoot climbs the parents to reach the UserInterface that handles focus.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Obvofen.Core {
	public abstract class UIElement {

	
		public string Name { get; set; }
		public UIElement Parent { get; set; }
		public UIElementCollection Children { get; set; }

		public Rectangle Bounds { get; set; }
		
		public bool IsEnabled { get; set; }
		public float Opacity { get; set; }

		public float MultipliedOpacity {
			get {
				if (Parent != null) {
					// Uses the parent's own Opacity, so only one level of parent is folded in.
					return this.Opacity * Parent.Opacity;
				}
				return this.Opacity;
			}
		}

		public int DrawOrder { get; set; }
		public object Tag { get; set; }
		public int OffsetX { get; set; }

		public bool IsVisible {
			get {
				// Any opacity other than exactly 1, such as 0.5, reads as not visible.
				return this.Opacity == 1;
			}
			set {
				this.Opacity = value ? 1 : 0;
			}
		}

		public int X {
			get {
				return this.Bounds.Left;
			}
			set {
				this.Bounds = new Rectangle(value, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height);
			}
		}
		public int Y {
			get {
				return this.Bounds.Top;
			}
			set {
				this.Bounds = new Rectangle(this.Bounds.X, value, this.Bounds.Width, this.Bounds.Height);
			}
		}

		public Point Size {
			get {
				return new Point(this.Bounds.Width, this.Bounds.Height);
			}
			set {
				this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, value.X, value.Y);
			}
		}

		public void Scale(float scale) {
			this.Scale(scale, scale);
		}

		public void Scale(float widthScale, float heightScale) {
			var width = this.Bounds.Width * widthScale;
			var height = this.Bounds.Height * heightScale;
			// Convert.ToInt32 rounds halves to the nearest even number: a width of 5 scaled by 1.5
			// gives 7.5 and becomes 8, while 2.5 becomes 2.
			this.Size = new Point(Convert.ToInt32(width), Convert.ToInt32(height));
		}

		public UIElement(UIElement parent)
			: this(parent, "") {
		}

		public UIElement(UIElement parent, string name) {
			this.Parent = parent;
			this.Children = new UIElementCollection();
			this.Name = name;
			this.Bounds = new Rectangle(0, 0, 1, 1);
			this.IsEnabled = true;
			this.Opacity = 1;
			// Defaults to the parent's current child count, for example 3 for a parent with three
			// children, so if this element is then added it sorts after them.
			this.DrawOrder = parent == null ? 0 : parent.Children.Count;
			this.Tag = null;
		}

		public virtual void Update(GameTime gameTime, UserInterface root) {
			var orderedChildren = Children.OrderBy(t => t.DrawOrder);
			foreach (var item in orderedChildren) {
				item.Update(gameTime, root);
			}
		}
		
		public virtual void Draw(GameTime gameTime, UserInterface root) {
			var orderedChildren = Children.OrderBy(t => t.DrawOrder);
			foreach (var item in orderedChildren) {
				item.Draw(gameTime, root);
			}
		}
		


		public virtual void GotFocus(UIElement fromElement) {

		}

		public virtual void LostFocus(UIElement toElement) {

		}

		public UIElement HitTest(Point p) {
			// A point outside this element's bounds also misses all of its children. On a hit, the
			// deepest matching element is returned.
			if (!this.Bounds.Contains(p)) {
				return null;
			}
			foreach (var item in this.Children.OrderByDescending(t => t.DrawOrder)) {
				var hitResult = item.HitTest(p);
				if (hitResult != null) {
					return hitResult;
				}
			}
			return this;
		}

		public UserInterface FindRoot() {
			if (this is UserInterface) {
				return this as UserInterface;
			}

			if (this.Parent == null) {
				return null;
			}

			return this.Parent.FindRoot();
		}

		public void SetFocus() {
			var ui = this.FindRoot();
			if (ui != null) {
				ui.SetFocus(this);
			}
		}

		public virtual void Unload() {
			for (int i = 0; i < this.Children.Count; i++) {
				this.Children[i].Unload();
			}
			this.Children.Clear();
		}
		
		

	}
}
