/*
 * Builds an ADO.NET connection and data adapter from a DataADOAdapter's connection string and a
 * select statement. The constructor chooses the provider family by scanning the string: OLE DB
 * when it names a provider other than MSDASQL, ODBC when it names a driver or MSDASQL, and SQL
 * Server otherwise. Each branch gives the select command a 30-second timeout and attaches a
 * command builder. All three map the default "Table" to the adapter's table name. Callers use the
 * exposed adapter and connection, then call close.
 */
using System;
using System.Data;

using BravoRo.Service.Entity;

using IDbConnection = System.Data.IDbConnection;
using DbDataAdapter = System.Data.Common.DbDataAdapter;
using OdbcCommandBuilder = System.Data.Odbc.OdbcCommandBuilder;
using OdbcCommand = System.Data.Odbc.OdbcCommand;
using OdbcConnection = System.Data.Odbc.OdbcConnection;
using OdbcDataAdapter = System.Data.Odbc.OdbcDataAdapter;
using OleDbCommandBuilder = System.Data.OleDb.OleDbCommandBuilder;
using OleDbCommand = System.Data.OleDb.OleDbCommand;
using OleDbConnection = System.Data.OleDb.OleDbConnection;
using OleDbDataAdapter = System.Data.OleDb.OleDbDataAdapter;
using SqlCommandBuilder = System.Data.SqlClient.SqlCommandBuilder;
using SqlCommand = System.Data.SqlClient.SqlCommand;
using SqlConnection = System.Data.SqlClient.SqlConnection;
using SqlDataAdapter = System.Data.SqlClient.SqlDataAdapter;
using DataRow = System.Data.DataRow;

namespace BravoRo.Service.Util
{
	public class DBContext
	{
		private DbDataAdapter da;
		private IDbConnection conn;

		public DbDataAdapter DbDataAdapter
		{
			set
			{
				da = value;
			}
			get
			{
				return da;
			}
		}

		public IDbConnection DbConnection
		{
			set
			{
				conn = value;
			}
			get
			{
				return conn;
			}
		}

		/// <summary>
		/// Examples: "Provider=SQLOLEDB;..." goes to OLE DB; "Provider=MSDASQL;..." fails the first
		/// test and goes to ODBC; "Server=s;Database=d" matches neither and goes to SqlConnection.
		/// The matches are case-sensitive substring checks.
		/// </summary>
		public DBContext( DataADOAdapter adoAdapter, String sql )
		{
			if( adoAdapter.ConnectionString.IndexOf( "Provider=" ) >= 0
				&& adoAdapter.ConnectionString.IndexOf( "Provider=MSDASQL" ) < 0 )
			{
				conn = new OleDbConnection( adoAdapter.ConnectionString );
				if( adoAdapter.ConnectionString.StartsWith( "Provider=msdaora;" ) )
				{
					// Applies only when the string begins with exactly "Provider=msdaora;". For
					// example, SELECT a as b FROM "dbo"."T" becomes SELECT a b FROM "T".
					sql = sql.Replace( "\"dbo\".", "" ).Replace( " as ", " " );
				}
				OleDbCommand command = new OleDbCommand( sql,
					( OleDbConnection ) conn );
				command.CommandTimeout = 30;
				da = new OleDbDataAdapter();
				OleDbDataAdapter da_ = ( OleDbDataAdapter ) da;
				da_.SelectCommand = command;
				OleDbCommandBuilder cb = new OleDbCommandBuilder( da_ );
				// The builder produces the insert, update and delete commands for the adapter.
				// Outside Jet and ACE, it wraps identifiers in double quotes.
				if( !isJetOLEDB( adoAdapter ) )
				{
					cb.QuotePrefix = "\"";
					cb.QuoteSuffix = "\"";
				}
			}
			else if( adoAdapter.ConnectionString.IndexOf( "Driver=" ) >= 0
				|| adoAdapter.ConnectionString.IndexOf( "Provider=MSDASQL" ) >= 0 )
			{
				conn = new OdbcConnection( adoAdapter.ConnectionString );
				OdbcCommand command = new OdbcCommand( sql,
					( OdbcConnection ) conn );
				command.CommandTimeout = 30;
				da = new OdbcDataAdapter();
				OdbcDataAdapter da_ = ( OdbcDataAdapter ) da;
				da_.SelectCommand = command;
				OdbcCommandBuilder cb = new OdbcCommandBuilder( da_ );
				if( !isJetOLEDB( adoAdapter ) )
				{
					cb.QuotePrefix = "\"";
					cb.QuoteSuffix = "\"";
				}
			}
			else
			{
				conn = new SqlConnection( adoAdapter.ConnectionString );
				SqlCommand command = new SqlCommand( sql,
					( SqlConnection ) conn );
				command.CommandTimeout = 30;
				da = new SqlDataAdapter();
				SqlDataAdapter da_ = ( SqlDataAdapter ) da;
				da_.SelectCommand = command;
				SqlCommandBuilder cb = new SqlCommandBuilder( da_ );
				if( !isJetOLEDB( adoAdapter ) )
				{
					cb.QuotePrefix = "\"";
					cb.QuoteSuffix = "\"";
				}
			}
			// "Table" is the default source name DbDataAdapter.Fill uses, so filled data lands in
			// a table named after adoAdapter.TableName.
			da.TableMappings.Add( "Table", adoAdapter.TableName );
		}

		/// <summary>
		/// Jet or ACE is detected by a case-sensitive substring in the connection string, wherever
		/// it appears.
		/// </summary>
		private bool isJetOLEDB( DataADOAdapter adoAdapter )
		{
			if( adoAdapter.ConnectionString.IndexOf( "Provider=Microsoft.Jet.OLEDB" ) >= 0
				|| adoAdapter.ConnectionString.IndexOf( "Provider=Microsoft.ACE.OLEDB.12.0" ) >= 0 )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The null checks cover fields cleared through the public setters. The adapter is disposed
		/// before the connection is closed.
		/// </summary>
		public void close()
		{
			if( da != null )
			{
				da.Dispose();
			}
			if( conn != null )
			{
				conn.Close();
			}
		}
	}
}
