// Stand-in for the document database's COM API (AdvAlchemy), which can't be had here.
// An item is a folder of the database (ID 0 its root); see Database.cs for the file it lives in.
using System.Collections.Generic;
using System.Xml;

namespace AdvAlchemy
{
	public class Item
	{
		private readonly Database m_Database;
		private readonly XmlElement m_Element;

		internal Item(Database database, XmlElement element)
		{
			m_Database = database;
			m_Element = element;
		}

		public string Title
		{
			get { return m_Element.GetAttribute("name"); }
		}

		public Item[] Folders
		{
			get
			{
				List<Item> aFolders = new List<Item>();
				foreach (XmlElement folder in m_Element.SelectNodes("Folder"))
					aFolders.Add(new Item(m_Database, folder));
				return aFolders.ToArray();
			}
		}

		public Item AddFolder(string sTitle)
		{
			XmlElement folder = m_Database.Document.CreateElement("Folder");
			folder.SetAttribute("id", m_Database.NewID().ToString());
			folder.SetAttribute("name", sTitle);
			m_Element.AppendChild(folder);
			m_Database.Save();
			return new Item(m_Database, folder);
		}

		/// <summary>
		/// Gives a database security group rights on this folder; a group it holds already is kept
		/// once, with the new rights. Null rights are the database's default rights.
		/// </summary>
		public void AddSecurityGroup(string sGroup, string sRights)
		{
			if (m_Element == m_Database.Document.DocumentElement)
				throw new System.InvalidOperationException("The root folder takes no security groups");
			bool bKnown = false;
			foreach (string sKnown in m_Database.SecurityGroups)
				bKnown |= sKnown == sGroup;
			if (!bKnown)
				throw new System.ArgumentException("Security group not in database: " + sGroup);
			XmlElement group = null;
			foreach (XmlElement known in m_Element.SelectNodes("Group"))
				if (known.GetAttribute("name") == sGroup)
					group = known;
			if (group == null)
			{
				group = m_Database.Document.CreateElement("Group");
				group.SetAttribute("name", sGroup);
				m_Element.InsertBefore(group, m_Element.FirstChild);
			}
			if (sRights != null)
				group.SetAttribute("rights", sRights);
			m_Database.Save();
		}
	}
}
