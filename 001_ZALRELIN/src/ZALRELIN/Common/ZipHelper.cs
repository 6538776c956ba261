/*
 * Compresses a single file or a whole folder tree into a zip archive and extracts archives, all
 * through SharpZipLib. Extraction goes through a seekable ZipFile, through a forward-only
 * ZipInputStream for single inner files, or through an external helper program started as a
 * separate process. The folder methods share one Crc32 object and one output stream through a
 * recursive walk. Progress is reported through a ProgressChangedEventHandler that is called with a
 * null sender, and before extracting, the target path of each entry is checked against the
 * destination folder.
 */
using P = System.IO.Path;
using F = System.IO.File;
using D = System.IO.Directory;
using S = System.String;
using Zip = ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ZALRELIN;

namespace ZALRELIN.Common {
    /// <summary>
    /// 使用#ziplib中的#zip算法对文件或目录进行压缩解压处理
    /// </summary>
    public static class ZipHelper
    {
        #region 压缩文件

        /// <summary>
        /// 压缩文件
        /// </summary>
        public static void ZipFile(string FileToZip, string ZipedFile)
        {
            // Uses the default level 6 of the 0 to 9 scale and reports no progress.
            ZipFile(FileToZip, ZipedFile, 6, null);
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        public static void ZipFile(string FileToZip, string ZipedFile, int compressionLevel, ProgressChangedEventHandler progressEvent)
        {
            // Checks only the source file; the destination file is created or overwritten further
            // down.
            if (!File.Exists(FileToZip))
            {
                throw new FileNotFoundException("The specified file " + FileToZip + " could not be found. Zipping aborderd");
            }
            // Both files are closed also when ZipStream throws.
            using (FileStream ZipFile = new FileStream(FileToZip, FileMode.Open, FileAccess.Read))
            using (FileStream ZipeStream = File.Create(ZipedFile))
            {
                // Only the bare file name becomes the entry name, so the archive holds one
                // top-level entry with no folder part.
                ZipStream(ZipFile, ZipeStream, Path.GetFileName(FileToZip), compressionLevel, progressEvent);
            }
        }

        /// <summary>
        /// Writes the whole input as a single zip entry named fileName and copies it in 1024-byte
        /// chunks. Each chunk raises a progress event.
        /// </summary>
        public static void ZipStream(Stream inStream, Stream outStream, string fileName, int compressionLevel, ProgressChangedEventHandler progressEvent)
        {
            // Stays 0 when the stream cannot report its length, for example a non-seekable stream
            // whose Length throws. That switches the progress value below to a raw byte count.
            long inStreamLen = 0;
            try
            {
                inStreamLen = inStream.Length;
            }
            catch
            { }
            Zip.ZipOutputStream ZipStream = new Zip.ZipOutputStream(outStream);
            Zip.ZipEntry ZipEntry = new Zip.ZipEntry(fileName);
            ZipStream.PutNextEntry(ZipEntry);
            ZipStream.SetLevel(compressionLevel);
            byte[] buffer = new byte[1024];
            long zippedLen = 0;
            while (true)
            {
                int readLen = inStream.Read(buffer, 0, buffer.Length);
                if (readLen <= 0)
                    break;
                ZipStream.Write(buffer, 0, readLen);
                zippedLen += readLen;
                if (progressEvent != null)
                {
                    // With a known length, the value is a whole percentage: 2048 of 4096 bytes
                    // gives 50. With an unknown length, the bytes written so far are passed as the
                    // progress value instead.
                    int percent = inStreamLen <= 0 ? (int)zippedLen : (int)((double)zippedLen / (double)inStreamLen * 100.0);
                    ProgressChangedEventArgs e = new ProgressChangedEventArgs(percent, null);
                    progressEvent(null, e);
                }
            }
            // Finish writes the zip central directory; without it the archive cannot be read back.
            ZipStream.Finish();
            ZipStream.Close();
        }
        #endregion

        #region 压缩目录

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="SourceDirectory">要压缩的文件夹路径</param>
        /// <param name="ZipedFileName">压缩文件完整路径</param>
        public static void ZipDirectory(string SourceDirectory, string ZipedFileName)
        {
            // A missing source folder is rejected before any output file is created.
            if (!Directory.Exists(SourceDirectory))
            {
                throw new DirectoryNotFoundException("The specified directory " + SourceDirectory + " could not be found. Zipping aborderd");
            }
            // Creates the destination folder of the archive if it is missing. A bare file name
            // gives an empty directory name here: the archive goes to the current folder.
            string zipedFilePath = Path.GetDirectoryName(ZipedFileName);
            if (zipedFilePath != string.Empty && !Directory.Exists(zipedFilePath))
                Directory.CreateDirectory(zipedFilePath);
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            using (Zip.ZipOutputStream OutPutStream = new Zip.ZipOutputStream(File.Create(ZipedFileName)))
            {
                // The level is fixed at 6 here; this overload has no level parameter.
                OutPutStream.SetLevel(6);
                char separator = Path.DirectorySeparatorChar;
                // Normalises forward slashes and drops a trailing separator so the prefix cut
                // below is exact. For "C:\data\logs\" the trimmed path is "C:\data\logs", sepIdx
                // points at the slash before "logs", and the prefix is "C:\data\". The entries are
                // then named "logs\...".
                SourceDirectory = SourceDirectory.Replace('/', separator).TrimEnd(separator);
                int sepIdx = SourceDirectory.LastIndexOf(separator);
                string prefix = SourceDirectory.Substring(0, sepIdx + 1);
                // The same prefix is passed down through every level of recursion, so every entry
                // name starts with the source folder's own name.
                ZipDirectory(prefix, SourceDirectory, crc, OutPutStream);
                OutPutStream.Finish();
                OutPutStream.Close();
            }
        }

        /// <summary>
        /// Walks one folder and recurses into each subfolder, adding each file it finds. A folder
        /// with no files adds no entry, so empty folders are not stored in the archive.
        /// </summary>
        private static void ZipDirectory(string ParentPath, string SourceDirectory, ICSharpCode.SharpZipLib.Checksum.Crc32 crc, Zip.ZipOutputStream OutPutStream)
        {
            DirectoryInfo folder = new DirectoryInfo(SourceDirectory);
            FileSystemInfo[] fileInfos = folder.GetFileSystemInfos();
            foreach (FileSystemInfo fileInfo in fileInfos)
            {
                string fileInDiskPath = Path.Combine(SourceDirectory, fileInfo.Name);
                // Directory.Exists tells a subfolder apart from a file, because the entries come
                // back as plain FileSystemInfo objects.
                if (Directory.Exists(fileInDiskPath))
                    ZipDirectory(ParentPath, fileInDiskPath, crc, OutPutStream);
                else
                    ZipFile( ParentPath, fileInDiskPath, crc, OutPutStream);
            }
        }

        //调用  ZipFile来打包文件，这个 Zip 是ICSharpCode.SharpZipLib.dll中的
        private static void ZipFile(string ParentPath, string FilePath, ICSharpCode.SharpZipLib.Checksum.Crc32 crc, Zip.ZipOutputStream OutPutStream)
        {
            // Loads the whole file into memory. The array length is the file length, so size and
            // CRC can be set on the entry before it is written.
            byte[] buffer;
            Zip.ZipEntry entry;
            using (FileStream fs = File.OpenRead(FilePath))
            {
                buffer = new byte[fs.Length];
                int readed = fs.Read(buffer, 0, buffer.Length);
                // The entry name is the path with the leading parent prefix removed; the prefix is
                // empty for a one-segment relative source folder.
                entry = new Zip.ZipEntry(FilePath.Substring(ParentPath.Length));
                // The timestamp is the time of zipping, not the file's own modification time.
                entry.DateTime = DateTime.Now;
                entry.Size = fs.Length;
            }
            // The one Crc32 object is shared by all files in the archive, so it has to be reset
            // before each file or its checksum would build on the previous one.
            crc.Reset();
            crc.Update(buffer);
            entry.Crc = crc.Value;
            // Size and Crc are already set when the entry is added, so the header carries them up
            // front.
            OutPutStream.PutNextEntry(entry);
            OutPutStream.Write(buffer, 0, buffer.Length);
        }

        #endregion

        #region 解压文件

        /// <summary>
        /// Extracts next to the archive, in the current folder for a bare file name, with no
        /// password and no progress. The result is discarded.
        /// </summary>
        public static void UnZipFile(string SourceZipFile)
        {
            bool success = UnZipFile(SourceZipFile, Path.GetDirectoryName(Path.GetFullPath(SourceZipFile)), null, null);
        }

        /// <summary>
        /// Extracts next to the archive with no password; the success flag returned by the full
        /// overload is ignored.
        /// </summary>
        public static void UnZipFile(string SourceZipFile, ProgressChangedEventHandler progressEvent)
        {
            bool success = UnZipFile(SourceZipFile, Path.GetDirectoryName(Path.GetFullPath(SourceZipFile)), null, progressEvent);
        }

        /// <summary>
        /// Extracts one entry whose full inner path matches innerFileName, ignoring case, into
        /// UnZipPath. Any null or empty argument makes it return without doing anything.
        /// </summary>
        public static void UnZipInnerFile(string SourceZipFile, string innerFileName, string UnZipPath)
        {
            if (string.IsNullOrEmpty(SourceZipFile) || string.IsNullOrEmpty(innerFileName) || string.IsNullOrEmpty(UnZipPath))
                return;
            using (var inStream = File.OpenRead(SourceZipFile))
            {
                Zip.ZipInputStream ZipStream = new Zip.ZipInputStream(inStream);
                Zip.ZipEntry ent;
                byte[] buffer = new byte[2048];
                // Entries are read in archive order, and the loop stops at the first match, so a
                // later duplicate name is never extracted.
                while ((ent = ZipStream.GetNextEntry()) != null)
                {
                    if (innerFileName.Equals(ent.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (ent.IsFile)
                        {
                            // A match whose path would land outside UnZipPath, such as "../x.txt",
                            // ends the search without writing anything.
                            if (!IsInsideFolder(UnZipPath, Path.Combine(UnZipPath, ent.Name)))
                                break;
                            // For an entry at the archive root, GetDirectoryName gives an empty
                            // string and directoryName becomes UnZipPath itself.
                            string directoryName = Path.Combine(UnZipPath, Path.GetDirectoryName(ent.Name));
                            string fileName = Path.GetFileName(ent.Name);
                            // 创建文件目录
                            if (!Directory.Exists(directoryName))
                                Directory.CreateDirectory(directoryName);
                            if (!S.IsNullOrEmpty(fileName))
                            {
                                using (FileStream fs = File.Create(Path.Combine(UnZipPath, ent.Name)))
                                {
                                    while (true)
                                    {
                                        // After GetNextEntry, Read returns only the current
                                        // entry's bytes and then returns 0 at the entry's end.
                                        int readLen = ZipStream.Read(buffer, 0, buffer.Length);
                                        if (readLen <= 0)
                                            break;
                                        fs.Write(buffer, 0, readLen);
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                ZipStream.Close();
            }
        }

        /// <summary>
        /// Returns the content of the first file entry whose name without its folder part matches
        /// innerFileName, ignoring case. For example, "a.txt" matches "docs/a.txt". Returns null
        /// for empty arguments or when nothing matches.
        /// </summary>
        public static byte[] UnZipInnerFile(string SourceZipFile, string innerFileName)
        {
            if (S.IsNullOrEmpty(SourceZipFile) || S.IsNullOrEmpty(innerFileName))
                return null;

            byte[] result = null;
            using (var inStream = File.OpenRead(SourceZipFile))
            {
                Zip.ZipInputStream ZipStream = new Zip.ZipInputStream(inStream);
                Zip.ZipEntry ent;
                byte[] buffer = new byte[2048];
                while ((ent = ZipStream.GetNextEntry()) != null)
                {
                    if (innerFileName.Equals(Path.GetFileName(ent.Name), StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (ent.IsFile)
                        {
                            // The 10000-byte capacity is only a starting size; the memory stream
                            // grows as the data is written.
                            using (MemoryStream fs = new MemoryStream(10000))
                            {
                                while (true)
                                {
                                    int readLen = ZipStream.Read(buffer, 0, buffer.Length);
                                    if (readLen <= 0)
                                        break;
                                    fs.Write(buffer, 0, readLen);
                                }
                                result = fs.ToArray();
                                break;
                            }
                        }
                    }
                }
                ZipStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Opens the archive as a file stream that stays open during extraction and is closed
        /// afterwards.
        /// </summary>
        public static bool UnZipFile(string SourceZipFile, string UnZipPath, string password, ProgressChangedEventHandler progressEvent)
        {
            using (Stream sourStream = File.OpenRead(SourceZipFile))
            {
                return UnZipStream(sourStream, UnZipPath, password, progressEvent);
            }
        }

        /// <summary>
        /// Extracts every entry into UnZipPath and keeps the archive's folder layout. The result is
        /// false for a null stream, an empty path, or an archive with no file entries. Otherwise it
        /// is the success of the last file entry written, because each file entry overwrites the
        /// flag.
        /// </summary>
        public static bool UnZipStream(Stream inStream, string UnZipPath, string password, ProgressChangedEventHandler progressEvent)
        {
            if (inStream == null || string.IsNullOrEmpty(UnZipPath))
                return false;
            bool success = false;
            using (Zip.ZipFile zipFile = new Zip.ZipFile(inStream))
            {
                // Applies to every encrypted entry read below; null means no password.
                zipFile.Password = password;
                foreach (Zip.ZipEntry entry in zipFile)
                {
                    // Entries whose resolved path falls outside UnZipPath are skipped without any
                    // error, and the rest are still extracted.
                    if (!IsInsideFolder(UnZipPath, Path.Combine(UnZipPath, entry.Name)))
                        continue;
                    if (entry.IsDirectory)
                    {
                        DirectoryInfo dir = new DirectoryInfo(Path.Combine(UnZipPath, entry.Name));
                        if (!dir.Exists)
                            dir.Create();
                    }
                    else
                    {
                        FileInfo file = new FileInfo(Path.Combine(UnZipPath, entry.Name));
                        // The parent folder is created here as well, because file entries can come
                        // without separate directory entries.
                        if (!file.Directory.Exists)
                            file.Directory.Create();
                        using (Stream reader = zipFile.GetInputStream(entry))
                        using (Stream writer = file.Create())
                        {
                            // The length comes from the entry; if it is unknown, progress is not
                            // raised and success falls back to having written at least one byte.
                            long inStreamLen = entry.Size;
                            byte[] tempBuffer = new byte[8196];
                            int readLen;
                            int percent = 0;
                            long unzippedLen = 0;
                            while ((readLen = reader.Read(tempBuffer, 0, tempBuffer.Length)) > 0)
                            {
                                unzippedLen += readLen;
                                writer.Write(tempBuffer, 0, readLen);
                                if (progressEvent != null && inStreamLen > 0)
                                {
                                    // Progress starts again from 0 for each entry. At 4000 of 8000
                                    // bytes, n is 50, and an event fires only when the whole
                                    // percentage rises, so each entry raises at most 100 events.
                                    int n = (int)((double)unzippedLen / (double)inStreamLen * 100.0);
                                    if (n > percent)
                                    {
                                        percent = n;
                                        ProgressChangedEventArgs e = new ProgressChangedEventArgs(percent, null);
                                        progressEvent(null, e);
                                    }
                                }
                            }
                            // A known size must match exactly. An unknown size (0 or less) counts
                            // as success when at least one byte was written, so an empty file
                            // entry gives false.
                            if (inStreamLen > 0)
                            {
                                success = (unzippedLen == inStreamLen);
                            }
                            else
                            {
                                success = (unzippedLen > 0);
                            }
                        }
                    }
                }
            }
            return success;
        }
        #endregion

        #region 解压部分文件

        /// <summary>
        /// Extracts only the file entries whose full inner path appears in files, ignoring case.
        /// Each one is written directly into unZipPath under its bare file name. The archive
        /// folders are therefore dropped, and two matches with the same file name end up at one
        /// path.
        /// </summary>
        public static void UnZipFiles(string sourceZipFile, string[] files, string unZipPath, string password, ProgressChangedEventHandler progressEvent)
        {
            using (Zip.ZipFile zipFile = new Zip.ZipFile(sourceZipFile))
            {
                zipFile.Password = password;
                foreach (Zip.ZipEntry entry in zipFile)
                {
                    if (entry.IsFile && StrInArray(entry.Name, files))
                    {
                        using (Stream input = zipFile.GetInputStream(entry))
                        {
                            string fileName = Path.GetFileName(entry.Name);
                            // The copy goes through StreamHelper.CopyTo with 81920 as the last
                            // argument.
                            StreamHelper.CopyTo(input, Path.Combine(unZipPath, fileName), 81920);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether path resolves to baseFolder itself or to somewhere below it. Both are made
        /// absolute first, and trailing separators are removed. With base "/out", "/out/sub/a"
        /// passes, but "/out2/a" fails because a separator must follow the root. The comparison
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matching uses the current culture and ignores case, unlike the ordinal check in
        /// IsInsideFolder.
        /// </summary>
        private static bool StrInArray(string value, string[] files)
        { 
            return Array.Exists(files, item => string.Equals(item, value, StringComparison.CurrentCultureIgnoreCase));
        }

        #endregion

        /// <summary>
        /// Runs an external ZipHelper program, if one exists, and waits for it to exit. It returns
        /// true only when the exit code is 0, and false when the program is not found.
        /// </summary>
        public static bool unZipByProc(string SourceZipFile, string UnZipPath, string Password)
        {
            string sourceExe = Path.GetDirectoryName(MyApp.ExecutablePath);
            // Goes up two folder levels from the executable: for "/a/b/app" the program is looked
            // for at "/a/MacOS/ZipHelper".
            string targetExe = Path.Combine(Path.GetDirectoryName(sourceExe), "MacOS/ZipHelper");
            if (File.Exists(targetExe))
            {
                // Program Files路径含有空格 导致路径截断问题 ，需要进行编码处理规避
                string zipFileArgument = "\"" + Encoding.Default.GetString(Encoding.UTF8.GetBytes(SourceZipFile)) + "\" ";
                string unZipPathArgument = "\"" + Encoding.Default.GetString(Encoding.UTF8.GetBytes(UnZipPath)) + "\" ";
                // An empty or null password adds nothing to the arguments. Otherwise the password
                // is quoted, with backslashes and double quotes escaped by a backslash.
                string passwordArgument = string.IsNullOrEmpty(Password) ? Password : "\"" + Password.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                string arguments = zipFileArgument + unZipPathArgument + passwordArgument;
                ProcessStartInfo info = new ProcessStartInfo(targetExe, arguments);
                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                Process p = Process.Start(info);
                // Blocks the caller until the helper program exits; there is no timeout.
                p.WaitForExit();
                return p.ExitCode == 0 ? true : false;
            }
            else
            {
                return false;
            }
        }
    }
}
