/*
 * Holds an item's integer id and its title as a plain value pair, both set together by the
 * constructor.
 */
#region

using System;
using System.Data.SqlClient;

#endregion
namespace Alchemy
{
	#region --- Custom Type: AuItem ------------
	/// <summary>
	/// User Item structure
	/// </summary>
	public struct AuItem
	{
		public int ItemId;
		public string Title;

		public AuItem(int nItemId, string sTitle)
		{
			ItemId = nItemId;
			Title = sTitle;
		}
	}
	#endregion
}
