#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Writes each float passed to SetValue into the Alpha of the SpriteComponent it was
	/// constructed with.
	/// </summary>
	public class SpriteAlphaSetter : PropertySetter<SpriteComponent, float>
	{
		public SpriteAlphaSetter(SpriteComponent target)
			: base(target)
		{
		}

		public override void SetValue(float value)
		{
			Target.Alpha = value;
		}
	}
}
