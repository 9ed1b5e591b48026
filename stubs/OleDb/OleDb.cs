// Stand-in for System.Data.OleDb, which Mono leaves unimplemented here ("OleDb is not implemented").
// Only the members that ElvoLix calls, compiled into ElvoLix.exe from source, so that these types
// take precedence over System.Data's (warning CS0436). The work is handed on to Npgsql and a
// PostgreSQL server: the OLE DB connection string's keywords are taken into Npgsql's, and provider
// errors come back as OleDbException with OLE DB's HRESULTs.
using System.Data.Common;
using System.Runtime.InteropServices;
using Npgsql;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal readonly NpgsqlConnection Connection;

		public OleDbConnection(string sConnectionString)
		{
			Connection = new NpgsqlConnection(ToNpgsql(sConnectionString));
		}

		public void Open()
		{
			try
			{
				Connection.Open();
			}
			catch (Exception ex)
			{
				throw OleDbException.From(ex);
			}
		}

		public void Close()
		{
			Connection.Close();
		}

		/// <summary>
		/// Data Source (a host, or host,port) or Server, Port, Initial Catalog or Database, User ID
		/// and Password are taken over; Provider and the other keywords have no meaning here.
		/// </summary>
		private static string ToNpgsql(string sConnectionString)
		{
			DbConnectionStringBuilder source = new DbConnectionStringBuilder();
			source.ConnectionString = sConnectionString;
			NpgsqlConnectionStringBuilder target = new NpgsqlConnectionStringBuilder();
			foreach (string sKey in source.Keys)
			{
				string sValue = source[sKey].ToString();
				switch (sKey.ToLower().Replace(" ", ""))
				{
					case "datasource":
					case "server":
						string[] asHost = sValue.Split(',', ':');
						target.Host = asHost[0];
						if (asHost.Length > 1)
							target.Port = int.Parse(asHost[1]);
						break;
					case "port":
						target.Port = int.Parse(sValue);
						break;
					case "initialcatalog":
					case "database":
						target.Database = sValue;
						break;
					case "userid":
					case "uid":
						target.Username = sValue;
						break;
					case "password":
					case "pwd":
						target.Password = sValue;
						break;
				}
			}
			return target.ConnectionString;
		}
	}

	public class OleDbCommand
	{
		private readonly NpgsqlCommand m_Command;

		public OleDbCommand(string sCommandText, OleDbConnection connection)
		{
			m_Command = new NpgsqlCommand(sCommandText, connection.Connection);
		}

		public OleDbDataReader ExecuteReader()
		{
			try
			{
				return new OleDbDataReader(m_Command.ExecuteReader());
			}
			catch (Exception ex)
			{
				throw OleDbException.From(ex);
			}
		}
	}

	public class OleDbDataReader
	{
		private readonly NpgsqlDataReader m_Reader;

		internal OleDbDataReader(NpgsqlDataReader reader)
		{
			m_Reader = reader;
		}

		public bool Read()
		{
			try
			{
				return m_Reader.Read();
			}
			catch (Exception ex)
			{
				throw OleDbException.From(ex);
			}
		}

		public object this[int nOrdinal]
		{
			get { return m_Reader[nOrdinal]; }
		}
	}

	public class OleDbException : ExternalException
	{
		/// <summary>DB_E_ERRORSINCOMMAND: the command text has an error.</summary>
		public const int DB_E_ERRORSINCOMMAND = unchecked((int)0x80040E14);
		/// <summary>E_FAIL: any other failure of the provider.</summary>
		public const int E_FAIL = unchecked((int)0x80004005);

		public OleDbException(string sMessage, int nErrorCode, Exception inner) : base(sMessage, inner)
		{
			HResult = nErrorCode;
		}

		/// <summary>
		/// PostgreSQL's class 42 (syntax error or access rule violation: a bad statement, an
		/// unknown table or column) is an error in the command text; the rest is E_FAIL.
		/// </summary>
		internal static OleDbException From(Exception ex)
		{
			PostgresException pe = ex as PostgresException;
			int nErrorCode = (pe != null && pe.SqlState.StartsWith("42")) ? DB_E_ERRORSINCOMMAND : E_FAIL;
			return new OleDbException(ex.Message, nErrorCode, ex);
		}
	}
}
