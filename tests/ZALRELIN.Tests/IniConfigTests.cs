/*
 * Tests IniConfig, an XML file read and written as sections of named values, and IniConfigEx,
 * which these tests only read through. Each writing test calls the static saveConfigFile, which
 * takes no path, before opening a new instance on the file. The tests cover typed values, keys
 * that are not valid XML names, whole-section reads and writes, fallbacks for bad or missing
 * values, and rewriting a file as UTF-16.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;
using ZALRELIN.Configuration;

namespace ZALRELIN.Tests
{
    public class IniConfigTests
    {
        [Fact]
        public void WritesSavesAndReadsBack()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("c.xml");
                File.WriteAllText(file, "<IniConfig/>");
                var config = new IniConfig(file);
                var when = new DateTime(2020, 1, 2, 3, 4, 5);
                config.WriteValue("Main", "Name", "n");
                config.WriteBool("Main", "Flag", true);
                config.WriteInt("Main", "Count", 42);
                config.WriteFloat("Main", "Ratio", 1.5f);
                config.WriteDateTime("Main", "When", when);
                IniConfig.saveConfigFile();

                var again = new IniConfig(file);
                Assert.Equal("n", again.ReadValue("Main", "Name", "d"));
                Assert.True(again.ReadBool("Main", "Flag", false));
                Assert.Equal(42, again.ReadInt("Main", "Count", 0));
                Assert.Equal(1.5f, again.ReadFloat("Main", "Ratio", 0));
                Assert.Equal(when, again.ReadDateTime("Main", "When", DateTime.MinValue));
                // A missing key or a missing section returns the given default.
                Assert.Equal("d", again.ReadValue("Main", "Missing", "d"));
                Assert.Equal("d", again.ReadValue("NoSection", "Name", "d"));
                Assert.Equal(7, again.ReadInt("Main", "Missing", 7));
                // A value that is not a number reads as 0, not as the default 7, so the default
                // only covers a missing key.
                again.WriteValue("Main", "Count", "x");
                Assert.Equal(0, again.ReadInt("Main", "Count", 7));
            }
        }

        [Fact]
        public void AnyKeyIsStoredAndReadBack()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("c.xml");
                File.WriteAllText(file, "<IniConfig/>");
                var config = new IniConfig(file);
                // These keys can't serve as XML element names as they stand (leading digit, space,
                // backslash, ampersand, text shaped like an XmlConvert escape), yet each must
                // round-trip; a plain key is written as an element of that name.
                string[] keys = { "1", "9abc", "a b", @"usb\vid", "R&D", "plain", "a_x0041_b" };
                foreach (string key in keys)
                    config.WriteValue("Keys", key, "v-" + key);
                IniConfig.saveConfigFile();
                Assert.Contains("<plain>v-plain</plain>", File.ReadAllText(file));

                config = new IniConfig(file);
                foreach (string key in keys)
                    Assert.Equal("v-" + key, config.ReadValue("Keys", key, null));
                Dictionary<string, string> section = config.ReadSection("Keys");
                // Section keys come back in the order they were written.
                Assert.Equal(keys, section.Keys);
                // ReadSectionFlipNameValue maps each value to its key.
                Assert.Equal("a b", config.ReadSectionFlipNameValue("Keys")["v-a b"]);
                // An empty key returns the default.
                Assert.Equal("d", config.ReadValue("Keys", "", "d"));
                config.DeleteKey("Keys", "R&D");
                Assert.Null(config.ReadValue("Keys", "R&D", null));

                var readOnly = new IniConfigEx(file);
                Assert.Equal(@"v-usb\vid", readOnly.ReadValue("Keys", @"usb\vid", null));
                Assert.Equal("a b", readOnly.ReadSectionFlipNameValue("Keys")["v-a b"]);
            }
        }

        [Fact]
        public void Sections()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("c.xml");
                File.WriteAllText(file, "<IniConfig><Sites><a>1</a><b>2</b></Sites></IniConfig>");
                var config = new IniConfig(file);
                Assert.Equal(new[] { "a", "b" }, config.ReadSectionNames("Sites"));
                Assert.Equal(new[] { "1", "2" }, config.ReadSectionValues("Sites"));
                // WriteSectionItems replaces the section's contents, so a and b are gone
                // afterwards.
                config.WriteSectionItems("Sites", new Dictionary<string, string> { { "c", "3" } });
                Assert.Equal(new Dictionary<string, string> { { "c", "3" } }, config.ReadSection("Sites"));
                config.WriteSection("Empty");
                Assert.Empty(config.ReadSection("Empty"));
                // Reading a deleted section gives empty results rather than an error.
                config.DeleteSection("Sites");
                Assert.Empty(config.ReadSection("Sites"));
                Assert.Empty(config.ReadSectionValues("Sites"));
            }
        }

        [Fact]
        public void ReadOnlyTwin()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("c.xml");
                File.WriteAllText(file, "<IniConfig><S><b>yes</b><n>2</n><t>true</t><v>x</v></S></IniConfig>");
                var config = new IniConfigEx(file);
                // ReadBool does not accept yes and returns whatever default is passed, while 2 and
                // true both read as true.
                Assert.True(config.ReadBool("S", "b", true));
                Assert.False(config.ReadBool("S", "b", false));
                Assert.True(config.ReadBool("S", "n", false));
                Assert.True(config.ReadBool("S", "t", false));
                Assert.Equal(2, config.ReadInt("S", "n", 0));
                // As in IniConfig, unparsable text reads as 0 rather than the default 5.
                Assert.Equal(0, config.ReadInt("S", "v", 5));
                Assert.Equal("d", config.ReadValue("S", "none", "d"));
                Assert.Equal(new Dictionary<string, string> { { "b", "yes" }, { "n", "2" }, { "t", "true" }, { "v", "x" } }, config.ReadSection("S"));
                Assert.Equal("n", config.ReadSectionFlipNameValue("S")["2"]);
                Assert.Equal(new[] { "b", "n", "t", "v" }, config.ReadSectionNames("S"));
                Assert.Equal(new[] { "yes", "2", "true", "x" }, config.ReadSectionValues("S"));
            }
        }

        [Fact]
        public void ConvertsFilesToUnicode()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("c.xml");
                File.WriteAllText(file, "<IniConfig><S><k>中文</k></S></IniConfig>", new UTF8Encoding(false));
                // The UTF-8 file without a BOM is rewritten as UTF-16 little-endian with the FF FE
                // mark, so its first character is followed by a zero byte.
                IniConfig.ConvertToUnicode(file);
                byte[] bytes = File.ReadAllBytes(file);
                Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'<', 0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
                Assert.Equal("中文", new IniConfig(file).ReadValue("S", "k", null));
                string other = dir.File("d.xml");
                // IniConfigEx offers the same conversion, here for an ASCII file.
                File.WriteAllText(other, "<IniConfig/>", Encoding.ASCII);
                IniConfigEx.ConvertToUnicode(other);
                Assert.Equal("<IniConfig/>", File.ReadAllText(other, Encoding.Unicode));
            }
        }
    }
}
