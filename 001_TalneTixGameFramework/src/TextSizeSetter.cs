/*
 * PropertySetter that writes a float value into the target TextComponent's Size.
 */
namespace TalneTix.GameFramework {
	public class TextSizeSetter : PropertySetter<TextComponent, float> {
		public TextSizeSetter(TextComponent target)
			: base(target) {
		}

		public override void SetValue(float value) {
			Target.Size = value;
		}
	}
}
