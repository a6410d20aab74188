using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework {
	public class TextComponent : Renderable2dComponent {
		public Color Color;
		/// <summary>
		/// Controls whether the position and size of the text are in Homogenous 2d coordinates,
		/// or screen pixels. If Homogenous, size is a multiple of the screen height (a size of
		/// 1.0 means the text will have as many lines as fit in the screen height). If
		/// WorldPixel, then the size is in pixels.
		/// </summary>
		public CoordinateSystem2d CoordinateSystem;
		public int GroupId;
		public SpriteFont Font;
		public TextHorizontalAlignment HorizontalAlignment;
		public bool IsShadowed;
		public Vector2 Position;
		public float Size;
		public float Alpha = 1;
		public StringBuilder TextBuilder;

		public TextComponent() {
			InitializeDefaults();
			TextBuilder = new StringBuilder(10);
		}

		public TextComponent(int stringCapacity) {
			InitializeDefaults();
			TextBuilder = new StringBuilder(stringCapacity);
		}


		/// <summary>
		/// CoordinateSystem, GroupId and IsShadowed are not copied; the copy takes its defaults
		/// instead.
		/// </summary>
		public TextComponent Clone() {
			TextComponent textCopy = new TextComponent();
			textCopy.Alpha = this.Alpha;
			textCopy.Color = this.Color;
			textCopy.Font = this.Font;
			textCopy.HorizontalAlignment = this.HorizontalAlignment;
			textCopy.Position = this.Position;
			textCopy.Size = this.Size;
			// The copy gets its own builder so later edits to either text stay separate.
			textCopy.TextBuilder = new StringBuilder(this.TextBuilder.ToString(), this.TextBuilder.Capacity);
			textCopy.Visible = this.Visible;

			return textCopy;
		}

		public void SetNaturalSize(GraphicsDevice graphics) {
			if (Font == null) { return; }

			if (CoordinateSystem == CoordinateSystem2d.Homogenous) {
				// By default, size is line height vs. screen height.
				Size = GetNaturalSize(Font, graphics);
			}
			else {
				// Size is font vertical pixels.
				Size = Font.LineSpacing;
			}
		}

		public void WrapText(int lineLength) {
			string text = TextBuilder.ToString();
			if (string.IsNullOrEmpty(text)) {
				return;
			}

			string wrappedText = "";

			// There appears to be a bug with SpriteFont.MeasureString() that sometimes adds a newline.
			text = text.Replace("\n", "");

			// First see if it fits with no wrapping.
			while (text.Length > 0) {
				if (text.Length <= lineLength) {
					wrappedText += text;
					text = "";
				}
				else {
					// text is longer than a line.

					// Work backward to find a convenient spot to add a newline.
					int lastCharIndex = lineLength - 1;
					// The scan stops at index 1, so a space at index 0 is never chosen as a break
					// point.
					for (; lastCharIndex > 0; lastCharIndex--) {
						if (text[lastCharIndex] == ' ') {
							break;
						}
					}

					// If we couldn't find a space, split at the line length.
					if (lastCharIndex == 0) {
						// Without a space, the line is cut at exactly lineLength characters.
						lastCharIndex = lineLength - 1;
					}

					// A break at a space keeps that space at the end of the line.
					wrappedText += text.Substring(0, lastCharIndex + 1) + '\n';
					text = text.Substring(lastCharIndex + 1);
				}
			}

			// Rewrites the builder in place, so references to TextBuilder stay valid.
			TextBuilder.Length = 0;
			TextBuilder.Append(wrappedText);
		}

		private void InitializeDefaults() {
			Color = Color.White;
			HorizontalAlignment = TextHorizontalAlignment.Left;
			IsShadowed = false;
			Position = Vector2.Zero;
			Size = 0.1f;
		}

		/// <summary>
		/// Returns one line height as a fraction of the viewport height.
		/// </summary>
		public static float GetNaturalSize(SpriteFont font, GraphicsDevice graphics) {
			return (float)font.LineSpacing / graphics.Viewport.Height;
		}
	}
}
