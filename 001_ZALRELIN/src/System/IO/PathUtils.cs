/*
 * Helpers for comparing, joining, cleaning and checking file paths and names, and for creating
 * uniquely named empty temporary files. The methods keep no shared state. The two Replace methods
 * both use CharInArray for their lookup, and the longer Combine and UnixCombine overloads chain
 * two-way joins from left to right. Only GetTempFileName touches the disk, by creating the
 * directory and the file.
 */
using System;
using System.IO;
using System.Text;

namespace System.IO
{
    /// <summary>
    /// 文件路径工具类
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// 检测是否2个路径相同
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static bool PathEqual(string path1, string path2)
        {
            // Both paths must be non-empty. A null or empty path on either side gives false, even
            // when both are empty.
            if (!string.IsNullOrEmpty(path1) &&
                !string.IsNullOrEmpty(path2))
            {
                //直接忽略大小写比较
                if (string.Equals(path1, path2, StringComparison.CurrentCultureIgnoreCase))
                    return true;

                //判断路径尾部是否相差 '\\'
                int diffLen = path1.Length - path2.Length;
                // The only near-miss accepted is a length difference of exactly one, where the
                // longer path ends in '\\' and the rest matches ignoring case. For example,
                // "C:\Data\" against "c:\data" gives diffLen 1 and a last char of '\\', and the
                // first 7 chars compare equal, so the result is true. A trailing '/' or two
                // trailing backslashes get no such allowance.
                if (diffLen == 1)
                {
                    if (path1[path1.Length - 1] == '\\')
                        return string.Compare(path1, 0, path2, 0, path2.Length, StringComparison.CurrentCultureIgnoreCase) == 0;
                }
                else if (diffLen == -1)
                {
                    // This is the mirror case, where path2 is the longer path and must carry the
                    // trailing '\\'.
                    if (path2[path2.Length - 1] == '\\')
                        return string.Compare(path1, 0, path2, 0, path1.Length, StringComparison.CurrentCultureIgnoreCase) == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// 路径合并
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2)
        {
            // Path.Combine throws on a null argument, and returns path2 alone when path2 is
            // rooted.
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// 路径合并
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="path3"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2, string path3)
        {
            // These are nested two-way joins, so a rooted later segment discards everything before
            // it, just as in the two-argument form.
            return Path.Combine(Path.Combine(path1, path2), path3);
        }

        /// <summary>
        /// 路径合并
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="path3"></param>
        /// <param name="path4"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2, string path3, string path4)
        {
            return Path.Combine(Path.Combine(Path.Combine(path1, path2), path3), path4);
        }

        /// <summary>
        /// 路径合并
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="path3"></param>
        /// <param name="path4"></param>
        /// <param name="path5"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2, string path3, string path4, string path5)
        {
            return Path.Combine(Path.Combine(Path.Combine(Path.Combine(path1, path2), path3), path4), path5);
        }

        /// <summary>
        /// 路径合并，合并'/'符号
        /// </summary>
        /// <param name="path"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static string UnixCombine(string path, string path2)
        {
            // A null or empty first part returns the second part unchanged, which may itself be
            // null or empty.
            if (string.IsNullOrEmpty(path))
                return path2;

            if (!string.IsNullOrEmpty(path2))
            {
                // Exactly one '/' ends up at the seam. "a/" + "/b" drops one slash to give "a/b",
                // "a" + "b" inserts one to give "a/b", and mixed cases such as "a/" + "b" are
                // joined directly.
                if (path[path.Length - 1] == '/' && path2[0] == '/')
                {
                    return path.Substring(0, path.Length - 1) + path2;
                }
                if (path[path.Length - 1] != '/' && path2[0] != '/')
                {
                    return path + "/" + path2;
                }
                return path + path2;
            }
            return path;
        }

        /// <summary>
        /// 路径合并
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="path3"></param>
        /// <returns></returns>
        public static string UnixCombine(string path1, string path2, string path3)
        {
            // This is a left fold. Tracing ("a", "/b/", "c"): the first join gives "a/b/", and
            // then "c" is appended to the trailing slash, giving "a/b/c".
            return UnixCombine(UnixCombine(path1, path2), path3);
        }

        /// <summary>
        /// 检测文件名非法
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsInvalidFileName(string fileName)
        {
            // Null counts as invalid. An empty string contains no invalid characters, so it
            // passes.
            if (fileName == null || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return true;
            return false;
        }

        /// <summary>
        /// 检测文件名字，是否可能会有问题, 比如“题目：数学’1.bmp"中的全角单引号就无法复制到PDA，也无法加入lpk
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CheckFileNameHasRisk(string fileName)
        {
            // Round-trips the UTF-16 text through Encoding.Default, so any character the encoding
            // replaces with '?' shows up as '?'. A '?' already in the input also gives true, and a
            // null name throws from GetBytes.
            string encodeFileName = Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, Encoding.Unicode.GetBytes(fileName)));
            int pos = encodeFileName.IndexOf('?');
            if (pos >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// 替换非法文件名字
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ReplaceFileNameInvalidChars(string fileName, char replaceChar)
        {
            // Null input gives an empty string. The output always has the input's length, because
            // each invalid char becomes exactly one replaceChar.
            if (fileName == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(fileName.Length);
            // The set is fetched once before the loop. It depends on the platform; on Windows it
            // includes separators, ':', '*', '?' and control characters.
            char[] invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < fileName.Length; ++i)
            {
                char ch = fileName[i];
                if (CharInArray(ch, invalidChars))
                {
                    sb.Append(replaceChar);
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 替换非法文件名字
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ReplaceFileNameInvalidChars(string fileName)
        {
            // A space is the default replacement.
            return ReplaceFileNameInvalidChars(fileName, ' ');
        }

        /// <summary>
        /// 替换非法路径名字
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="replaceChar"></param>
        /// <returns></returns>
        public static string ReplacePathInvalidChars(string filePath, char replaceChar)
        {
            if (filePath == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(filePath.Length);
            // GetInvalidPathChars is a narrower set than the file-name set, so directory
            // separators and ':' are kept. Only characters that are never legal anywhere in a path
            // are replaced.
            char[] invalidChars = Path.GetInvalidPathChars();
            for (int i = 0; i < filePath.Length; i++)
            {
                char ch = filePath[i];
                if (CharInArray(ch, invalidChars))
                {
                    sb.Append(replaceChar);
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 检测字符是否在字符数组中
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        private static bool CharInArray(char ch, char[] array)
        {
            // A linear scan that returns on the first match; an empty array gives false.
            foreach (char c in array)
            {
                if (ch == c)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///  获取Temp临时文件
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="extension">扩展名</param>
        /// <param name="directory">目录，可以为Null</param>
        /// <returns></returns>
        public static string GetTempFileName(string prefix, string extension, string directory)
        {
            //若为空则默认使用系统临时目录
            string tempFileName = string.Empty;
            // A null or empty directory falls back to the system temp path.
            if (string.IsNullOrEmpty(directory))
            {
                directory = Path.GetTempPath();
            }
            // CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            // The trailing '.' gives ChangeExtension a place to put the extension. For example,
            // prefix "scan_" with extension "jpg" yields "scan_<guid>.jpg". A null prefix
            // concatenates as empty.
            tempFileName = prefix + Guid.NewGuid().ToString() + ".";
            // ChangeExtension accepts the extension with or without a leading dot; null removes
            // it. It replaces only the trailing dot, so a '.' in the prefix keeps the GUID.
            tempFileName = Path.ChangeExtension(tempFileName, extension);
            tempFileName = Path.Combine(directory, tempFileName);
            FileInfo fileInfo = new FileInfo(tempFileName);
            // FileInfo.Create makes an empty file, overwriting any file with the same name. The
            // path therefore exists on disk when returned, and the stream is disposed before the
            // return.
            using (FileStream fStream = fileInfo.Create())
            {
                fStream.Close();
            }

            return tempFileName;
        }

        public static bool IsSupportFile(string [] supportExtensions, string fileName)
        {
            string extension;
            extension = Path.GetExtension(fileName);
            // "Photo.JPG" becomes "jpg", and a name without an extension becomes "", which matches
            // only an empty list entry. List entries are therefore compared without a leading dot.
            extension = extension.TrimStart('.').ToLower();

            // 对于支持的扩展名直接返回
            bool bInSupportExt;
            bInSupportExt = Array.Exists<string>(supportExtensions, delegate(string item)
            {
                return string.Equals(item, extension, StringComparison.CurrentCultureIgnoreCase);
            });
            return bInSupportExt;
        }

        public static bool IsSupportFileEx(string[] supportExtensions, string fileNameExtension)
        {
            // 对于支持的扩展名直接返回
            bool bInSupportExt;
            bInSupportExt = Array.Exists<string>(supportExtensions, delegate(string item)
            {
                // Unlike IsSupportFile, the extension is compared exactly as given, so ".jpg" does
                // not match a list entry "jpg". The caller must follow the list's dot convention.
                return string.Equals(item, fileNameExtension, StringComparison.CurrentCultureIgnoreCase);
            });
            return bInSupportExt;
        }
    }
}
