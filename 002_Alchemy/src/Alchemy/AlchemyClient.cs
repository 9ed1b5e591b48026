using System;
using AdvAlchemy;

namespace Alchemy
{
	/// <summary>
	/// Client of the Alchemy document database: opens a database, reads its security groups,
	/// walks and creates folders, secures them and builds the database. A call that fails returns
	/// false, and GetError tells why.
	/// </summary>
	public class AlchemyClient
	{
		private AdvAlchemy.Application m_Application = null;
		private string m_sError = "";

		public AlchemyClient(auLicense enuLicense)
		{
			LoadAlchemy(enuLicense);
		}

		public string GetError()
		{
			return m_sError;
		}

		public bool IsAlchemyLoaded()
		{
			return m_Application != null;
		}

		public bool LoadAlchemy(auLicense enuLicense)
		{
			try
			{
				m_Application = new AdvAlchemy.Application((int)enuLicense);
				return true;
			}
			catch (Exception ex)
			{
				m_Application = null;
				m_sError = "Error loading Alchemy: " + ex.Message;
				return false;
			}
		}

		public bool SelectDatabase(string sDatabase, ref Database oDatabase)
		{
			return SelectDatabase(sDatabase, ref oDatabase, "", "", "");
		}

		/// <summary>
		/// An empty user logs on with integrated security; an empty server is this machine.
		/// </summary>
		public bool SelectDatabase(string sDatabase, ref Database oDatabase, string sServer, string sUser, string sPassword)
		{
			try
			{
				if (!IsAlchemyLoaded())
				{
					m_sError = "Alchemy not loaded";
					return false;
				}
				if (sDatabase == "")
				{
					m_sError = "No Alchemy database defined";
					return false;
				}
				oDatabase = m_Application.OpenDatabase(sDatabase, sServer, sUser, sPassword);
				return true;
			}
			catch (Exception ex)
			{
				m_sError = "Error opening database [" + sDatabase + "]: " + ex.Message;
				return false;
			}
		}

		public bool GetDatabaseSecurityGroups(string sDatabase, string sUser, string sPassword, ref string[] aGroups)
		{
			Database oDatabase = null;
			if (!SelectDatabase(sDatabase, ref oDatabase, "", sUser, sPassword))
				return false;
			aGroups = oDatabase.SecurityGroups;
			return true;
		}

		/// <summary>
		/// Walks the backslash path below oItem and leaves oItem on its last folder. Names are
		/// compared without case unless bCaseSensitive; a folder that is missing is created when
		/// bCreate, else the walk fails and oItem stays where it was.
		/// </summary>
		public bool NavigateToFolder(ref Item oItem, string sPath, bool bCaseSensitive, bool bCreate)
		{
			try
			{
				Item oCurrent = oItem;
				foreach (string sName in sPath.Split('\\'))
				{
					if (sName == "")
						continue;
					Item oNext = null;
					foreach (Item oFolder in oCurrent.Folders)
					{
						if (bCaseSensitive ? oFolder.Title == sName : TKstring.CompareNoCase(oFolder.Title, sName) == 0)
						{
							oNext = oFolder;
							break;
						}
					}
					if (oNext == null)
					{
						if (!bCreate)
						{
							m_sError = "Folder [" + sName + "] of [" + sPath + "] not found";
							return false;
						}
						oNext = oCurrent.AddFolder(sName);
					}
					oCurrent = oNext;
				}
				oItem = oCurrent;
				return true;
			}
			catch (Exception ex)
			{
				m_sError = "Error navigating to folder [" + sPath + "]: " + ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Null rights give the group the database's default rights.
		/// </summary>
		public bool AddDatabaseSecurityGroupToFolder(ref Item oFolder, string sGroup, string sRights)
		{
			try
			{
				oFolder.AddSecurityGroup(sGroup, sRights);
				return true;
			}
			catch (Exception ex)
			{
				m_sError = "Error adding security group [" + sGroup + "]: " + ex.Message;
				return false;
			}
		}

		public bool Build(string sDatabase, string sServer, string sUser, string sPassword, int nOptions, bool bShowProgress)
		{
			Database oDatabase = null;
			if (!SelectDatabase(sDatabase, ref oDatabase, sServer, sUser, sPassword))
				return false;
			try
			{
				oDatabase.Build(nOptions);
				return true;
			}
			catch (Exception ex)
			{
				m_sError = "Error building database [" + sDatabase + "]: " + ex.Message;
				return false;
			}
		}
	}
}
