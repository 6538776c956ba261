/*
 * Tests the background tasks: AsyncExecuteProcessTask running shell commands in asynchronous and
 * synchronous mode, the file and stream copy tasks, and FileMediaHelper's thumbnail and file
 * access. Each task is started and then awaited with WaitDone under a timeout. Its completion
 * handler, Result and Error are then checked. The cases include output larger than a pipe holds on
 * both pipes at once, missing programs, programs without output, and waits begun before the
 * process exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class AsyncTaskTests
    {
        /// <summary>
        /// The script is wrapped in double quotes after -c, so scripts passed here must not contain
        /// double quotes themselves.
        /// </summary>
        private static ProcessStartInfo Shell(string script)
        {
            return new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"");
        }

        [Fact]
        public void RunsAProgramAsynchronously()
        {
            string result = null;
            var lines = new List<string>();
            // The completion handler receives the combined output in e.Result, and the "state"
            // object comes back as AsyncState.
            var task = new AsyncExecuteProcessTask((s, e) => result = e.Result, "state");
            task.NewOutputLine += (s, e) => { lock (lines) lines.Add(e.Result); };
            // false selects asynchronous mode; the next test passes true for synchronous. The
            // script writes one line to each stream.
            task.Start(false, Shell("echo out; echo err 1>&2"));
            Assert.True(task.WaitDone(10000));
            Assert.True(task.WaitProcessExit(1000));
            Assert.Contains("out", result);
            Assert.Contains("err", result);
            // ErrorText is expected to hold just the standard error line, without its newline.
            Assert.Equal("err", task.ErrorText);
            Assert.Equal(task.ResultStr, task.Result);
            // NewOutputLine may fire from more than one thread, hence the lock. The lines are
            // sorted because their order across the two streams is not fixed.
            Assert.Equal(new[] { "err", "out" }, lines.ToArray().OrderBy());
            Assert.Equal("state", task.AsyncState);

            // Both pipes at once: every line of each reaches the result.
            var both = new AsyncExecuteProcessTask(null, null);
            // Each seq prints 300000 lines, one on stdout in the background and one on stderr.
            // Split gives one more element than there are newlines, so subtracting one counts the
            // 600000 lines.
            both.Start(false, Shell("seq 1 300000 & seq 1 300000 1>&2; wait"));
            Assert.True(both.WaitDone(20000));
            Assert.Equal(600000, both.ResultStr.Split('\n').Length - 1);
        }

        [Fact]
        public void RunsAProgramSynchronously()
        {
            object completedResult = null;
            int completions = 0;
            // completions counts calls to show the handler fires once. Interlocked is used because
            // the handler may run on a worker thread.
            var task = new AsyncExecuteProcessTask((s, e) => { completedResult = e.Result; Interlocked.Increment(ref completions); }, null);
            // Far more than a pipe holds, on both pipes.
            task.Start(true, Shell("head -c 200000 /dev/zero | tr '\\\\0' a; head -c 100000 /dev/zero | tr '\\\\0' b 1>&2"));
            Assert.True(task.WaitDone(20000));
            // A short pause after WaitDone gives a late second completion call time to show up
            // before the count is checked.
            Thread.Sleep(200);
            Assert.Equal(1, completions);
            string text = (string)completedResult;
            Assert.Equal(300000, text.Length);
            // In synchronous mode the result holds stdout followed by stderr with nothing between
            // them: 200000 a's and then 100000 b's.
            Assert.Equal(new string('a', 200000) + new string('b', 100000), text);
            Assert.Equal(100000, task.ErrorText.Length);
        }

        [Fact]
        public void StartFailuresAndProgramsWithoutOutput()
        {
            Exception error = null;
            var failing = new AsyncExecuteProcessTask((s, e) => error = e.Error, null);
            // Starting a path with no program behind it still completes the task, with the same
            // exception in the handler's e.Error and in Error.
            failing.Start(true, "/no/such/program");
            Assert.True(failing.WaitDone(5000));
            Assert.NotNull(error);
            Assert.Same(error, failing.Error);

            var silent = new AsyncExecuteProcessTask(null, null);
            silent.Start(false, "/bin/true");
            Assert.True(silent.WaitDone(5000));
            // WaitResult(-1) runs on a pool task so that a wait that never returns fails after 5
            // seconds instead of hanging. For a program without output it is expected to return
            // false.
            var wait = System.Threading.Tasks.Task.Run(() => silent.WaitResult(-1));
            Assert.True(wait.Wait(5000));
            Assert.False(wait.Result);
            var silentSync = new AsyncExecuteProcessTask(null, null);
            silentSync.Start(true, "/bin/true");
            wait = System.Threading.Tasks.Task.Run(() => silentSync.WaitResult(-1));
            Assert.True(wait.Wait(5000));
            Assert.False(wait.Result);
            Assert.True(silentSync.WaitDone(5000));

            // Waiting for output at once after an asynchronous start, before the process is there.
            for (int i = 0; i < 20; i++)
            {
                // This is repeated 20 times because WaitResult comes right after an asynchronous
                // Start, possibly before the process exists, and each run must still see the echo.
                var echo = new AsyncExecuteProcessTask(null, null);
                echo.Start(false, new ProcessStartInfo("/bin/echo", "hi"));
                Assert.True(echo.WaitResult(5000));
            }
            var talking = new AsyncExecuteProcessTask(null, null);
            // exec replaces the shell with sleep, so the process still running after "hi" is the
            // one that was started.
            talking.Start(false, Shell("echo hi; exec sleep 5"));
            Assert.True(talking.WaitResult(5000));
            // WaitResult returns on the first output while the process still runs. Cancel must
            // then end the task with IsCancelled set.
            talking.Cancel();
            Assert.True(talking.WaitDone(5000));
            Assert.True(talking.IsCancelled);
            talking.Dispose();
        }

        [Fact]
        public void CopiesInTheBackground()
        {
            using (var dir = new TempDir())
            {
                byte[] data = Encoding.ASCII.GetBytes(new string('x', 300000));
                File.WriteAllBytes(dir.File("src.bin"), data);
                var results = new List<object>();
                // All three copy tasks share this handler, and each is expected to add true.
                SyncCompletedHandler completed = (s, e) => { lock (results) results.Add(e.Result); };

                // The target folders a/b do not exist yet, so the copy is expected to create them.
                var toFile = new AsyncCopyFileToFile(dir.File("src.bin"), dir.File("a/b/copy.bin"), 4096, completed, null);
                var progress = new List<int>();
                toFile.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);
                Assert.True(toFile.Start());
                Assert.True(toFile.WaitDone(10000));
                Assert.Equal(data, File.ReadAllBytes(dir.File("a/b/copy.bin")));
                // The last progress report is expected to be 100.
                Assert.Equal(100, progress[progress.Count - 1]);

                var memory = new MemoryStream();
                var toStream = new AsyncCopyFileToStream(dir.File("src.bin"), memory, 4096, completed, null);
                toStream.Start();
                Assert.True(toStream.WaitDone(10000));
                Assert.Equal(data, memory.ToArray());

                using (var source = new MemoryStream(data))
                {
                    // CopyToAsync returns a task that must be started. The using block ends only
                    // after WaitDone, so the source stays open for the whole copy.
                    AsyncTask task = StreamHelper.CopyToAsync(source, dir.File("c/d.bin"), 4096, completed, null);
                    task.Start();
                    Assert.True(task.WaitDone(10000));
                }
                Assert.Equal(data, File.ReadAllBytes(dir.File("c/d.bin")));
                Assert.Equal(new object[] { true, true, true }, results.ToArray());

                Exception error = null;
                // A missing source ends in FileNotFoundException delivered through e.Error, not
                // thrown from Start.
                var missing = new AsyncCopyFileToFile(dir.File("none"), dir.File("x"), 4096, (s, e) => error = e.Error, null);
                missing.Start();
                Assert.True(missing.WaitDone(10000));
                Assert.IsType<FileNotFoundException>(error);
            }
        }

        [Fact]
        public void LocalMediaFile()
        {
            using (var dir = new TempDir())
            {
                using (var bitmap = new Bitmap(40, 20))
                    bitmap.Save(dir.File("p.png"), System.Drawing.Imaging.ImageFormat.Png);
                var media = new FileMediaHelper(dir.File("p.png"));
                var thumb = new MemoryStream();
                // A 16x16 thumbnail is asked for from a 40x20 image, and the saved image is
                // expected to measure exactly 16x16.
                IAsyncTask task = media.GetThumbnail(thumb, new Size(16, 16), null, null);
                Assert.True(task.WaitDone(10000));
                Assert.Equal(true, task.Result);
                using (var image = Image.FromStream(new MemoryStream(thumb.ToArray())))
                    Assert.Equal(new Size(16, 16), image.Size);
                // A missing file gives a null image from the synchronous call and Result false
                // from the task.
                Assert.Null(new FileMediaHelper(dir.File("none.png")).GetThumbnailImage(new Size(8, 8)));
                IAsyncTask none = new FileMediaHelper(dir.File("none.png")).GetThumbnail(thumb, new Size(8, 8), null, null);
                Assert.True(none.WaitDone(10000));
                Assert.Equal(false, none.Result);

                var text = new FileMediaHelper(dir.File("t.txt"));
                using (var s = text.Create())
                    s.Write(new byte[] { 1, 2, 3 }, 0, 3);
                // Opening for Write keeps the length at 3 and overwrites the first byte, giving 9,
                // 2, 3, unlike Create.
                using (var s = text.Open(FileStreamAccess.Write, FileOptions.None))
                    s.WriteByte(9);
                using (var s = text.Open(FileStreamAccess.Read, FileOptions.None))
                    Assert.Equal(3, s.Length);
                using (var s = text.OpenRead())
                    Assert.Equal(9, s.ReadByte());
                Assert.True(text.Read(dir.File("out/t.txt"), null, null).WaitDone(10000));
                Assert.Equal(new byte[] { 9, 2, 3 }, File.ReadAllBytes(dir.File("out/t.txt")));
                var copy = new MemoryStream();
                Assert.True(text.Read(copy, null, null).WaitDone(10000));
                Assert.Equal(new byte[] { 9, 2, 3 }, copy.ToArray());
                // Write replaces the file's contents, so the one-byte stream leaves a one-byte
                // file.
                Assert.True(text.Write(new MemoryStream(new byte[] { 7 }), null, null).WaitDone(10000));
                Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(dir.File("t.txt")));
                // Opening with Create truncates the file to empty.
                using (var s = text.Open(FileStreamAccess.Create, FileOptions.None))
                    Assert.Equal(0, s.Length);
                // An access value outside the enum gives null instead of throwing.
                Assert.Null(text.Open((FileStreamAccess)9, FileOptions.None));
            }
        }
    }

    internal static class Sorting
    {
        /// <summary>
        /// Sorts in place with ordinal comparison and returns the same array, so the call can sit
        /// inside an assertion.
        /// </summary>
        public static string[] OrderBy(this string[] items)
        {
            Array.Sort(items, StringComparer.Ordinal);
            return items;
        }
    }
}
