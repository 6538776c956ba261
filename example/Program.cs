/*
 * Prepares the app-data folder and loads settings.xml from the program's folder as the shared
 * ZalrelinConfig.AppConfig. It then increments and saves the run count. Next it prints facts about
 * the single file argument: its MIME and media type, its MD5 and the library store folder for that
 * media type. Then it zips the file into the app-data folder and reads the entry back to compare
 * sizes. Last, it prints the file's name, size and modification time as a property list in XML.
 */
using System;
using System.IO;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Serialization;

namespace ZALRELIN.Example
{
    /// <summary>
    /// Starts as the application does (its app-data folder, its settings beside it), then runs a
    /// few of the library's jobs on the file named on the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 covers both a wrong argument count and a path that is not an existing
            // file, so the rest of Main can rely on args[0] existing.
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: ZALRELIN.Example.exe FILE");
                return 2;
            }
            // The folder must exist before the zip is written into it further down.
            Directory.CreateDirectory(ZalrelinConfig.MyAppDataPath);
            // AppConfig is assigned here, before anything reads settings through it.
            ZalrelinConfig.AppConfig = new ZalrelinConfig(Path.Combine(MyApp.StartupPath, "settings.xml"));
            ZalrelinConfig.AppConfig.System.RunTimeCount++;
            IniConfig.saveConfigFile();

            string file = Path.GetFullPath(args[0]);
            Console.WriteLine("program:    " + MyApp.ExecutablePath);
            Console.WriteLine("app data:   " + ZalrelinConfig.MyAppDataPath);
            Console.WriteLine("runs:       " + ZalrelinConfig.AppConfig.System.RunTimeCount);
            Console.WriteLine("mime type:  " + MimeTypes.MimeTypeByFileName(file) + " (" + MimeTypes.MediaTypeByFileName(file) + ")");
            Console.WriteLine("md5:        " + HashHelper.ComputeFileMD5(file, false));
            Console.WriteLine("store path: " + ZalrelinConfig.AppConfig.Library.StorePath[MimeTypes.MediaTypeByFileName(file)]);

            string zip = Path.Combine(ZalrelinConfig.MyAppDataPath, Path.GetFileName(file) + ".zip");
            ZipHelper.ZipFile(file, zip);
            // Reads back the entry named after the file, so the printed byte counts show whether
            // zipping and unzipping agree.
            byte[] unzipped = ZipHelper.UnZipInnerFile(zip, Path.GetFileName(file));
            Console.WriteLine("zipped:     " + new FileInfo(zip).Length + " bytes, unzipped " + unzipped.Length + " bytes");

            var info = new NSDictionary();
            info.Add("name", Path.GetFileName(file));
            info.Add("size", new FileInfo(file).Length);
            info.Add("modified", File.GetLastWriteTime(file));
            Console.WriteLine(new NSPropertyList(info).SaveToXml(true));
            return 0;
        }
    }
}
