/*
 * Wraps one shared SQLite connection and exposes query, update and transaction helpers over it.
 * The constructors only build the connection string; only the password-and-pooling one opens right
 * away. Most query methods lock on the instance and go through PrepareCommand, which attaches the
 * shared connection, sets the text, timeout and parameters, and reopens the connection if needed.
 * Results come back as DataTables, as lists or single items mapped to T by DataSerializer, as
 * scalars, as readers, or as an open transaction. Table writes use adapters cached per table name.
 * Dispose closes the connection, and after that every method fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Diagnostics;

using Mono.Data.Sqlite;
using ZALRELIN.Serialization;
using ZALRELIN.Device;

namespace ZALRELIN.Common.Data
{
	/// <summary>
	/// 资料库操作类。
	/// 采用Sqlite数据库。
	/// </summary>
	public sealed class SqliteHelper : IDisposable
	{
		/// <summary>
		/// Shared by every method and set to null by Dispose. After that PrepareCommand throws
		/// DataException, and members that read connection.State directly throw
		/// NullReferenceException.
		/// </summary>
		SqliteConnection connection;
		/// <summary>
		/// Filled by CheckAddTableAdapter and never cleared. A cached adapter keeps the commands
		/// built from the table's columns at first use, so later schema changes to that table are
		/// not picked up.
		/// </summary>
		Dictionary<string, SqliteDataAdapter> tableAdapters = new Dictionary<string, SqliteDataAdapter>();

		#region Constructor
		/// <summary>
		/// Opens at once with FailIfMissing=true, so a missing file fails here. Any SqliteException
		/// is only traced and logged, and the object is still built with a closed connection. A
		/// later call then retries Open through PrepareCommand or an explicit Open.
		/// </summary>
		public SqliteHelper(string src, string password, bool pooling)
		{
            connection = new SqliteConnection(string.Format("Data Source={0};Password={1};FailIfMissing=true;Pooling={2}", src, password, pooling.ToString()));
            try
            {
                connection.Open();
            }
            catch (SqliteException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                System.Diagnostics.Trace.Write(ex.StackTrace);
                Loger.WriteLine("SqliteHelper" + ex.Message, LogLevel.Error);
            }
		}

		/// <summary>
		/// Not opened here. With FailIfMissing=false, a missing file is created on first open
		/// rather than failing, and pooling is turned off.
		/// </summary>
		public SqliteHelper(string src)
		{
            SqliteConnectionStringBuilder connbuilder = new SqliteConnectionStringBuilder();
            connbuilder.Pooling = false;
            connbuilder.DataSource = src;
            connbuilder.FailIfMissing = false;
            connection = new SqliteConnection(connbuilder.ToString());
		}

		/// <summary>
		/// The password and source are put into the connection string unchanged. The connection is
		/// not opened until a method needs it.
		/// </summary>
		public SqliteHelper(string src, string password)
		{
            connection = new SqliteConnection(string.Format("Data Source={0};Password={1};Pooling=false;FailIfMissing=false;", src, password));
		}

		/// <summary>
		/// Date format and kind are passed by their enum names. As with the other lazy
		/// constructors, the first command opens the connection.
		/// </summary>
		public SqliteHelper(string src, SQLiteDateFormats dateTimeFormat, DateTimeKind dateTimeKind)
		{
			connection = new SqliteConnection(string.Format("Data Source={0};Pooling=false;FailIfMissing=false;DateTimeFormat={1};DateTimeKind={2}", src, dateTimeFormat.ToString(), dateTimeKind.ToString()));
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Dispose(false) does nothing, so a helper that is never disposed does not close its
		/// connection from the finalizer.
		/// </summary>
		~SqliteHelper()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			// Only the disposing path closes the connection. Suppressing finalization afterwards
			// skips the empty finalizer pass.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Close()
		{
			// Same as Dispose: the helper cannot be used again afterwards.
			this.Dispose();
		}

		private void Dispose(bool isDisposing)
		{
			// The null check makes a second Dispose or Close harmless.
			if (isDisposing)
			{
				if (connection != null)
				{
					connection.Close();
					connection.Dispose();
					connection = null;
				}
			}
		}
		#endregion

		#region Database Fields

        public void SetJournalMode(bool isWal = false)
        {
            string strSql = string.Format("PRAGMA journal_mode={0};",
                    isWal ? "WAL" : "DELETE");
            // Goes through ExecuteNonQuery, so a failure is logged there and shows up here as 0. A
            // nonzero count is only traced.
            int count = this.ExecuteNonQuery(strSql);
            if (count != 0)
                System.Diagnostics.Trace.WriteLine("UpdateTableByDataItem Set WAL Result:{0}", count.ToString());
        }

        /// <summary>
        /// Rebuilds srcDbPath from its exported schema only, so every row is dropped while tables
        /// and indexes stay. Returns 1 when the rebuilt file replaced the source, 0 when the source
        /// is missing or no copy tool exists, the failing tool result otherwise, and 0 on an
        /// exception.
        /// </summary>
        public int ClearAll(string srcDbPath, string dstDbPath)
        {
            // Stays 0 on the early returns, and also when an exception happens before the final
            // replacement.
            int result = 0;
            try
            {
                // copy.sql and copy.db are written in the source's own directory, and any earlier
                // files with those names are replaced.
                string dir = Path.GetDirectoryName(srcDbPath);
                string sqlFile = Path.Combine(dir, "copy.sql");
                string filename = Path.Combine(dir, "copy.db");
                if (!File.Exists(srcDbPath))
                    return result;

                ICopySqlitedb copy = CopySqlitedbHelper.CreateCopySqlitedb();
                if (copy == null)
                    return result;
                // Any nonzero result from placing the tool in dir is returned unchanged, and
                // nothing else is done.
                result = copy.ReleaseSqliteExe(dir);
                if (result != 0) return result;
                // A copy.db left by an earlier run is removed, so only this run's import is taken.
                File.Delete(filename);
                // The export holds only the schema, so importing it into copy.db gives the same
                // tables and indexes with no rows.
                result = copy.SchemaSqlitedb(srcDbPath, sqlFile);
                if (result == 0)
                    result = copy.ImportSqlScript(sqlFile, filename);

                // The source is replaced only when both steps succeeded.
                if (result == 0 && File.Exists(filename))
                {
                    // If deleting or copying throws, for example because the file is still open,
                    // the catch logs it and 0 is returned, since result is not yet 1.
                    File.Delete(srcDbPath);
                    File.Copy(filename, srcDbPath, true);
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ClearAll failed: " + ex.Message, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Opens with the password in the connection string, then sets the same password through
        /// ChangePassword. Open failures are not caught here and reach the caller.
        /// </summary>
        private static SqliteConnection OpenAndSetPassword(string src, string password, bool pooling)
        {
            SqliteConnection connection = new SqliteConnection(string.Format("Data Source={0};Password={1};FailIfMissing=true;Pooling={2}", src, password, pooling.ToString()));
            connection.Open();
            connection.ChangePassword(password);
            return connection;
        }

        /// <summary>
        /// Used by most commands, including a command reused across a transaction. Clearing the
        /// parameters first stops values from the previous statement staying bound. The timeout is
        /// 30 seconds.
        /// </summary>
        private void PrepareCommand(SqliteCommand cmd, string cmdText, params SqliteParameter[] p)
        {
            if (connection != null)
            {
                // Any exception here is swallowed, including a failed Open, so the error shows up
                // instead when the caller executes the command.
                try
                {
                    cmd.Parameters.Clear();
                    cmd.Connection = connection;
                    cmd.CommandText = cmdText;
                    cmd.CommandTimeout = 30;
                    if (p != null)
                    {
                        cmd.Parameters.AddRange(p);
                    }
                    if (this.connection.State != ConnectionState.Open)
                    {
                        this.connection.Open();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                throw new DataException("DBConnect invalid");
            }
        }

        public DataTable ExecuteDataTable(string cmdText, params SqliteParameter[] p)
        {
            // Locking on the instance keeps threads that share this helper from running commands
            // on the one connection at the same time.
            lock (this)
            {
                using (SqliteCommand cmd = new SqliteCommand())
                {
                    PrepareCommand(cmd, cmdText, p);
                    SqliteDataAdapter adp = new SqliteDataAdapter(cmd);
                    DataTable table = new DataTable();
                    // Exceptions are not caught here, unlike ExecuteNonQuery and ExecuteScalar, so
                    // query errors reach the caller.
                    int count = adp.Fill(table);
                    return table;
                }
            }
        }

        public DataTable ExecuteDataTable(string cmdText)
        {
            // The null binds as a null parameter array, which PrepareCommand skips.
            return ExecuteDataTable(cmdText, null);
        }

        public List<T> ExecuteDataList<T>(string cmdText, params SqliteParameter[] p)
        {
            DataTable table = ExecuteDataTable(cmdText, p);
            if (table != null)
            {
                DataSerializer serializer = new DataSerializer();
                // Each row of the result is mapped to a T by DataSerializer.
                return serializer.Deserialize<T>(table);
            }
            return null;
        }

        public List<T> ExecuteDataList<T>(string cmdText)
        {
            return ExecuteDataList<T>(cmdText, null);
        }

        public T ExecuteDataItem<T>(string cmdText, params SqliteParameter[] p)
        {
            List<T> list = ExecuteDataList<T>(cmdText, p);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    // Only the first row is used. With no rows the result is default(T): null for
                    // reference types, zero values for structs.
                    return list[0];
                }
            }
            return default(T);
        }

        public T ExecuteDataItem<T>(string cmdText)
        {
            return ExecuteDataItem<T>(cmdText, null);
        }

        private SqliteDataAdapter CheckAddTableAdapter(string tableName)
        {
            SqliteDataAdapter sqliteDataAdapter;
            if (!tableAdapters.TryGetValue(tableName, out sqliteDataAdapter))
            {
                // Selecting with limit 0 gives the command builder the table's columns without
                // reading any rows. The table name goes into the SQL as given, so it must be a
                // valid identifier.
                SqliteCommand sqliteCommand = new SqliteCommand(string.Format("select * from {0} limit 0", tableName), connection);
                sqliteDataAdapter = new SqliteDataAdapter(sqliteCommand);
                SqliteCommandBuilder sqliteCommandBuilder = new SqliteCommandBuilder(sqliteDataAdapter);
                // OverwriteChanges makes the generated update and delete match rows by key, not by
                // comparing every original column value.
                sqliteCommandBuilder.ConflictOption = ConflictOption.OverwriteChanges;
                // The true argument makes the generated parameters use column names.
                sqliteDataAdapter.InsertCommand = sqliteCommandBuilder.GetInsertCommand(true);
                try
                {
                    // These need key information for the table. If building them throws, the error
                    // is logged and the adapter is cached anyway with only the insert command set.
                    sqliteDataAdapter.DeleteCommand = sqliteCommandBuilder.GetDeleteCommand(true);
                    sqliteDataAdapter.UpdateCommand = sqliteCommandBuilder.GetUpdateCommand(true);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("CheckAddTableAdapter" + ex.Message, LogLevel.Error);
                }
                tableAdapters.Add(tableName, sqliteDataAdapter);
            }
            return sqliteDataAdapter;
        }

        public int UpdateDataTable(string tableName, DataTable table)
        {
            // The cached adapter is reused on later calls for the same name; the first call builds
            // it.
            SqliteDataAdapter sqliteAdapter = CheckAddTableAdapter(tableName);
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            try
            {
                // Each row is written according to its RowState: Added rows are inserted, Modified
                // rows updated, Deleted rows deleted, and Unchanged rows skipped. The result is
                // the number of rows affected. With no transaction, rows written before a failure
                // stay written, even though 0 is returned.
                int count = sqliteAdapter.Update(table);
                return count;
            }
            catch (System.Exception ex)
            {
                Loger.Write("UpdateTableByDataItem error:", ex);
            }
            return 0;
        }

        public int UpdateDataTable(string tableName, DataRow[] rows)
        {
            SqliteDataAdapter sqliteAdapter = CheckAddTableAdapter(tableName);
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            try
            {
                // Same as the table overload, limited to the given rows. The rows must have the
                // columns of the named table.
                int count = sqliteAdapter.Update(rows);
                return count;
            }
            catch (System.Exception ex)
            {
                Loger.Write("UpdateTableByDataItem error:", ex);
            }
            return 0;
        }

        public int UpdateDataTable(string tableName, DataRow row)
        {
            // Wraps the row in a one-element array.
            return UpdateDataTable(tableName, new DataRow[] { row });
        }

        public int UpdateTableByDataItem(string tableName, DataItemState itemState, object currentData)
        {
            // No original object is passed, which is enough for the Add state, the only one that
            // is written.
            return UpdateTableByDataItem(tableName, itemState, null, currentData);
        }

        /// <summary>
        /// Only DataItemState.Add is written; every other state returns 0 after a trace message.
        /// </summary>
        public int UpdateTableByDataItem(string tableName, DataItemState itemState, object originalData, object currentData)
        {
            DataTable table = null;
            lock (this)
            {
                // Reads only the schema: limit 0 returns the columns with no rows. The table is
                // named after tableName so that InsertTableData builds its INSERT against it.
                SqliteCommand cmd = new SqliteCommand(string.Format("select * from {0} limit 0", tableName), connection);
                SqliteDataAdapter sqliteAdapter = new SqliteDataAdapter(cmd);
                table = new DataTable(tableName);
                int count = sqliteAdapter.Fill(table);
                // Makes sure the table holds no rows before it is handed on.
                table.Clear();
            }

            DataSerializer serializer = new DataSerializer();
            // The schema table is handed to DataSerializer together with both objects and the
            // state.
            DataTable tableData = serializer.Serialize(originalData, currentData, itemState, table);
            
            if (this.connection.State != ConnectionState.Open)
            {
                this.connection.Open();
            }
            try
            {
                // Every call switches the database to WAL before writing. This mode stays set on
                // the database file, not just for this call.
                SetJournalMode(true);
                if (itemState == DataItemState.Add)
                {
                    // The insert runs only for the Add state; the other states fall through to the
                    // trace below.
                    return this.InsertTableData(table);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("UpdateTableByDataItem Only Support Add.");
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                Loger.Write("UpdateTableByDataItem error:", ex);
            }
            return 0;
        }

        public string GetQuotedString(string value)
        {
            const string PREFIX = "'";
            const string SUFFIX = "'";

            // Null and empty values are returned unchanged, with no quotes added.
            if (value == string.Empty || value == null)
            {
                return value;
            }
            // PREFIX and SUFFIX are constants that are never empty, so every non-empty value is
            // quoted. For example, Users becomes 'Users'.
            if (String.IsNullOrEmpty(PREFIX))
            {
                if (String.IsNullOrEmpty(SUFFIX))
                {
                    return value;
                }
            }
            return string.Format("{0}{1}{2}", PREFIX, value, SUFFIX);
        }

        /// <summary>
        /// The insert runs once for each row, with that row's values bound, and the inserted rows
        /// are counted. A table with no columns inserts nothing and returns 0.
        /// </summary>
        public int InsertTableData(DataTable table)
        {
            if (table.Columns.Count == 0)
            {
                return 0;
            }
            SqliteCommand cmd = new SqliteCommand(this.connection);
            // Only the table name is quoted; column names are used as they are.
            string tableName = string.Format("INSERT INTO {0}", GetQuotedString(table.TableName));
            string cmdText;
            StringBuilder sbItemName = new StringBuilder();
            StringBuilder sbItemField = new StringBuilder();
            // Builds the column list and the matching @name list, skipping ROWID so that SQLite
            // assigns it. Columns ID and Name give "ID, Name, " and "@ID, @Name, ", and Trim plus
            // TrimEnd(',') reduce these to "ID, Name" and "@ID, @Name". If ROWID is the only
            // column, both lists are empty and the statement fails in the catch below.
            foreach (DataColumn column in table.Columns)
            {
                string fieldName = column.ColumnName;
                string itemName = string.Format("@{0}",fieldName);
                if (fieldName == "ROWID")
                {
                    continue;
                }
                sbItemName.Append(fieldName);
                sbItemField.Append(itemName);
                sbItemName.Append(", ");
                sbItemField.Append(", ");
            }
            cmdText = string.Format("{0} ({1}) VALUES ({2})",
                tableName,
                sbItemName.ToString().Trim().TrimEnd(','),
                sbItemField.ToString().Trim().TrimEnd(','));

            cmd.CommandText = cmdText;

            try
            {
                int count = 0;
                // Parameters are rebuilt for each row against the same command text. There is no
                // transaction, so a failure part way through leaves the earlier rows inserted
                // while 0 is returned.
                foreach (DataRow row in table.Rows)
                {
                    cmd.Parameters.Clear();
                    foreach (DataColumn column in table.Columns)
                    {
                        string fieldName = column.ColumnName;
                        string itemName = string.Format("@{0}", fieldName);

                        if (fieldName == "ROWID")
                        {
                            continue;
                        }
                        SqliteParameter param = new SqliteParameter(itemName);
                        // A DBNull cell is bound as SQL NULL.
                        param.Value = row[column.ColumnName];
                        int result = cmd.Parameters.Add(param);
                    }
                    count += cmd.ExecuteNonQuery();
                }
                return count;
            }
            catch (System.Exception ex)
            {
                string message = string.Format("InsertTableData SQL:{0} error:", cmdText);
                Loger.Write(message, ex);
            }
            return 0;
        }

        public int UpdateDataList<T>(string tableName, IList<T> dataList)
        {
            DataSerializer serializer = new DataSerializer();
            // What UpdateDataTable then writes depends on the RowState that DataSerializer gives
            // each row.
            DataTable table = serializer.Serialize<T>(dataList);

            return UpdateDataTable(tableName, table);
        }

        public int ExecuteNonQuery(string cmdText, params SqliteParameter[] p)
        {
            lock (this)
            {
                // Errors are logged and returned as 0, so a failure cannot be told apart from a
                // statement that changed no rows.
                try
                {
                    using (SqliteCommand cmd = new SqliteCommand())
                    {
                        PrepareCommand(cmd, cmdText, p);
                        return cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    Loger.Write("ExecuteNonQuery Error", e);
                    return 0;
                }
            }
        }

        public int ExecuteNonQuery(string[] cmdTexts, params SqliteParameter[] p)
        {
            lock (this)
            {
                int affectedRows = 0;
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                // All the texts run in one transaction and share the same parameter array. The
                // return is the total of affected rows, or -1 after a rollback if any statement
                // throws.
                SqliteTransaction trans = connection.BeginTransaction();
                try
                {
                    foreach (string cmdText in cmdTexts)
                    {
                        using (SqliteCommand cmd = new SqliteCommand())
                        {
                            // The transaction is set before PrepareCommand, which attaches the
                            // connection that owns it.
                            cmd.Transaction = trans;
                            PrepareCommand(cmd, cmdText, p);
                            affectedRows += cmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Loger.Write("ExecuteNonQuery Error", e);
                    trans.Rollback();
                    affectedRows = -1;
                }
                return affectedRows;
            }
        }

        public DataTable ExecuteQuery(string sql)
        {
            lock (this)
            {
                SqliteDataAdapter dataAdapter = null;
                DataTable ds = new DataTable();
                try
                {
                    // The SQL runs without parameters. On an error it is logged and the table is
                    // returned empty, or as far as it was filled.
                    using (SqliteCommand cmd = connection.CreateCommand())
                    {
                        if (connection.State != ConnectionState.Open)
                        {
                            connection.Open();
                        }
                        
                        dataAdapter = new SqliteDataAdapter(sql, connection);
                        int count = dataAdapter.Fill(ds);
                    }
                }
                catch (Exception e)
                {
                    Loger.WriteLine("ExecuteQuery" + e.Message, LogLevel.Error);
                }
                finally
                {
                    // The adapter is disposed whether or not the fill succeeded.
                    if (dataAdapter != null)
                        dataAdapter.Dispose();
                }
                return ds;
            }
        }

        /// <summary>
        /// 获取最后插入操作的新增加行ID值
        /// </summary>
        public Int64 GetLastInsertRowId()
        {
            // last_insert_rowid is kept per connection, so this must follow the insert on the same
            // helper. Each call locks on its own, so another thread's insert in between changes
            // the answer. If ExecuteScalar fails, its null result converts to 0.
            return Convert.ToInt64(ExecuteScalar("select last_insert_rowid() as newid"));
        }

        /// <summary>
        /// 获返回第一个结果集第一行的第一列的值
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public Int32 ExecuteGetField(string sql, params SqliteParameter[] p)
        {
            object _i = ExecuteScalar(sql, p);
            // A NULL result, such as an aggregate over no rows, gives 0 as no result does.
            if (_i != null && _i != DBNull.Value)
            {
                // A value outside the Int32 range makes Convert throw OverflowException.
                return Convert.ToInt32(_i);
            }
            return 0;
        }

        /// <summary>
        /// 获返回第一个结果集第一行的第一列的值
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string ExecuteGetField(string sql)
        {
            // A SQL NULL passes the null check and converts to an empty string. No row or a failed
            // query gives null instead.
            object _i = ExecuteScalar(sql);
            if (_i != null)
            {
                return Convert.ToString(_i);
            }
            return null;
        }

        /// <summary>
        /// 执行SqliteCommand命令，并返回受影响的行数。
        /// </summary>
        public int ExecuteNonQuery(string cmdText)
        {
            // Passes a null parameter array, as the other one-argument overloads do.
            return ExecuteNonQuery(cmdText, null);
        }

        /// <summary>
        /// 执行SqliteCommand命令，并返回SqliteDataReader对象。
        /// </summary>
        /// <param name="cmdText">SQL查询语句</param>
        /// <returns>SqliteDataReader对象</returns>
        public SqliteDataReader ExecuteReader(string cmdText, params SqliteParameter[] p)
        {
            lock (this)
            {
                using (SqliteCommand cmd = new SqliteCommand())
                {
                    PrepareCommand(cmd, cmdText, p);
                    // CloseConnection makes closing the reader close the shared connection, and
                    // the next command reopens it. The lock is released as soon as the reader is
                    // returned, even though it still reads from the connection.
                    SqliteDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    return reader;
                }
            }
        }

        /// <summary>
        /// 执行SqliteCommand命令，并返回结果的第一行第一列。
        /// </summary>
        /// <param name="cmdText">SQL查询语句</param>
        /// <returns>结果的第一行第一列</returns>
        public object ExecuteScalar(string cmdText, params SqliteParameter[] p)
        {
            // Errors are logged and give null, the same result as a query that returns no row.
            lock (this)
            {
                try
                {
                    using (SqliteCommand cmd = new SqliteCommand())
                    {
                        PrepareCommand(cmd, cmdText, p);
                        object val = cmd.ExecuteScalar();
                        return val;
                    }
                }
                catch (Exception e)
                {
                    Loger.WriteLine("ExecuteScalar " + e.Message, LogLevel.Error);
                    return null;
                }
            }
        }

        public object ExecuteScalar(string cmdText)
        {
            return ExecuteScalar(cmdText, null);
        }


        /// <summary>
        /// 数据库文件是否存在。
        /// </summary>
        /// <returns>存在返回true。</returns>
        public bool DataBaseExists
        {
            // Checks the file path the connection was built with (DataSource is only the bare
            // name); throws once the helper has been disposed.
            get { return File.Exists(new SqliteConnectionStringBuilder(connection.ConnectionString).DataSource); }
        }

        /// <summary>
        /// 检测表是否存在
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>是否存在</returns>
        public bool TableExists(string tableName)
        {
            // The name is bound as a parameter. A failed query gives null, which Convert.ToInt32
            // turns into 0, so the result is false.
            return Convert.ToInt32(ExecuteScalar(
                "SELECT COUNT(*) FROM sqlite_master where type='table' and name=@name",
                new SqliteParameter("@name", tableName))) > 0;
        }
        /// <summary>
        /// 检测表里面是否有该列
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="columnName">列名称</param>
        /// <returns></returns>
        public bool IsTableHasColumn(string tableName, string columnName)
        {
            bool result = false;
            try
            {
                // Null or empty names return false without running anything.
                if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName))
                {
                    using (SqliteCommand cmd = new SqliteCommand())
                    {
                        List<SqliteParameter> pcoll = new List<SqliteParameter>();
                        pcoll.Add(new SqliteParameter("@columnName", columnName));
                        // Probes for the column by counting it over the whole table; success means
                        // both the table and the column exist. Both names are pasted into the SQL
                        // text. Any failure, including a missing table or a disposed connection,
                        // ends in the catch as false.
                        PrepareCommand(cmd, "SELECT COUNT(" + columnName + ") FROM " + tableName, null);
                        object val = cmd.ExecuteScalar();
                    }
                    result = true;
                }
            }
            catch (Exception)
            {
                // hiding excetion if column not exists
                result = false;
            }
            return result;
        }

        /// <summary>
        /// sqlite数据库执行事务
        /// </summary>
        /// <param name="cmdArray"></param>
        /// <returns></returns>
        public bool ExecuteTransaction(String[] cmdArray)
        {
            // No parameters are bound for any statement.
            return ExecuteTransaction(cmdArray, null);
        }

        /// <summary>
        /// sqlite数据库执行事务
        /// </summary>
        /// <param name="cmdArray"></param>
        /// <returns></returns>
        public bool ExecuteTransaction(String[] cmdArray, SqliteParameter[][] ps)
        {
            // When ps is given it needs one entry per command, and an entry may be null. An empty
            // cmdArray commits an empty transaction and returns true.
            if (cmdArray == null)
                return false;
            lock (this)
            {
                using (SqliteCommand cmd = connection.CreateCommand())
                {
                    if (this.connection.State != ConnectionState.Open)
                    {
                        this.connection.Open();
                    }
                    SqliteTransaction mytran = connection.BeginTransaction();
                    cmd.Transaction = mytran;
                    try
                    {
                        // One command object is reused; PrepareCommand clears its parameters for
                        // each statement. The first statement that throws rolls back all earlier
                        // ones.
                        for (int n = 0; n < cmdArray.Length; n++)
                        {
                            if (ps == null)
                            {
                                PrepareCommand(cmd, cmdArray[n], null);
                            }
                            else
                            {
                                PrepareCommand(cmd, cmdArray[n], ps[n]);
                            }
                            cmd.ExecuteNonQuery();
                        }
                        mytran.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        Loger.WriteLine("ExecuteTransaction" + e.Message, LogLevel.Error);
                        mytran.Rollback();
                        return false;
                    }
                    finally
                    {
                        mytran.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the commands inside a transaction and hands it back open; the caller must Commit or
        /// Rollback and dispose it. If a command throws, the transaction is rolled back and
        /// disposed before the exception leaves.
        /// </summary>
        public SqliteTransaction Execute(String[] cmdArray, SqliteParameter[][] ps)
        {
            // A null cmdArray returns null without starting a transaction.
            if (cmdArray == null)
                return null;
            lock (this)
            {
                using (SqliteCommand cmd = connection.CreateCommand())
                {
                    if (this.connection.State != ConnectionState.Open)
                    {
                        this.connection.Open();
                    }
                    // The transaction stays open after the lock is released. Because SQLite
                    // transactions belong to the connection, later calls on this helper run inside
                    // it until the caller commits or rolls back.
                    SqliteTransaction mytran = connection.BeginTransaction();
                    cmd.Transaction = mytran;
                    try
                    {
                        for (int n = 0; n < cmdArray.Length; n++)
                        {
                            if (ps == null)
                            {
                                PrepareCommand(cmd, cmdArray[n], null);
                            }
                            else
                            {
                                PrepareCommand(cmd, cmdArray[n], ps[n]);
                            }
                            // Statements run in order, with ps[n] bound to cmdArray[n] when ps is
                            // given.
                            int result = cmd.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                        mytran.Rollback();
                        mytran.Dispose();
                        throw;
                    }
                    return mytran;
                }
            }
        }

        /// <summary>
        /// Returns the same connection every method uses, or null after Dispose. Closing or
        /// disposing it from outside affects all later calls on this helper.
        /// </summary>
        public SqliteConnection Connection
        {
            get
            {
                return connection;
            }
        }
        #endregion
	}
}
