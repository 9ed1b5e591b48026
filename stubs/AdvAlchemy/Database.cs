// Stand-in for the document database's COM API (AdvAlchemy), which can't be had here.
// A database is a small XML file (.ald):
//   <Database>
//     <Group name="Sales" />                         the database's security groups
//     <Folder id="1" name="Clients">                 the folder tree, each folder with its groups
//       <Group name="Sales" />
//     </Folder>
//   </Database>
// Changes to folders are saved to that file at once.
using System;
using System.Collections.Generic;
using System.Xml;

namespace AdvAlchemy
{
	public class Database
	{
		private readonly string m_sPath;
		internal readonly XmlDocument Document = new XmlDocument();

		internal Database(string sPath)
		{
			m_sPath = sPath;
			Document.XmlResolver = null;
			Document.Load(sPath);
		}

		public string[] SecurityGroups
		{
			get
			{
				List<string> aGroups = new List<string>();
				foreach (XmlElement group in Document.DocumentElement.SelectNodes("Group"))
					aGroups.Add(group.GetAttribute("name"));
				return aGroups.ToArray();
			}
		}

		/// <summary>
		/// ID 0 is the database's root folder.
		/// </summary>
		public Item GetItemByID(int nID)
		{
			if (nID == 0)
				return new Item(this, Document.DocumentElement);
			XmlElement folder = (XmlElement)Document.DocumentElement.SelectSingleNode("//Folder[@id='" + nID + "']");
			if (folder == null)
				throw new ArgumentException("No item with ID " + nID);
			return new Item(this, folder);
		}

		/// <summary>
		/// Builds (indexes) the database: records when, and how many folders it holds.
		/// </summary>
		public void Build(int nOptions)
		{
			XmlElement root = Document.DocumentElement;
			root.SetAttribute("built", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
			root.SetAttribute("folders", root.SelectNodes("//Folder").Count.ToString());
			Save();
		}

		internal int NewID()
		{
			int nID = 0;
			foreach (XmlElement folder in Document.SelectNodes("//Folder"))
				nID = Math.Max(nID, int.Parse(folder.GetAttribute("id")));
			return nID + 1;
		}

		internal void Save()
		{
			Document.Save(m_sPath);
		}
	}
}
