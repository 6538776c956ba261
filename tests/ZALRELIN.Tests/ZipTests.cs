/*
 * Exercises ZipHelper against archives built with SharpZipLib. The tests cover zipping a file, a
 * stream and a directory, and unzipping a whole archive, chosen entries or one inner file. They
 * also cover passwords, skipping entries whose paths leave the target folder, and unzipping
 * through a separate helper program. MakeZip writes archives entry by entry, so a test controls
 * the exact entry names, the password and the content.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class ZipTests
    {
        /// <summary>
        /// Writes an archive of the given entries, encrypted when a password is given.
        /// </summary>
        private static void MakeZip(string file, string password, params string[] namesAndTexts)
        {
            using (var zip = new ZipOutputStream(File.Create(file)))
            {
                // A null password writes unencrypted entries.
                zip.Password = password;
                // namesAndTexts alternates entry name and text, so it needs an even length, or
                // namesAndTexts[i + 1] runs past the end.
                for (int i = 0; i < namesAndTexts.Length; i += 2)
                {
                    zip.PutNextEntry(new ZipEntry(namesAndTexts[i]));
                    byte[] data = Encoding.UTF8.GetBytes(namesAndTexts[i + 1]);
                    zip.Write(data, 0, data.Length);
                }
            }
        }

        [Fact]
        public void ZipsAndUnzipsFilesAndStreams()
        {
            using (var dir = new TempDir())
            {
                File.WriteAllText(dir.File("a.txt"), new string('a', 5000));
                var progress = new List<int>();
                // The progress callback is expected to end at 100 percent, both when zipping and
                // when unzipping.
                ZipHelper.ZipFile(dir.File("a.txt"), dir.File("a.zip"), 9, (s, e) => progress.Add(e.ProgressPercentage));
                Assert.Equal(100, progress[progress.Count - 1]);
                progress.Clear();
                Assert.True(ZipHelper.UnZipFile(dir.File("a.zip"), dir.File("out"), null, (s, e) => progress.Add(e.ProgressPercentage)));
                Assert.Equal(100, progress[progress.Count - 1]);
                Assert.Equal(new string('a', 5000), File.ReadAllText(dir.File("out/a.txt")));

                File.Delete(dir.File("a.txt"));
                // The one-argument UnZipFile extracts beside the archive, so a.txt reappears in
                // dir.
                ZipHelper.UnZipFile(dir.File("a.zip"));
                Assert.True(File.Exists(dir.File("a.txt")));

                using (var source = new MemoryStream(Encoding.UTF8.GetBytes("hello")))
                using (var zipped = new MemoryStream())
                {
                    // The data is stored under the entry name "s.txt", which UnZipStream then
                    // writes into the "s" folder.
                    ZipHelper.ZipStream(source, zipped, "s.txt", 6, null);
                    using (var readBack = new MemoryStream(zipped.ToArray()))
                        Assert.True(ZipHelper.UnZipStream(readBack, dir.File("s"), null, null));
                }
                Assert.Equal("hello", File.ReadAllText(dir.File("s/s.txt")));
                // A null stream gives false rather than an exception, while a missing source file
                // makes ZipFile throw FileNotFoundException.
                Assert.False(ZipHelper.UnZipStream(null, dir.Path, null, null));
                Assert.Throws<FileNotFoundException>(() => ZipHelper.ZipFile(dir.File("none"), dir.File("n.zip")));
            }
        }

        [Fact]
        public void ZipsADirectory()
        {
            using (var dir = new TempDir())
            {
                Directory.CreateDirectory(dir.File("logs/sub"));
                File.WriteAllText(dir.File("logs/a.txt"), "A");
                File.WriteAllText(dir.File("logs/sub/b.txt"), "B");
                // Entries are stored under the folder's own name, such as "logs/sub/b.txt", and
                // the missing "new" folder is created for the archive.
                ZipHelper.ZipDirectory(dir.File("logs/"), dir.File("new/logs.zip"));
                // A bare name finds the nested entry, and this form returns the entry's bytes.
                Assert.Equal("B", Encoding.UTF8.GetString(ZipHelper.UnZipInnerFile(dir.File("new/logs.zip"), "b.txt")));
                // With a target folder, the entry is matched by its full path ignoring case and
                // extracted with that path, so exactly one file appears, at one/logs/sub/b.txt.
                ZipHelper.UnZipInnerFile(dir.File("new/logs.zip"), "LOGS/SUB/B.TXT", dir.File("one"));
                Assert.Equal(new[] { dir.File("one/logs/sub/b.txt") }, Directory.GetFiles(dir.File("one"), "*", SearchOption.AllDirectories));
                Assert.Throws<DirectoryNotFoundException>(() => ZipHelper.ZipDirectory(dir.File("none"), dir.File("x.zip")));

                // A bare archive name and a one-segment relative folder; a bare name unzips in
                // the current folder.
                string cwd = Directory.GetCurrentDirectory();
                // The relative paths below resolve against the current folder, which finally
                // restores even when an assertion fails.
                Directory.SetCurrentDirectory(dir.Path);
                try
                {
                    ZipHelper.ZipDirectory("logs", "bare.zip");
                    Directory.Delete("logs", true);
                    ZipHelper.UnZipFile("bare.zip");
                    Assert.Equal("B", File.ReadAllText("logs/sub/b.txt"));
                }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                }
                // The archive made from a bare "logs" still puts the folder name in front of each
                // entry.
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(dir.File("bare.zip")))
                    Assert.NotNull(zip.GetEntry("logs/sub/b.txt"));
            }
        }

        [Fact]
        public void PasswordsAndSelectedEntries()
        {
            using (var dir = new TempDir())
            {
                // This makes two entries, one inside folder "x", both encrypted with "pw".
                MakeZip(dir.File("p.zip"), "pw", "x/one.txt", "1", "two.txt", "2");
                Assert.True(ZipHelper.UnZipFile(dir.File("p.zip"), dir.File("ok"), "pw", null));
                Assert.Equal("1", File.ReadAllText(dir.File("ok/x/one.txt")));
                // A wrong password makes UnZipFile throw instead of returning false.
                Assert.ThrowsAny<System.Exception>(() => ZipHelper.UnZipFile(dir.File("p.zip"), dir.File("bad"), "wrong", null));

                Directory.CreateDirectory(dir.File("sel"));
                // Chosen entries are matched ignoring case and written flat, so only one.txt lands
                // in sel, without the "x" folder.
                ZipHelper.UnZipFiles(dir.File("p.zip"), new[] { "X/ONE.TXT" }, dir.File("sel"), "pw", null);
                Assert.Equal(new[] { dir.File("sel/one.txt") }, Directory.GetFiles(dir.File("sel")));
            }
        }

        [Fact]
        public void EntriesOutsideTheTargetAreSkipped()
        {
            using (var dir = new TempDir())
            {
                // "../escaped.txt" would resolve to dir itself if it were extracted into t.
                MakeZip(dir.File("evil.zip"), null, "../escaped.txt", "x", "inside.txt", "y");
                Assert.True(ZipHelper.UnZipFile(dir.File("evil.zip"), dir.File("t"), null, null));
                ZipHelper.UnZipInnerFile(dir.File("evil.zip"), "../escaped.txt", dir.File("t"));
                // Neither the whole-archive unzip nor the single-entry unzip writes escaped.txt
                // outside t, and inside.txt still extracts.
                Assert.False(File.Exists(dir.File("escaped.txt")));
                Assert.Equal("y", File.ReadAllText(dir.File("t/inside.txt")));
                // A name with no matching entry gives null.
                Assert.Null(ZipHelper.UnZipInnerFile(dir.File("evil.zip"), "none.txt"));
            }
        }

        /// <summary>
        /// The test host has no entry assembly, so the test assembly stands where an application's
        /// program stands: the build put MacOS/ZipHelper beside its folder, as beside the app's.
        /// </summary>
        [Fact]
        public void UnzipsThroughTheHelperProgram()
        {
            AppStart.AsProgram(() =>
            {
                using (var dir = new TempDir())
                {
                    // The quote in the password and the spaces in the entry and target names check
                    // that these values reach the helper program intact.
                    MakeZip(dir.File("p.zip"), "p\"w", "a b/c.txt", "C");
                    Assert.True(ZipHelper.unZipByProc(dir.File("p.zip"), dir.File("by proc"), "p\"w"));
                    Assert.Equal("C", File.ReadAllText(dir.File("by proc/a b/c.txt")));
                    // A wrong password makes unZipByProc return false instead of throwing.
                    Assert.False(ZipHelper.unZipByProc(dir.File("p.zip"), dir.File("bad"), "wrong"));
                }
            });
        }
    }
}
