/*
 * Wraps a Sqlite command together with its connection so callers can set the text and parameters,
 * then run it as a table query, non-query, scalar or reader. Each Execute method first opens the
 * connection if it is not already open. Nothing here closes it, so it stays open for later
 * commands.
 */
using System.Data;
using Mono.Data.Sqlite;

namespace ZALRELIN.Common.Data
{
	public class SqlCommand
	{
		SqliteConnection	connection;
		SqliteCommand		command;
		
		public SqlCommand(SqliteConnection connection, string commandText)
		{
			this.connection = connection;
			command = connection.CreateCommand();
			// The timeout is in seconds.
			command.CommandTimeout = 30;
			command.Connection = connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
		}

		public SqlCommand(SqliteHelper helper, string commandText)
			: this(helper.Connection, commandText)
		{
		}

		public void AddParameterWithValue(string paramName, object value)
		{
			command.Parameters.AddWithValue(paramName, value);
		}

		public void AddParameter(SqliteParameter parameter)
		{
			command.Parameters.Add(parameter);
		}
		
		/// <summary>
		/// Only creates the parameter; it is not in Parameters until it is passed to
		/// AddParameter(SqliteParameter).
		/// </summary>
		public SqliteParameter AddParameter()
		{
			return command.CreateParameter();
		}
		
		public SqliteParameterCollection Parameters
		{
			get { return command.Parameters; }
		}
		
		public void Prepare()
		{
			command.Prepare();
		}

		public DataTable Execute(params SqliteParameter[] parameters)
		{
			// Clearing first means the passed parameters replace any added earlier rather than
			// joining them.
			command.Parameters.Clear();
			command.Parameters.AddRange(parameters);
			return Execute();
		}
		
		public DataTable Execute()
		{
			if (connection.State != System.Data.ConnectionState.Open)
			{
				connection.Open();
			}
			DataTable dataTable = new DataTable();
			// The adapter runs the command and loads the returned rows into the new table.
			SqliteDataAdapter adapter = new SqliteDataAdapter(command);
			adapter.Fill(dataTable);
			return dataTable;
		}
		
		public int ExecuteNonQuery()
		{
			if (connection.State != System.Data.ConnectionState.Open)
			{
				connection.Open();
			}
			return command.ExecuteNonQuery();
		}
		
		public object ExecuteScalar()
		{
			if (connection.State != System.Data.ConnectionState.Open)
			{
				connection.Open();
			}
			return command.ExecuteScalar();
		}
		
		public SqliteDataReader ExecuteReader()
		{
			if (connection.State != System.Data.ConnectionState.Open)
			{
				connection.Open();
			}
			return command.ExecuteReader();
		}
	}
}
