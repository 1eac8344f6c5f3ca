using System.Linq;

namespace TelleRen
{
	public static class GenUtil
	{
		/// <summary>
		/// The string's letters and digits, in order; everything else is dropped.
		/// </summary>
		public static string AlphaNumeric(string text)
		{
			return new string(text.Where(char.IsLetterOrDigit).ToArray());
		}
	}
}
