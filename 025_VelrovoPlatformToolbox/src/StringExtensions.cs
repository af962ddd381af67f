using System;
using System.Text;
using System.Xml.Serialization;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Provides conversions based on <see cref="string"/> type extensions.
	/// </summary>
	public static class StringExtensions
	{		

		/// <summary>
		/// Converts the string to have the first character uppercased and the rest of the string lowercased
		/// </summary>
		public static string ToProper(this string s)
		{
			// An empty string returns empty. Casing follows the current culture.
			if (s.Length > 1)
			{
				return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
			}
			else
				return s.ToUpper();
		}


		// ============================================================
		// Simple ellipis functionality for strings
		// ============================================================

		/// <summary>
		/// Trims the first characters up til a specific count from the provided string.
		/// </summary>
		/// <param name="s">The string to convert</param>
		/// <param name="characters">The amount of characters to remove from the start of the string</param>
		public static string CutStart(this string s, int characters)
		{
			// A negative count is treated as zero.
			if (s.Length <= characters)
				return "";
			else
				return s.Substring(characters >= 0 ? characters : 0);
		}

		/// <summary>
		/// Trims the last characters up til a specific count from the provided string.
		/// </summary>
		/// <param name="s">The string to convert</param>
		/// <param name="characters">The amount of characters to remove from the end of the string</param>
		public static string CutEnd(this string s, int characters)
		{
			if (s.Length <= characters)
				return "";
			else
				return s.Substring(0, s.Length - (characters >= 0 ? characters : 0));
		}


		/// <summary>
		/// Inserts ... at the given part position of the string, if the string exceeds the number of segments given.
		/// <para>
		/// Defaults to show the first 2 & last 2, folder strings.
		/// </para>
		/// </summary>
		/// <param name="keepEnd">The number of segments to keep from the end</param>
		/// <param name="elementSeperator">The character to split at</param>
		static public string Ellipsis(this string s, char elementSeperator = '\\', int keepStart = 2, int keepEnd = 2, int keepEllipsis = 2)
		{
			string ellipisStringToReplace = elementSeperator + "...";

			string[] parts = s.Split(elementSeperator); 

			// The middle segments become "..." and a run of them is then shortened to
			// keepEllipsis. For example, "a\b\c\d\e\f\g" with the defaults gives
			// "a\b\...\...\f\g".
			for (int i = keepStart; i < parts.Length - keepEnd; i++)
				parts[i] = "...";

			StringBuilder _ell = new StringBuilder();
			for (int i = 0; i < keepEllipsis; i++)
				_ell.Append(ellipisStringToReplace);
			var ell = _ell.ToString();
			// ellMore is one "..." segment longer than ell. Replacing it again and again shrinks
			// any longer run to exactly keepEllipsis.
			var ellMore = _ell.Append(ellipisStringToReplace).ToString();
			string result = parts.ToFlatString(elementSeperator.ToString());

			// replace continuous ellipis strings
			while (result.Contains(ellMore))
				result = result.Replace(ellMore, ell);

			return result;
		}


		// ============================================================
		// Simple hash functionality for strings
		// ============================================================

		/// <summary>
		/// Returns a pseude hash number (long value) based on the declaring string instance.
		/// </summary>
		public static long GetHash(this string s)
		{
			// This is a 31-multiplier polynomial hash. The long arithmetic wraps on overflow, and
			// the result is the same on every run, unlike string.GetHashCode.
			long hash = 1125899906842597L; // prime

			s.ForEach((c) =>
			{
				hash = 31 * hash + c;
			});
			
			return hash;
		}


		/// <summary>
		/// Can be used to construct rather large uri strings in chunks (the .NET implemzntation is too limited in case the input string is large)
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string UriEscape(this string s)
		{
			// Uri.EscapeDataString has a length limit, so the text is escaped in chunks of 32000.
			// A surrogate pair split at a chunk edge is not handled.
			int partCount = s.Length / 32000;
			var sb = new StringBuilder();
			for (int i = 0; i < partCount; i++)
				sb.Append(Uri.EscapeDataString(s.Substring(i*32000, 32000)));

			sb.Append(Uri.EscapeDataString(s.Substring(partCount*32000)));

			return sb.ToString();
		}
	}
}
