/*
 * Case-insensitive string comparisons that turn any exception into -1.
 */
using System;

namespace System
{
	/// <summary>
	/// String comparisons that ignore case.
	/// </summary>
	public class TKstring
	{
		public static int CompareNoCase(string str1, string str2)
		{
			try
			{
				return str1.ToLower().CompareTo(str2.ToLower());
			}
			catch
			{
				return -1; 
			}
		}

		public static int CompareCountNoCase(string str1, string str2, int nLen)
		{
			try
			{
				// Returns only 0 or -1, so this tests whether the first nLen characters are equal,
				// not their order.
				return string.Compare(str1, 0, str2, 0, nLen, true) == 0 ? 0 : -1;
			}
			catch
			{
				return -1;
			}
		}
	}
}
