/*
 * Keeps the values already handled as rows of a one-column DataSet, stored in an XML file with its
 * schema. CreateNewFile or LoadFile must run first, because AddValue, SaveFile and GetValueCount
 * all use the DataSet they build. Failures return false or -1 and leave the message for GetError.
 */
using System;
using System.Data;

namespace ElvoLix
{
	/// <summary>
	/// ChangeList - the values already handled, a row each (GetValueCount counts a value's rows)
	/// </summary>
	internal class ChangeList
	{
		#region Internal variables
		private DataSet dsChangeList;
		private string sError = "";
		#endregion

		public string GetError()
		{
			return sError;
		}

		public bool CreateNewFile(string sFilename)
		{
			try
			{
				dsChangeList = new DataSet();
				DataTable dt = dsChangeList.Tables.Add("Values");
				dt.Columns.Add("Value");
			
				// WriteSchema stores the column layout, so LoadFile can rebuild the table with
				// ReadSchema even when it has no rows yet.
				dsChangeList.WriteXml(sFilename, XmlWriteMode.WriteSchema);
			
				return true;
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				return false;
			}
		}

		public bool LoadFile(string sFilename)
		{
			try
			{
				dsChangeList = new DataSet();
				dsChangeList.ReadXml(sFilename, XmlReadMode.ReadSchema);
				return true;
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				return false;
			}
		}
		
		public bool SaveFile(string sFilename)
		{
			try
			{
				dsChangeList.WriteXml(sFilename, XmlWriteMode.WriteSchema);
				return true;
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				return false;
			}
		}

		public bool AddValue(string sValue)
		{
			try
			{
				DataRow dr = dsChangeList.Tables["Values"].NewRow();
				dr["Value"] = sValue;
				dsChangeList.Tables["Values"].Rows.Add(dr);
				return true;
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				return false;
			}
		}

		public int GetValueCount(string sValue)
		{
			try
			{
				// Quotes are doubled for the Select filter syntax, so O'Neil becomes O''Neil and
				// the value stays one string literal.
				string sEscaped = (sValue == null) ? null : sValue.Replace("'", "''");
				DataRow[] adr = dsChangeList.Tables["Values"].Select("Value = '" + sEscaped + "'");
				return adr.Length;
			}
			catch (Exception ex)
			{
				sError = ex.Message + "[" + sValue + "]";
				// -1 marks failure, because 0 is a valid count that means the value is new.
				return -1;
			}
		}
	}
}
