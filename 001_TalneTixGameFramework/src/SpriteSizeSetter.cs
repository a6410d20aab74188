#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Writes each Vector2 passed to SetValue into the Size of the SpriteComponent it was
	/// constructed with.
	/// </summary>
	public class SpriteSizeSetter : PropertySetter<SpriteComponent, Vector2>
	{
		public SpriteSizeSetter(SpriteComponent target)
			: base(target)
		{
		}

		public override void SetValue(Vector2 value)
		{
			Target.Size = value;
		}
	}
}
