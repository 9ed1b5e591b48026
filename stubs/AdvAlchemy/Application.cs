// Stand-in for the document database's COM API (AdvAlchemy), which can't be had here.
// It stands for the installed program, not for a licence server: the licence kind it is given is
// accepted, and no credentials are checked.
using System.IO;

namespace AdvAlchemy
{
	public class Application
	{
		/// <summary>
		/// The licence kind (Alchemy.auLicense) is accepted as it is.
		/// </summary>
		public Application(int nLicense)
		{
		}

		/// <summary>
		/// Opens the database kept in the given .ald file; server, user and password are not checked.
		/// </summary>
		public Database OpenDatabase(string sPath, string sServer, string sUser, string sPassword)
		{
			if (!File.Exists(sPath))
				throw new FileNotFoundException("Database not found: " + sPath, sPath);
			return new Database(sPath);
		}
	}
}
