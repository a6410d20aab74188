using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Various utilities dealing specifically with GamerServices in our framework.
	/// </summary>
	public class GamerServiceUtilities
	{
		/// <summary>
		/// The value here is always false.
		/// </summary>
		public static bool GuideVisible()
		{
			return false;
		}
	}
}
