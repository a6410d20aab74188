/*
 * PropertySetter that writes a Vector2 value into the target TextComponent's Position field.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class TextPositionSetter : PropertySetter<TextComponent, Vector2> {
		public TextPositionSetter(TextComponent target)
			: base(target) {
		}

		public override void SetValue(Vector2 value) {
			Target.Position = value;
		}
	}
}
