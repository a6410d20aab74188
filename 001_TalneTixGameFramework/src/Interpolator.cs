/*
 * Base for interpolators: subclasses combine StartValue and EndValue using the two weights
 * GetInterpolation derives from amount and InterpolationType, which starts as Cubic.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public abstract class Interpolator<T>
	{
		public InterpolationType InterpolationType;
		public T StartValue;
		public T EndValue;

		public Interpolator()
		{
			this.InterpolationType = InterpolationType.Cubic;
		}

		public abstract T GetValueAt(float amount);

		/// <summary>
		/// The weights always sum to 1. At amount 0.5 the second weight is 0.5 for Cubic, 0.125 for
		/// Accelerating and 0.875 for Decelerating; the accelerating, decelerating and linear
		/// branches do not clamp amount.
		/// </summary>
		protected void GetInterpolation(
			float amount,
			out float multiplier1,
			out float multiplier2)
		{
			if (this.InterpolationType == InterpolationType.Cubic)
			{
				multiplier2 = MathHelper.SmoothStep(0, 1, amount);
			}
			else if (this.InterpolationType == InterpolationType.Accelerating)
			{
				multiplier2 = amount * amount * amount;
			}
			else if (this.InterpolationType == InterpolationType.Decelerating)
			{
				float complement = 1 - amount;
				multiplier2 = 1 - (complement * complement * complement);
			}
			else
			{
				multiplier2 = amount;
			}
			multiplier1 = 1 - multiplier2;
		}

	}
}
