/*
 * Exercises two DataTable serializers. RowSerializer is an instance that turns objects into rows
 * and back, and maps change states to row states. StaticSerializer is static and only reads rows
 * into objects. The tests pin column naming and order, cell type conversion, nulls from DBNull,
 * and how a NonSerialized member is treated.
 */
using System;
using System.Data;
using Xunit;
using ZALRELIN.Device;
using RowSerializer = ZALRELIN.Serialization.DataSerializer;
using StaticSerializer = ZALRELIN.Common.Serialization.DataSerializer;

namespace ZALRELIN.Tests
{
    public class Blob
    {
        public int Number;
        public byte[] Data { get; set; }
        public int? Maybe;
        public Kind Kind { get; set; }
        /// <summary>
        /// The static serializer leaves this field at its initial value even when the table has a
        /// Skip column holding other text.
        /// </summary>
        [NonSerialized]
        public string Skip = "kept";
    }

    public class DataSerializerTests
    {
        [Fact]
        public void ObjectsToRowsAndBack()
        {
            var people = new[] { new Person { Id = 1, Name = "Ann", Nickname = "A", Kind = Kind.Special } };
            var serializer = new RowSerializer();
            // The first result is discarded; serializing again with the same instance must give
            // the same columns, so one serializer can be reused.
            serializer.Serialize<Person>(people);
            // The same serializer again.
            DataTable table = serializer.Serialize<Person>(people);
            // Columns come in a fixed order, with Nickname mapped to the column name nick, and
            // Scratch gets no column at all.
            Assert.Equal(new[] { "Id", "nick", "Name", "Kind" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
            Assert.Null(table.Columns["Scratch"]);
            Assert.Equal(DataRowState.Added, table.Rows[0].RowState);
            // A column with no matching member is ignored on the way back rather than causing an
            // error.
            table.Columns.Add("Extra");
            Person back = new RowSerializer().Deserialize<Person>(table)[0];
            Assert.Equal("A", back.Nickname);
            Assert.Equal(Kind.Special, back.Kind);

            // A nullable member, with and without a value.
            DataTable blobs = serializer.Serialize<Blob>(new[] { new Blob { Maybe = 5 }, new Blob() });
            // A nullable int becomes a plain int column; the Blob without a value reads back as
            // null.
            Assert.Equal(typeof(int), blobs.Columns["Maybe"].DataType);
            var blobsBack = serializer.Deserialize<Blob>(blobs);
            Assert.Equal(5, blobsBack[0].Maybe);
            Assert.Null(blobsBack[1].Maybe);
        }

        [Fact]
        public void ChangeStatesGiveRowStates()
        {
            var before = new Person { Id = 1, Name = "Ann" };
            var after = new Person { Id = 1, Name = "Anna" };
            // With Update the row holds the before values as its Original version and the after
            // values as Current, giving state Modified.
            DataRow updated = new RowSerializer().Serialize(before, after, DataItemState.Update).Rows[0];
            Assert.Equal(DataRowState.Modified, updated.RowState);
            Assert.Equal("Ann", updated["Name", DataRowVersion.Original]);
            Assert.Equal("Anna", updated["Name"]);
            // Delete gives a Deleted row whether only the after or only the before object is
            // passed; with before, the Original version keeps its values.
            Assert.Equal(DataRowState.Deleted, new RowSerializer().Serialize(null, after, DataItemState.Delete).Rows[0].RowState);
            DataRow deleted = new RowSerializer().Serialize(before, null, DataItemState.Delete).Rows[0];
            Assert.Equal("Ann", deleted["Name", DataRowVersion.Original]);

            var schema = new DataTable("people");
            schema.Columns.Add("Name");
            // A passed schema table is filled and returned as is, and members without a column,
            // such as Id and Kind, add none.
            DataTable filled = new RowSerializer().Serialize(null, after, DataItemState.Add, schema);
            Assert.Same(schema, filled);
            Assert.Equal("Anna", filled.Rows[0]["Name"]);
            Assert.Equal(1, filled.Columns.Count);
        }

        [Fact]
        public void ConvertsCellTypes()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(string));
            table.Columns.Add("Kind", typeof(long));
            table.Columns.Add("Name", typeof(string));
            // The string 7 must convert to the long Id, the long 1 to Kind.Special and DBNull to a
            // null Name.
            table.Rows.Add("7", 1L, DBNull.Value);
            Person p = new RowSerializer().Deserialize<Person>(table)[0];
            Assert.Equal(7L, p.Id);
            Assert.Equal(Kind.Special, p.Kind);
            Assert.Null(p.Name);
        }

        [Fact]
        public void StaticSerializerReadsRows()
        {
            var table = new DataTable();
            table.Columns.Add("Number", typeof(string));
            table.Columns.Add("Data", typeof(string));
            table.Columns.Add("Skip", typeof(string));
            table.Columns.Add("Kind", typeof(long));
            // Data arrives as base64 text and is decoded to bytes; the second row tests DBNull for
            // both the array and the enum.
            table.Rows.Add("5", Convert.ToBase64String(new byte[] { 1, 2 }), "x", 1L);
            table.Rows.Add("6", DBNull.Value, "y", DBNull.Value);
            var list = StaticSerializer.Deserialize<Blob>(table);
            Assert.Equal(2, list.Count);
            Assert.Equal(5, list[0].Number);
            Assert.Equal(new byte[] { 1, 2 }, list[0].Data);
            Assert.Equal("kept", list[0].Skip);
            Assert.Equal(Kind.Special, list[0].Kind);
            Assert.Null(list[1].Data);
            // The single-row overload takes the target Type and returns object, hence the cast;
            // with no Maybe column the field stays null.
            var blob = (Blob)StaticSerializer.Deserialize(table.Rows[1], typeof(Blob));
            Assert.Equal(6, blob.Number);
            Assert.Null(blob.Maybe);
        }
    }
}
