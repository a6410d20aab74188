/*
 * PropertySetter that writes a float value into the target TextComponent's Alpha.
 */
namespace TalneTix.GameFramework {
	public class TextAlphaSetter : PropertySetter<TextComponent, float> {
		public TextAlphaSetter(TextComponent target)
			: base(target) {
		}

		public override void SetValue(float value) {
			Target.Alpha = value;
		}
	}
}
