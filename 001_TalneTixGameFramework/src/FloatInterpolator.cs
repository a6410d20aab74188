/*
 * Blends two floats with the weights Interpolator computes for the chosen curve; the default
 * constructor runs from 0 to 1 on the base class's cubic curve.
 */
namespace TalneTix.GameFramework
{
	public class FloatInterpolator : Interpolator<float>
	{
		public FloatInterpolator()
		{
			StartValue = 0;
			EndValue = 1;
		}

		public FloatInterpolator(
			float startValue,
			float endValue,
			InterpolationType interpolationType)
		{
			StartValue = startValue;
			EndValue = endValue;
			this.InterpolationType = interpolationType;
		}

		public override float GetValueAt(float amount)
		{
			float multiplier1;
			float multiplier2;
			GetInterpolation(amount, out multiplier1, out multiplier2);

			// E.g. start 10, end 20, linear weighting at amount 0.25: weights 0.75 and 0.25 give
			// 12.5.
			return (multiplier1 * StartValue) + (multiplier2 * EndValue);
		}
	}
}
