/*
 * Turns an integer into ordinal text; a tens digit of 1 forces th, so 112 gives 112th but 122
 * gives 122nd.
 */
namespace TalneTix.GameFramework
{
	public static class StringUtilities
	{
		public static string GetOrdinal(int input)
		{
			// Zero gets no suffix.
			if (input == 0)
				return "0";
			
			string result = input.ToString();
			int lastDigit = input % 10;
			int tensDigit = (input / 10) % 10;

			if (tensDigit == 1)
				return result + "th";

			switch (lastDigit)
			{
				case 1:
					return result + "st";

				case 2:
					return result + "nd";

				case 3:
					return result + "rd";

				default:
					return result + "th";
			}
		}
	}
}
