using System;
using System.IO;

// The library keeps process-wide state (the settings document, MyApp, trace listeners), so tests
// run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRELIN.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, deleted with everything in it on Dispose.
    /// </summary>
    public sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
