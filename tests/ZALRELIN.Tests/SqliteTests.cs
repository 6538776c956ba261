/*
 * Checks SqliteHelper, a wrapper over a Mono.Data.Sqlite connection to one database file, and
 * SqlCommand, a command object bound to it. Each fact creates a fresh file in a TempDir, creates
 * the people table or a table of its own, and drives queries, object mapping, whole-table writes,
 * transactions, error handling and password protection. Person is the mapping fixture: its Kind
 * enum is stored as text, its Nickname field matches the nick column through its XmlAttribute
 * name, and its NonSerialized field is left alone when rows are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Mono.Data.Sqlite;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public enum Kind { Plain, Special }

    public class Person
    {
        public long Id;
        public string Name { get; set; }
        [XmlAttribute("nick")]
        public string Nickname;
        public Kind Kind { get; set; }
        [NonSerialized]
        public string Scratch = "kept";
    }

    public class SqliteTests
    {
        /// <summary>
        /// Id is INTEGER PRIMARY KEY, so an insert without an Id gets the next rowid, which
        /// GetLastInsertRowId reports.
        /// </summary>
        private const string CreatePeople = "CREATE TABLE people (Id INTEGER PRIMARY KEY, Name TEXT, nick TEXT, Kind TEXT)";

        [Fact]
        public void ReadsAndWrites()
        {
            using (var dir = new TempDir())
            using (var db = new SqliteHelper(dir.File("a.db")))
            {
                // DataBaseExists stays false until the first statement creates the file.
                Assert.False(db.DataBaseExists);
                db.ExecuteNonQuery(CreatePeople);
                Assert.True(db.DataBaseExists);
                Assert.Equal(1, db.ExecuteNonQuery("INSERT INTO people (Name, Kind) VALUES (@n, @k)", new SqliteParameter("@n", "Ann"), new SqliteParameter("@k", "Special")));
                Assert.Equal(1L, db.GetLastInsertRowId());
                Assert.True(db.TableExists("people"));
                Assert.False(db.TableExists("nobody"));
                Assert.True(db.IsTableHasColumn("people", "nick"));
                Assert.False(db.IsTableHasColumn("people", "age"));
                Assert.Equal("Ann", db.ExecuteScalar("SELECT Name FROM people WHERE Id=@id", new SqliteParameter("@id", 1)));
                // ExecuteGetField returns the first field as a plain value, and a COUNT comes back
                // as an int.
                Assert.Equal(1, db.ExecuteGetField("SELECT COUNT(*) FROM people WHERE Name=@n", new SqliteParameter("@n", "Ann")));
                // MAX over no rows is SQL NULL, which ExecuteGetField turns into 0.
                Assert.Equal(0, db.ExecuteGetField("SELECT MAX(Id) FROM people WHERE Name=@n", new SqliteParameter("@n", "nobody")));
                Assert.Equal("Ann", db.ExecuteGetField("SELECT Name FROM people"));
                Assert.Equal("Ann", db.ExecuteDataTable("SELECT * FROM people").Rows[0]["Name"]);
                Assert.Equal(1, db.ExecuteQuery("SELECT * FROM people").Rows.Count);
                db.SetJournalMode(true);
                Assert.Equal("wal", db.ExecuteScalar("PRAGMA journal_mode"));
                // The caller owns the returned reader and disposes it.
                using (SqliteDataReader reader = db.ExecuteReader("SELECT Name FROM people"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Ann", reader.GetString(0));
                }
            }
        }

        [Fact]
        public void MapsRowsToObjectsAndBack()
        {
            using (var dir = new TempDir())
            using (var db = new SqliteHelper(dir.File("a.db")))
            {
                db.ExecuteNonQuery(CreatePeople);
                var people = new List<Person> { new Person { Id = 1, Name = "Ann", Nickname = "A", Kind = Kind.Special } };
                // Writes each object in the list as a row and returns the number of rows affected.
                Assert.Equal(1, db.UpdateDataList("people", people));
                Assert.Equal(1, db.UpdateTableByDataItem("people", DataItemState.Add, new Person { Id = 2, Name = "Bob" }));
                Assert.Equal(0, db.UpdateTableByDataItem("people", DataItemState.Delete, new Person { Id = 2 }));

                List<Person> read = db.ExecuteDataList<Person>("SELECT * FROM people ORDER BY Id");
                Assert.Equal(2, read.Count);
                Assert.Equal("A", read[0].Nickname);
                Assert.Equal(Kind.Special, read[0].Kind);
                Assert.Equal("kept", read[0].Scratch);
                Assert.Equal("Bob", db.ExecuteDataItem<Person>("SELECT * FROM people WHERE Id=@id", new SqliteParameter("@id", 2)).Name);
                // When no row matches, the result is null rather than a default object.
                Assert.Null(db.ExecuteDataItem<Person>("SELECT * FROM people WHERE Id=@id", new SqliteParameter("@id", 9)));

                DataTable table = db.ExecuteDataTable("SELECT * FROM people ORDER BY Id");
                table.Rows[0]["Name"] = "Anna";
                table.Rows[1].Delete();
                // UpdateDataTable applies the table's pending row states, so one modified and one
                // deleted row give 2 affected rows, leaving only Anna.
                Assert.Equal(2, db.UpdateDataTable("people", table));
                Assert.Equal("Anna", db.ExecuteGetField("SELECT group_concat(Name) FROM people"));
            }
        }

        [Fact]
        public void InsertsEveryRowOfATable()
        {
            using (var dir = new TempDir())
            using (var db = new SqliteHelper(dir.File("a.db")))
            {
                db.ExecuteNonQuery(CreatePeople);
                var table = new DataTable("people");
                table.Columns.Add("Name");
                table.Columns.Add("Kind");
                table.Rows.Add("Ann", "Plain");
                table.Rows.Add("Bob", "Special");
                // Every row is inserted into the table named by DataTable.TableName using that
                // table's columns, and SQLite fills in Id.
                Assert.Equal(2, db.InsertTableData(table));
                Assert.Equal("Ann:Plain,Bob:Special", db.ExecuteGetField("SELECT group_concat(Name || ':' || Kind) FROM (SELECT * FROM people ORDER BY Id)"));
                // A table with no rows inserts nothing and returns 0.
                Assert.Equal(0, db.InsertTableData(new DataTable("people")));
            }
        }

        [Fact]
        public void TransactionsCommitOrRollBackWhole()
        {
            using (var dir = new TempDir())
            using (var db = new SqliteHelper(dir.File("a.db")))
            {
                db.ExecuteNonQuery(CreatePeople);
                // The array form runs every statement with the same parameters in one transaction
                // and sums the affected rows. A failing statement makes it return -1 and undo the
                // earlier insert, which is why only the two x rows remain at the end.
                Assert.Equal(2, db.ExecuteNonQuery(new[] { "INSERT INTO people (Name) VALUES (@n)", "INSERT INTO people (Name) VALUES (@n)" }, new SqliteParameter("@n", "x")));
                Assert.Equal(-1, db.ExecuteNonQuery(new[] { "INSERT INTO people (Name) VALUES (@n)", "INSERT INTO nowhere VALUES (@n)" }, new SqliteParameter("@n", "y")));
                // Each statement gets its own parameter array, matched by index.
                Assert.True(db.ExecuteTransaction(new[] { "INSERT INTO people (Name) VALUES (@n)" }, new[] { new[] { new SqliteParameter("@n", "z") } }));
                Assert.False(db.ExecuteTransaction(new[] { "DELETE FROM people", "bad sql" }));
                // A null statement list is reported as false, not thrown.
                Assert.False(db.ExecuteTransaction(null));
                // Execute returns the open transaction and leaves the outcome to the caller: this
                // rollback keeps the x rows, and the commit below removes z.
                using (SqliteTransaction open = db.Execute(new[] { "DELETE FROM people WHERE Name=@n" }, new[] { new[] { new SqliteParameter("@n", "x") } }))
                    open.Rollback();
                using (SqliteTransaction open = db.Execute(new[] { "DELETE FROM people WHERE Name=@n" }, new[] { new[] { new SqliteParameter("@n", "z") } }))
                    open.Commit();
                // A failing statement rolls back the ones before it.
                Assert.ThrowsAny<SqliteException>(() => db.Execute(new[] { "DELETE FROM people", "bad sql" }, null));
                Assert.Equal("x,x", db.ExecuteGetField("SELECT group_concat(Name) FROM people"));
            }
        }

        [Fact]
        public void ErrorsAreReportedAsEmptyResults()
        {
            using (var dir = new TempDir())
            {
                var db = new SqliteHelper(dir.File("a.db"));
                // The single-statement methods report errors as 0, null or an empty table instead
                // of throwing.
                Assert.Equal(0, db.ExecuteNonQuery("bad sql"));
                Assert.Null(db.ExecuteScalar("bad sql"));
                Assert.Equal(0, db.ExecuteQuery("bad sql").Rows.Count);
                db.Close();
                // ExecuteDataTable does not swallow errors: after Close it throws DataException.
                Assert.Throws<DataException>(() => db.ExecuteDataTable("SELECT 1"));
                // Constructed with a password and false, the helper does not create a missing
                // file.
                var missing = new SqliteHelper(dir.File("missing.db"), "pw", false);
                Assert.False(File.Exists(dir.File("missing.db")));
            }
        }

        [Fact]
        public void PasswordProtectedDatabase()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("secret.db");
                using (var db = new SqliteHelper(file, "s3cret"))
                {
                    db.ExecuteNonQuery("CREATE TABLE t (v TEXT)");
                    db.ExecuteNonQuery("INSERT INTO t VALUES (@v)", new SqliteParameter("@v", "hidden"));
                }
                // With a password set, the stored text does not appear in the file's raw content.
                Assert.DoesNotContain("hidden", File.ReadAllText(file));
                using (var db = new SqliteHelper(file, "s3cret"))
                    Assert.Equal("hidden", db.ExecuteScalar("SELECT v FROM t"));
                using (var db = new SqliteHelper(file, "s3cret", false))
                    Assert.Equal("hidden", db.ExecuteScalar("SELECT v FROM t"));
                // Opened without the password or with a different one, the query fails and, like
                // other errors, yields null.
                using (var db = new SqliteHelper(file))
                    Assert.Null(db.ExecuteScalar("SELECT v FROM t"));
                using (var db = new SqliteHelper(file, "wrong"))
                    Assert.Null(db.ExecuteScalar("SELECT v FROM t"));
            }
        }

        [Fact]
        public void CommandWrapper()
        {
            using (var dir = new TempDir())
            using (var db = new SqliteHelper(dir.File("a.db")))
            {
                // SqlCommand can be built either from the helper or from its raw Connection.
                new SqlCommand(db, "CREATE TABLE t (v INTEGER)").ExecuteNonQuery();
                var insert = new SqlCommand(db, "INSERT INTO t VALUES (@v)");
                insert.AddParameterWithValue("@v", 1);
                Assert.Equal(1, insert.ExecuteNonQuery());
                var select = new SqlCommand(db.Connection, "SELECT v FROM t WHERE v >= @min");
                Assert.Equal(1, select.Execute(new SqliteParameter("@min", 1)).Rows.Count);
                Assert.Equal(0, select.Execute(new SqliteParameter("@min", 2)).Rows.Count);
                // AddParameter with no arguments creates and attaches a new parameter; clearing
                // the list and re-adding that parameter exercises the overload that takes an
                // existing one.
                SqliteParameter p = select.AddParameter();
                p.ParameterName = "@min";
                p.Value = 0;
                select.Parameters.Clear();
                select.AddParameter(p);
                // SQLite returns integers as long, hence 1L.
                Assert.Equal(1L, select.ExecuteScalar());
                using (var reader = select.ExecuteReader())
                    Assert.True(reader.Read());
            }
        }
    }
}
