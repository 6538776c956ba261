/*
 * Checks the shared helpers in ZALRELIN.Common: temp-file naming, path comparison and joining,
 * string joins and full-width conversion, collection-to-array extensions, and a Rational read from
 * raw bytes. Each test stands alone. Only the temp-file test touches the disk, and it removes the
 * whole unique folder it made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class TextTests
    {
        [Fact]
        public void TempFileNamesStayUniqueWithDotsInThePrefix()
        {
            // The unique outer folder keeps runs apart. "nested" does not exist yet, so the
            // File.WriteAllText below only succeeds if GetTempFileName creates the missing
            // folders.
            string dir = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N"), "nested");
            try
            {
                string first = PathUtils.GetTempFileName("backup.db", ".tmp", dir);
                File.WriteAllText(first, "keep");
                // The extension is given here without its dot, and the name must still differ from
                // the first one, which now exists on disk.
                string second = PathUtils.GetTempFileName("backup.db", "tmp", dir);
                Assert.NotEqual(first, second);
                Assert.StartsWith("backup.db", Path.GetFileName(first));
                Assert.EndsWith(".tmp", first);
                // The first file must keep its content, so asking for a second name must not
                // overwrite an existing file.
                Assert.Equal("keep", File.ReadAllText(first));
                // With a null extension, the name the test expects has no extension at all.
                Assert.Equal("", Path.GetExtension(PathUtils.GetTempFileName("x", null, dir)));
            }
            finally
            {
                // Deleting the parent of dir removes the unique outer folder as well, not just
                // "nested".
                Directory.Delete(Path.GetDirectoryName(dir), true);
            }
        }

        [Fact]
        public void PathRules()
        {
            // The expectations are that case and a trailing backslash are ignored, a trailing
            // forward slash is not, and two empty paths never count as equal.
            Assert.True(PathUtils.PathEqual(@"C:\A\", @"c:\a"));
            Assert.False(PathUtils.PathEqual("c:/a/", "c:/a"));
            Assert.False(PathUtils.PathEqual("", ""));
            // UnixCombine merges the slashes at each join, so "a/" and "/b" give "a/b", and it
            // skips a null part.
            Assert.Equal("a/b", PathUtils.UnixCombine("a/", "/b"));
            Assert.Equal("a/b/c", PathUtils.UnixCombine("a", "b", "c"));
            Assert.Equal("a", PathUtils.UnixCombine("a", null));
            Assert.True(PathUtils.IsInvalidFileName("a\0b"));
            Assert.True(PathUtils.IsInvalidFileName(null));
            Assert.False(PathUtils.IsInvalidFileName("a.txt"));
            Assert.Equal("a_b", PathUtils.ReplaceFileNameInvalidChars("a/b", '_'));
        }

        [Fact]
        public void StringHelpers()
        {
            Assert.True(" \t".IsNullOrWhiteSpace());
            Assert.True(((string)null).IsNullOrWhiteSpace());
            // A null in the middle is written as an empty item between separators. The null-first
            // call on the next line returns "", while the list form two lines down gives ",b".
            Assert.Equal("a,,b", StringUtils.Join(",", "a", null, "b"));
            Assert.Equal("", StringUtils.Join(",", null, "b"));
            Assert.Equal(",b", StringUtils.Join(",", new List<string> { null, "b" }));
            // A null sequence for the generic overload throws instead of giving an empty string.
            Assert.Throws<ArgumentNullException>(() => StringUtils.Join<int>(",", null));
            // Full-width letters, digits and the ideographic space U+3000 become their ASCII
            // forms, and the test expects the multiplication sign to become an asterisk.
            Assert.Equal("AB 1*", Utils.SBCToDBC("ＡＢ\u3000１×"));
            Assert.True(Utils.StringArrayEquals(new[] { "a", "b" }, new[] { "a", "b" }));
            Assert.False(Utils.StringArrayEquals(new[] { "a" }, new[] { "A" }));
            // The comparison is case-sensitive, and two null arrays count as not equal.
            Assert.False(Utils.StringArrayEquals(null, null));
        }

        [Fact]
        public void CollectionsToArrays()
        {
            Assert.Equal(new[] { 1, 2 }, new ArrayList { 1, 2 }.ToArray<int>());
            var strings = new Dictionary<string, string> { { "k", "v" } };
            Assert.Equal(new[] { "v" }, strings.Values.ToArray());
            var objects = new Dictionary<string, object> { { "k", "v" } };
            Assert.Equal(new[] { "v" }, objects.Values.ToArray());
            objects["n"] = 1;
            // With object values the extension returns strings, so the int 1 comes back as "1".
            Assert.Equal(new[] { "v", "1" }, objects.Values.ToArray());
            Assert.Equal(new[] { 3 }, new Dictionary<int, int> { { 1, 3 } }.Values.ToArray<int, int>());
        }

        [Fact]
        public void RationalFromBytes()
        {
            var buffer = new byte[12];
            BitConverter.GetBytes(3).CopyTo(buffer, 4);
            BitConverter.GetBytes(4).CopyTo(buffer, 8);
            Assert.Equal(0.75, new Rational(buffer, 4).ToDouble);
            Assert.True(double.IsNaN(new Rational(new byte[8]).ToDouble));
        }
    }
}
