// Test helper: the files a process needs (settings where the program reads them, folder file, .ald
// database, change list) in a folder of their own, and the PostgreSQL database of the tests.
using System;
using System.IO;
using System.Windows.Forms;
using ElvoLix;
using Npgsql;

namespace Tests
{
	public class Fixture : IDisposable
	{
		public readonly string Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "elvolix-" + Guid.NewGuid().ToString("N"));

		/// <summary>Where the programs read their settings: beside the running executable.</summary>
		public static readonly string SettingsFile = System.IO.Path.ChangeExtension(Application.ExecutablePath, ".xml");

		/// <summary>ELVOLIX_TEST_DB, as .ci/run sets it, else the role and database it makes.</summary>
		public static readonly string ConnectionString = Environment.GetEnvironmentVariable("ELVOLIX_TEST_DB")
			?? "Provider=PostgreSQL;Data Source=127.0.0.1;Initial Catalog=elvolix;User ID=elvolix;Password=elvolix";

		public Fixture()
		{
			Directory.CreateDirectory(Folder);
			File.Delete(SettingsFile);
		}

		public string Path(string sName)
		{
			return System.IO.Path.Combine(Folder, sName);
		}

		public string Database(params string[] aGroups)
		{
			string sXml = "<Database>";
			foreach (string sGroup in aGroups)
				sXml += "<Group name=\"" + sGroup + "\" />";
			File.WriteAllText(Path("archive.ald"), sXml + "</Database>");
			return Path("archive.ald");
		}

		/// <summary>A folder file as the designer saves it; sNodes holds its node elements.</summary>
		public string FolderFile(string sDatabase, string sNodes)
		{
			File.WriteAllText(Path("folders.xml"), "<?xml version=\"1.0\" encoding=\"us-ascii\"?><XML><TreeView>" + sNodes +
				"</TreeView><Database AlchemyDatabase=\"" + sDatabase + "\" UseIntegratedSecurity=\"True\" AlchemyDatabaseAdminPassword=\"\" /></XML>");
			return Path("folders.xml");
		}

		public string ChangeList(params string[] aValues)
		{
			ChangeList list = new ChangeList();
			list.CreateNewFile(Path("changes.xml"));
			foreach (string sValue in aValues)
				list.AddValue(sValue);
			list.SaveFile(Path("changes.xml"));
			return Path("changes.xml");
		}

		public static CreatorSettings Settings()
		{
			CreatorSettings settings = new CreatorSettings(true);
			settings.LoadSettings(SettingsFile);
			return settings;
		}

		public static void AddProcess(string sRemark, bool bEnabled, string sNextRun, string sFolderFile, string sChangeQuery, string sChangeList, string sFolder1, string sFolder2, string sError)
		{
			Settings().SaveProcess(SettingsFile, -1, sRemark, bEnabled, 60, "01-01-2020 08:00", sNextRun, sFolderFile, ConnectionString,
				sChangeQuery, sChangeList, sFolder1, sFolder2, sError, true);
		}

		/// <summary>Runs SQL on the tests' PostgreSQL database, through the program's own connection string.</summary>
		public static void Sql(string sSql)
		{
			NpgsqlConnectionStringBuilder b = new NpgsqlConnectionStringBuilder();
			System.Data.Common.DbConnectionStringBuilder ole = new System.Data.Common.DbConnectionStringBuilder();
			ole.ConnectionString = ConnectionString;
			b.Host = ole["Data Source"].ToString();
			b.Database = ole["Initial Catalog"].ToString();
			b.Username = ole["User ID"].ToString();
			b.Password = ole["Password"].ToString();
			using (NpgsqlConnection conn = new NpgsqlConnection(b.ConnectionString))
			{
				conn.Open();
				new NpgsqlCommand(sSql, conn).ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			File.Delete(SettingsFile);
			Directory.Delete(Folder, true);
		}
	}
}
