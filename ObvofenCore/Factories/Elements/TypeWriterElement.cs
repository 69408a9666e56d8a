/*
 * Reveals a string one character at a time. Update adds one to ShownCharCount each time more than
 * 40 ms of game time has gathered, and Draw renders that prefix centred on CenterPoint, with an
 * optional offset shadow. StartTyping swaps in new text and restarts the reveal from zero
 * characters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obvofen.Core.Factories.Elements {
	/// <summary>
	/// Represents a Type Writer implementation for a UI Element.
	/// </summary>
	public sealed class TypeWriterElement : UIElement {
		public string Text { get; private set; }
		public UIFont Font { get; set; }
		public UIFontSize FontSize { get; set; }
		public Color FontColor { get; set; }
		public bool DropShadow { get; set; }
		public Color DropShadowColor { get; set; }
		public int DropShadowOffset { get; set; }
		public float DropShadowOpacity { get; set; }
		public int ShownCharCount { get; private set; }
		public Vector2 CenterPoint { get; set; }
		private TimeSpan accumulator = TimeSpan.Zero;

		public TypeWriterElement(UIElement owner, UIFont font, UIFontSize size)
			: this(owner, font, size, "", "") { }

		public TypeWriterElement(UIElement owner, UIFont font, UIFontSize size, string text, string name)
			: base(owner, name) {
			this.Text = text;
			this.Font = font;
			this.FontSize = size;
			this.FontColor = Color.White;
			this.DropShadow = false;
			this.DropShadowColor = Color.Black;
			this.DropShadowOffset = 2;
			this.DropShadowOpacity = 1;
			this.ShownCharCount = 0;
		}

		public override void Draw(GameTime gameTime, UserInterface root) {
			base.Draw(gameTime, root);

			Vector2 pos = this.CenterPoint;
			string subStr = Text.Substring(0, ShownCharCount);
			// The centring uses the whole text rather than the shown prefix, so the start point
			// stays fixed while characters appear. Null characters are stripped before measuring
			// and drawing.
			var offset = this.Font[FontSize].MeasureString(Text.Replace("\0", "")) * 0.5f;
			pos -= offset;
			if (DropShadow) {
				var shadowPos = pos + new Vector2(DropShadowOffset, DropShadowOffset);
				// The shadow is drawn first so the main text covers it.
				root.SpriteBatch.DrawString(Font[FontSize], subStr.Replace("\0",""), shadowPos, DropShadowColor * Opacity * DropShadowOpacity);
			}
			root.SpriteBatch.DrawString(Font[FontSize], subStr.Replace("\0",""), pos, FontColor * Opacity);
		}

		public void StartTyping(string text) {
			this.ShownCharCount = 0;
			this.Text = text;
		}

		public override void Update(GameTime gameTime, UserInterface root) {
			base.Update(gameTime, root);


			this.accumulator += gameTime.ElapsedGameTime;

			if (ShownCharCount < Text.Length && accumulator > TimeSpan.FromMilliseconds(40)) {
				// Resetting to zero drops any excess time, so at most one character appears per
				// update. At about 16.7 ms per frame, that is one character every third frame (50
				// ms), or 20 characters a second.
				this.accumulator = TimeSpan.Zero;
				ShownCharCount += 1;
			}

		}
	}
}
