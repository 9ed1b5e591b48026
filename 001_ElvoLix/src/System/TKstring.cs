/*
 * Case-insensitive string comparison helpers declared in the System namespace, so they are
 * reachable wherever System is imported. Both methods catch every exception and return -1 instead,
 * so a failing call reads as "not equal" rather than throwing.
 */
using System;

namespace System
{
	/// <summary>
	/// Holds only static methods and keeps no state.
	/// </summary>
	public class TKstring
	{
		/// <summary>
		/// Compares two strings, caseinsensitive
		/// </summary>
		/// <param name="str1">the first string to compare</param>
		/// <param name="str2">the second string to compare</param>
		/// <returns>less than zero if str1 is less than str2
		/// zero if str1 equals str2
		/// greater than zero if str1 is greater than str2
		/// </returns>
		public static int CompareNoCase(string str1, string str2)
		{
			try
			{
				// ToLower uses the current culture. A null str1 or str2 throws inside ToLower and
				// the catch returns -1, so ("abc", null) gives -1.
				return str1.ToLower().CompareTo(str2.ToLower());
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// Compares a limited part of a string at the start for content, caseinsensitive
		/// </summary>
		/// <param name="str1">string to compare</param>
		/// <param name="str2">string to comapre to</param>
		/// <param name="nLen">length of the part to compare</param>
		/// <returns>-1 if not the same, 0 if the same</returns>
		public static int CompareCountNoCase(string str1, string str2, int nLen)
		{
			try
			{
				// Compares at most nLen characters from position 0 of each string, ignoring case,
				// and turns any nonzero result into -1. So ("ABCdef", "abcxyz", 3) gives 0, while
				// ("ab", "abc", 5) gives -1 because the shorter string runs out first; a negative
				// nLen throws and is caught as -1.
				return string.Compare(str1, 0, str2, 0, nLen, true) == 0 ? 0 : -1;
			}
			catch
			{
				return -1;
			}
		}

	}
}
