/*
 * Checks FileBackupHelper. Backup saves the file at its backup path, which defaults to the name
 * plus .tmp. Restore puts the file back and removes the backup, and Dispose deletes any backup
 * left.
 */
using System.IO;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class FileBackupTests
    {
        [Fact]
        public void BacksUpAndRollsBack()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("a.xml");
                File.WriteAllText(file, "old");
                using (var backup = new FileBackupHelper(file))
                {
                    Assert.Equal(file + ".tmp", backup.BackupPath);
                    Assert.True(backup.Backup());
                    File.WriteAllText(file, "new");
                    Assert.True(backup.Restore());
                    Assert.Equal("old", File.ReadAllText(file));
                    Assert.False(File.Exists(backup.BackupPath));
                    Assert.False(backup.Restore());
                    Assert.True(backup.Backup());
                }
                Assert.False(File.Exists(file + ".tmp"));

                // Backing up a missing file returns false, while Delete still returns true with
                // nothing to remove.
                var other = new FileBackupHelper(dir.File("missing"), dir.File("copy"));
                Assert.False(other.Backup());
                Assert.True(other.Delete());
            }
        }
    }
}
