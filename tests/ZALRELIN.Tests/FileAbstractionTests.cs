/*
 * Tests file-like wrappers over in-memory streams, open file streams, paths and folders, read
 * through OpenRead and written through Create. For stream wrappers the tests check where the
 * wrapper starts, what Close does to the wrapped stream, and how Create and Delete cut its length.
 * For path wrappers they check parent-folder creation, truncation, MIME types and timestamps.
 * BrowsesAFolderTree walks a temporary folder through the directory, file and drive interfaces.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class FileAbstractionTests
    {
        /// <summary>
        /// The reader disposes the stream it is given, so each call also closes what OpenRead
        /// returned.
        /// </summary>
        private static string ReadAll(Stream stream)
        {
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void StreamSourcesAndStorages()
        {
            var memory = new MemoryStream(new byte[] { (byte)'a', (byte)'b', (byte)'c' });
            // Starting at position 1 makes the source cover only bc, so Length is 2 and every
            // OpenRead starts there again.
            memory.Position = 1;
            var source = new StreamSource(memory);
            Assert.True(source.Exists);
            Assert.Equal(2, source.Length);
            Assert.Equal("bc", ReadAll(source.OpenRead(FileOptions.None)));
            Assert.Equal("bc", ReadAll(source.OpenRead(FileOptions.None)));
            // After Close the source reports Exists false and Length -1, yet the MemoryStream
            // stays readable, so this Close does not dispose it.
            source.Close();
            Assert.False(source.Exists);
            Assert.Equal(-1, source.Length);
            Assert.True(memory.CanRead);

            var target = new MemoryStream();
            target.WriteByte((byte)'h');
            // The storage begins after the h already written. Its Length counts only its own
            // bytes, and each Create truncates back to that start, which is why the second write
            // leaves hq.
            var storage = new StreamStorage(target, true);
            using (var writer = new StreamWriter(storage.Create(FileOptions.None)))
                writer.Write("xyz");
            Assert.Equal(3, storage.Length);
            using (var writer = new StreamWriter(storage.Create(FileOptions.None)))
                writer.Write("q");
            Assert.Equal("hq", System.Text.Encoding.ASCII.GetString(target.ToArray()));
            // Delete trims the stream back to the start position but the storage still exists;
            // Close then disposes target here, unlike StreamSource above.
            storage.Delete();
            Assert.Equal(1, target.Length);
            Assert.True(storage.Exists);
            storage.Close();
            Assert.False(target.CanWrite);
        }

        [Fact]
        public void FileSourcesAndStorages()
        {
            using (var dir = new TempDir())
            {
                // The folders new/deep don't exist yet, so Create must make them; a second Create
                // must truncate the longer text.
                var storage = new FileStorage(dir.File("new/deep/f.txt"));
                Assert.Equal(dir.File("new/deep/f.txt"), storage.FullName);
                Assert.False(storage.Exists);
                using (var writer = new StreamWriter(storage.Create(FileOptions.None)))
                    writer.Write("long text");
                Assert.True(storage.Exists);
                using (var writer = new StreamWriter(storage.Create(FileOptions.None)))
                    writer.Write("short");
                Assert.Equal("short", File.ReadAllText(dir.File("new/deep/f.txt")));
                Assert.Equal("text/plain", storage.MimeType);

                var source = new FileSource(dir.File("new/deep/f.txt"));
                Assert.Equal("short", ReadAll(source.OpenRead(FileOptions.None)));

                using (var stream = File.Open(dir.File("new/deep/f.txt"), FileMode.Open, FileAccess.ReadWrite))
                {
                    // These wrappers take name and full path from the open FileStream; with false
                    // passed, Close leaves the stream usable, so it is rewound and reused.
                    var streamSource = new FileStreamSource(stream, false);
                    Assert.Equal("f.txt", streamSource.FileName);
                    Assert.Equal("short", ReadAll(streamSource.OpenRead(FileOptions.None)));
                    streamSource.Close();

                    stream.Position = 0;
                    var streamStorage = new FileStreamStorage(stream, false);
                    Assert.Equal(dir.File("new/deep/f.txt"), streamStorage.FullName);
                    Assert.Equal("f.txt", streamStorage.Name);
                    Assert.Equal(5, streamStorage.Length);
                    // A write through the shared stream shows in Length at once, and still after
                    // Flush and Refresh.
                    stream.Position = 5;
                    stream.WriteByte((byte)'!');
                    Assert.Equal(6, streamStorage.Length);
                    stream.Flush();
                    streamStorage.Refresh();
                    Assert.Equal(6, streamStorage.Length);
                    // CreationTime cannot be set through a stream wrapper and throws
                    // InvalidOperationException.
                    Assert.Throws<InvalidOperationException>(() => streamStorage.CreationTime = DateTime.Now);
                }
                storage.Delete();
                Assert.False(File.Exists(dir.File("new/deep/f.txt")));
            }
        }

        [Fact]
        public void BrowsesAFolderTree()
        {
            using (var dir = new TempDir())
            {
                var root = new DirectoryStorage(dir.Path);
                root.CreateDirectory("sub");
                using (var writer = new StreamWriter(root.Create("a.jpg", FileOptions.None)))
                    writer.Write("1234");
                // DirectoryStorage implements FileExists on both interfaces, so each is reached
                // through a cast.
                Assert.True(((IDirectoryStorage)root).FileExists("a.jpg"));
                Assert.True(((IDirectorySource)root).FileExists("a.jpg"));
                Assert.Equal("1234", ReadAll(root.OpenRead("a.jpg", FileOptions.None)));

                Assert.Equal(new[] { "sub" }, root.GetDirs().Select(d => d.Name));
                IFileInfo file = root.GetFiles().Single();
                Assert.Equal(4, file.Length);
                Assert.Equal("image/jpeg", file.MimeType);
                Assert.Equal("1234", ReadAll(file.Source.OpenRead(FileOptions.None)));
                using (var writer = new StreamWriter(file.Storage.Create(FileOptions.None)))
                    writer.Write("56");
                // LastWriteTime set on the file info reaches the disk: after Refresh the same
                // value reads back, and a fresh GetFile sees the new length 2.
                var when = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Local);
                file.LastWriteTime = when;
                file.Refresh();
                Assert.Equal(when, file.LastWriteTime);
                Assert.Equal(2, root.GetFile("a.jpg").Length);

                // GetDir returns an info for a folder that need not exist; Create and Delete then
                // act on disk.
                IDirectoryInfo child = root.GetDir("made");
                Assert.False(child.Exists);
                child.Create();
                Assert.True(Directory.Exists(dir.File("made")));
                child.Delete();
                Assert.False(Directory.Exists(dir.File("made")));
                root.GetDirStorage("sub").GetFileStorage("x").Create(FileOptions.None).Dispose();
                // Delete(true) removes sub even though it holds the file x.
                new DirectorySource(dir.File("sub")).Delete(true);
                Assert.False(Directory.Exists(dir.File("sub")));

                IDirectorySource source = root.GetDirSource(".");
                // Delete on a file returns true when it removed it and false when it was already
                // gone.
                Assert.True(source.Delete("a.jpg"));
                Assert.False(source.Delete("a.jpg"));

                // Drive sizes are checked only as ranges, because they depend on the machine
                // running the test.
                IDriveInfo drive = ((IDriveStorage)root).DriveInfo;
                Assert.True(drive.TotalSize > 0);
                Assert.InRange(drive.AvailableFreeSpace, 0, drive.TotalSize);
                Assert.InRange(new DriveInfoBase("/").TotalFreeSpace, drive.AvailableFreeSpace, long.MaxValue);
            }
        }
    }
}
