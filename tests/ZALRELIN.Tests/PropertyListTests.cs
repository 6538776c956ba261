/*
 * Checks the property-list layer and PListSerializer. NSArray and NSDictionary values are written
 * to files, streams, strings and XmlDocument nodes and read back, and malformed input is checked
 * for the right exceptions. PListSerializer maps plain objects to dictionaries and back. The types
 * at the top are fixtures, each exercising a serializer rule: XML attribute and element names,
 * XmlIgnore, DefaultValue, XmlEnum names, both callbacks, a CollectionBase list and an XmlKey
 * field. Every round-trip path shares AllKinds and AssertAllKinds, so a value kind added to one
 * must be added to the other at the same index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Serialization;

namespace ZALRELIN.Tests
{
    /// <summary>
    /// Fast carries an XmlEnum name, so it is stored as the string fast-mode, while Slow keeps its
    /// member name.
    /// </summary>
    public enum Mode
    {
        [XmlEnum("fast-mode")]
        Fast,
        Slow
    }

    public class Part
    {
        public string Label;
    }

    /// <summary>
    /// Each member of this fixture hits one serializer rule, and ObjectsToDictionariesAndBack
    /// asserts the stored key and value for each.
    /// </summary>
    [XmlRoot("settings")]
    public class Settings : IDeserializationCallback, ISerializationCallback
    {
        [XmlAttribute("id")]
        public int Id;
        [XmlElement("title")]
        public string Title { get; set; }
        /// <summary>
        /// Ignored members are neither written nor read, so the initializer value s survives
        /// deserialization into a new object.
        /// </summary>
        [XmlIgnore]
        public string Secret = "s";
        /// <summary>
        /// When the value equals its DefaultValue, Level is left out of the dictionary, and reading
        /// into an existing object then leaves that object's Level unchanged.
        /// </summary>
        [DefaultValue(5)]
        public int Level = 5;
        public Mode FieldMode;
        public Mode PropMode { get; set; }
        public Size Area { get; set; }
        public byte[] Blob;
        public double Ratio;
        public bool On;
        public DateTime When;
        public Part Inner;
        public List<string> Tags;
        public int[] Numbers;
        [XmlIgnore]
        public object DeserializedFrom;

        /// <summary>
        /// The serializer is expected to call this after filling the object and to pass the source
        /// dictionary as sender, which the test checks with Assert.Same.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            DeserializedFrom = sender;
        }

        /// <summary>
        /// The sender is cast to NSDictionary, so this callback only works when serializing into a
        /// dictionary; the key it adds appears in the output beside the serialized members.
        /// </summary>
        public void OnSerialization(object sender)
        {
            ((NSDictionary)sender)["extra"] = "cb";
        }
    }

    /// <summary>
    /// An untyped CollectionBase: its element type shows only in the indexer's return type, because
    /// the XmlArrayItem on Kit.Parts names no Type.
    /// </summary>
    public class PartList : System.Collections.CollectionBase
    {
        public Part this[int index] { get { return (Part)List[index]; } }
        public int Add(object part) { return List.Add(part); }
    }

    public class Kit
    {
        [XmlArrayItem("part")]
        public PartList Parts = new PartList();
        /// <summary>
        /// Declared as object, so the serializer must choose the representation from the runtime
        /// value; a List&lt;string&gt; here is written as an NSArray.
        /// </summary>
        public object Extra;
    }

    /// <summary>
    /// Wraps Settings in a property so that a whole-document read can map the root dictionary into
    /// it.
    /// </summary>
    public class SettingsDocument
    {
        public Settings Settings { get; set; }
    }

    public class Record
    {
        /// <summary>
        /// The key field is written by change-set serialization even when unchanged, so the output
        /// shows which record the changes belong to.
        /// </summary>
        [XmlKey]
        public int Id;
        public string Name;
        public int Age;
    }

    public class PropertyListTests
    {
        /// <summary>
        /// Builds one value of each supported kind, plus edge cases: characters that need XML
        /// escaping, an int next to a long above int range, a Local date, empty and whitespace
        /// strings, an empty key, an empty array, empty bytes and ulong.MaxValue. Key z is added
        /// before key a to show that insertion order is kept.
        /// </summary>
        private static NSArray AllKinds()
        {
            var dict = new NSDictionary();
            dict.Add("z", "last added first");
            dict.Add("a", new NSArray(1, "two"));
            dict.Add("", "");
            return new NSArray("text <&>", 42, 5000000000L, 2.5, true, false,
                new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Local), new byte[] { 1, 2, 3 }, dict, new NSArray(), "  ", ulong.MaxValue, "", new byte[0]);
        }

        private static void AssertAllKinds(NSArray array)
        {
            Assert.Equal(14, array.Count);
            Assert.Equal("text <&>", array[0]);
            Assert.Equal(42, array[1]);
            Assert.Equal(5000000000L, array[2]);
            Assert.Equal(2.5, array[3]);
            Assert.Equal(true, array[4]);
            Assert.Equal(false, array[5]);
            // DateTime equality ignores Kind, so this checks only that the clock fields of the
            // Local date survive the round trip.
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), array[6]);
            Assert.Equal(new byte[] { 1, 2, 3 }, array[7]);
            var dict = (NSDictionary)array[8];
            // Keys come back in insertion order, not sorted.
            Assert.Equal(new[] { "z", "a", "" }, dict.Keys);
            Assert.Equal("", dict[""]);
            Assert.Equal(new object[] { 1, "two" }, ((NSArray)dict["a"]).ToArray());
            Assert.Empty((NSArray)array[9]);
            Assert.Equal("  ", array[10]);
            Assert.Equal(ulong.MaxValue, array[11]);
            Assert.Equal("", array[12]);
            Assert.Equal(new byte[0], array[13]);
        }

        [Fact]
        public void ArrayDocumentsRoundTrip()
        {
            NSArray array = AllKinds();
            // Each block writes through one output path and reads back through the matching input
            // path, and the same AssertAllKinds validates all of them.
            using (var dir = new TempDir())
            {
                array.Save(dir.File("a.plist"));
                AssertAllKinds(NSArray.FromFile(dir.File("a.plist")));
            }
            using (var stream = new MemoryStream())
            {
                array.Save(stream);
                stream.Position = 0;
                AssertAllKinds(NSArray.FromStream(stream));
            }
            AssertAllKinds(NSArray.FromStream(new MemoryStream(array.GetXmlBytes())));
            // The output of SaveToXml(false) is matched as exact substrings, so it is expected to
            // have no whitespace between elements and to escape <, & and >.
            string xml = array.SaveToXml(false);
            Assert.Contains("<plist version=\"1.0\"><array><string>text &lt;&amp;&gt;</string><integer>42</integer>", xml);
            Assert.Contains("<dict><key>z</key><string>last added first</string><key>a</key><array>", xml);
            AssertAllKinds(NSArray.FromXml(xml));
            AssertAllKinds(NSArray.FromXml(array.SaveToXml()));
            // ToString gives the default SaveToXml output.
            Assert.Equal(array.SaveToXml(), array.ToString());
            AssertAllKinds(new NSArray(array.ToXml()));
            var doc = new XmlDocument();
            array.SaveToXml(doc);
            AssertAllKinds(new NSArray(doc));
        }

        [Fact]
        public void MalformedDocuments()
        {
            // A root element other than plist, or an unknown value element, is a format error.
            Assert.Throws<InvalidDataException>(() => NSArray.FromXml("<root/>"));
            Assert.Throws<InvalidDataException>(() => NSArray.FromXml("<plist><array><nope/></array></plist>"));
            // A valid document whose root value is a dictionary fails the cast when read as an
            // array, while the XmlDocument constructor reports the same case as
            // InvalidDataException.
            Assert.Throws<InvalidCastException>(() => NSArray.FromXml("<plist><dict/></plist>"));
            var doc = new XmlDocument();
            doc.LoadXml("<plist><dict/></plist>");
            Assert.Throws<InvalidDataException>(() => new NSArray(doc));
            // A value of an unsupported type is rejected when the array is written, not when the
            // value is added.
            Assert.Throws<InvalidDataException>(() => new NSArray(new object()).SaveToXml());
            // An empty plist element is read as a document with a null content object.
            Assert.Null(NSPropertyList.FromXml("<plist/>").ContentObject);
            Assert.Equal("fallback", new NSDictionary().TryGetValue("k", "fallback"));
        }

        /// <summary>
        /// Sets every member, Secret included, to a value other than its initializer, so the tests
        /// can tell written values from defaults.
        /// </summary>
        private static Settings Sample()
        {
            return new Settings
            {
                Id = 7, Title = "t", Secret = "hidden", FieldMode = Mode.Fast, PropMode = Mode.Slow,
                Area = new Size(3, 4), Blob = new byte[] { 9 }, Ratio = 0.5, On = true,
                When = new DateTime(2021, 1, 2, 3, 4, 5), Inner = new Part { Label = "in" },
                Tags = new List<string> { "x", "y" }, Numbers = new[] { 1, 2 }
            };
        }

        [Fact]
        public void ObjectsToDictionariesAndBack()
        {
            var serializer = new PListSerializer();
            var dict = new NSDictionary();
            serializer.Serialize(dict, Sample());
            Assert.Equal("cb", dict["extra"]);
            Assert.Equal(7, dict["id"]);
            Assert.Equal("t", dict["title"]);
            Assert.False(dict.ContainsKey("Secret"));
            Assert.False(dict.ContainsKey("Level"));
            // Enum fields and enum properties are both written as names: the XmlEnum name where
            // there is one, the member name otherwise.
            Assert.Equal("fast-mode", dict["FieldMode"]);
            Assert.Equal("Slow", dict["PropMode"]);

            // Through a written document, as the application stores it.
            var read = NSPropertyList.FromXml(new NSPropertyList(dict).SaveToXml()).ContentObject as NSDictionary;
            var back = (Settings)serializer.Deserialize(read, typeof(Settings));
            Assert.Equal(7, back.Id);
            Assert.Equal("t", back.Title);
            Assert.Equal("s", back.Secret);
            Assert.Equal(5, back.Level);
            Assert.Equal(Mode.Fast, back.FieldMode);
            Assert.Equal(Mode.Slow, back.PropMode);
            // Size is a struct with no serializer attributes, yet it round-trips through the
            // dictionary.
            Assert.Equal(new Size(3, 4), back.Area);
            Assert.Equal(new byte[] { 9 }, back.Blob);
            Assert.Equal(0.5, back.Ratio);
            Assert.True(back.On);
            Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), back.When);
            Assert.Equal("in", back.Inner.Label);
            Assert.Equal(new List<string> { "x", "y" }, back.Tags);
            Assert.Equal(new[] { 1, 2 }, back.Numbers);
            Assert.Same(read, back.DeserializedFrom);

            // Deserializing into an existing object sets only the members present in the
            // dictionary, so the ignored and defaulted members keep the values set here.
            var existing = new Settings { Secret = "mine", Level = 9 };
            serializer.Deserialize(read, existing);
            Assert.Equal("mine", existing.Secret);
            Assert.Equal(9, existing.Level);
            Assert.Equal("t", existing.Title);

            // A list in an object field, and a typed collection whose XmlArrayItem names no Type.
            var kit = new Kit { Extra = new List<string> { "e" } };
            kit.Parts.Add(new Part { Label = "p" });
            var kitDict = new NSDictionary();
            serializer.Serialize(kitDict, kit);
            Assert.Equal(new object[] { "e" }, ((NSArray)kitDict["Extra"]).ToArray());
            Assert.Equal("p", ((Kit)serializer.Deserialize(kitDict, typeof(Kit))).Parts[0].Label);
        }

        [Fact]
        public void NewChildrenAndWholeDocuments()
        {
            var serializer = new PListSerializer();
            var root = new NSDictionary();
            // The child is stored under the XmlRoot name of the object's type, settings, and
            // returned so callers can add to it.
            NSDictionary child = serializer.SerializeToNewChild(root, Sample());
            Assert.Same(child, root["settings"]);

            // The document's root dictionary is taken as the Settings member of the wrapper type,
            // so document.Settings gets the fields stored in child.
            var document = (SettingsDocument)serializer.Deserialize(new NSPropertyList(child), typeof(SettingsDocument));
            Assert.Equal("t", document.Settings.Title);
            Assert.Equal(Mode.Fast, document.Settings.FieldMode);
        }

        [Fact]
        public void ChangeSets()
        {
            var serializer = new PListSerializer();
            var before = new Record { Id = 1, Name = "a", Age = 30 };
            var after = new Record { Id = 1, Name = "b", Age = 30 };
            // Only members whose values differ appear in the change set; GetChanges does not add
            // the key field.
            NSDictionary changes = serializer.GetChanges(before, after);
            Assert.Equal(new[] { "Name" }, changes.Keys);
            Assert.Equal("b", changes["Name"]);

            var written = new NSDictionary();
            // Given a previous object, Serialize writes the key plus the changed members, so the
            // unchanged Age is absent.
            serializer.Serialize(written, typeof(Record), after, before);
            Assert.Equal(new Dictionary<string, object> { { "Id", 1 }, { "Name", "b" } }, written);

            var parent = new NSDictionary();
            // Record has no XmlRoot, so the child key is the type name Record.
            serializer.SerializeToNewChild(parent, typeof(Record), new Record { Id = 1, Name = "a", Age = 31 }, before);
            Assert.Equal(new Dictionary<string, object> { { "Id", 1 }, { "Age", 31 } }, (NSDictionary)parent["Record"]);
            // A second call merges into the same dictionary.
            serializer.SerializeToNewChild(parent, typeof(Record), new Record { Id = 1, Name = "c", Age = 30 }, before);
            // Name is added and the earlier Age stays, even though the new Age equals the
            // baseline: merging adds to the child without removing earlier keys.
            Assert.Equal(new Dictionary<string, object> { { "Id", 1 }, { "Age", 31 }, { "Name", "c" } }, (NSDictionary)parent["Record"]);
        }
    }
}
