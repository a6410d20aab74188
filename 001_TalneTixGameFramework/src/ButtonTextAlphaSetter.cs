/*
 * Writes each float passed to SetValue into the Alpha of the ButtonText it was constructed with.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace TalneTix.GameFramework
{
	public class ButtonTextAlphaSetter : PropertySetter<ButtonText, float>
	{
		public ButtonTextAlphaSetter(ButtonText target)
			: base(target)
		{
		}

		public override void SetValue(float value)
		{
			Target.Alpha = value;
		}
	}
}
