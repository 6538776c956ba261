/*
 * Checks the settings classes: every section of ZalrelinConfig is written, saved and read back
 * through a new instance. It also checks paths derived from the test home folder and the settings
 * folder, and the user-data and app-resource settings files. AppStart.NewConfig writes an empty
 * IniConfig document when the file is missing and makes it the shared AppConfig.
 * IniConfig.saveConfigFile is called before a file is loaded again. HOME and XDG_CONFIG_HOME point
 * to a folder of the run's own, set up by AppStart, so derived paths are checked against
 * AppStart.Home.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("settings.xml");
                ZalrelinConfig config = AppStart.NewConfig(file);
                var when = new DateTime(2020, 2, 3, 4, 5, 6);
                // FirstStartTime is set, then IsFirstStart is cleared, then FirstStartTime is set
                // to now. Reading back expects the first value, so once the first start is over
                // the time is expected to stay as it was.
                config.System.FirstStartTime = when;
                config.System.IsFirstStart = false;
                config.System.FirstStartTime = DateTime.Now;
                config.System.DefaultLanguage = "de";
                // A driver name containing a space is used as a key.
                config.Drivers.SetDriverStartStep("drv 1", 3);
                config.Converter.Quality = VideoQuality.Low;
                config.WorkingDirectory.OpenImageDirectory = "/pics";
                config.Backup.IsEncryptBackupFile = true;
                config.Download.MaxSimultaneousDownloads = 4;
                config.Library.ImagesPath = "/images";
                config.Library.AppsPath = "/apps";
                config.FileManager.ImportFolderPath = "/in";
                config.Update.UpdatePeriod = 7;
                config.TaskManagement.AutoTransferTask = true;
                config.Logger.AdbLog = true;
                config.Notification.SMS = false;
                config.SMS.PanelWidth = 300;
                config.ApkInstaller.InstallCount = 2;
                config.Contacts.ImportAccountName = "me";
                config.ResSites.AddSite("Site A", "http://a.invalid/");
                config.ResSiteHistory.AddSite("http://h1.invalid/");
                config.ResSiteHistory.AddSite("http://h2.invalid/");
                config.Google.AutoUpdateIpCountryDb = false;
                // A device id with backslashes and an ampersand checks that such keys survive
                // saving and loading.
                config.DeviceNames.SetDeviceName(@"USB\VID_1234&PID_5678\SER 1", "My phone");
                config.UnknownDevices.AddToUnknownList("9SERIAL");
                config.PhoneTransfer.SaveTransferedHistory("111", "222");
                config.DevicePsnListSection.SetSerialNumber("0A1", "psn");
                config.DevConnectErrorSection.SetSerialNumber("0B2", "fail");
                config.DevConnectOkSection.SetSerialNumber("0C3", "ok");
                config.DataCollectionSection.IsBeforeCopyToiTunes = true;
                config.RestoreTime.RestoreiTunesTime = when;
                // The save is a static call, not made on config. All sections above are expected
                // to be written by it.
                IniConfig.saveConfigFile();

                // A new instance reading the same file, so every value checked below comes from
                // disk.
                ZalrelinConfig again = AppStart.NewConfig(file);
                Assert.False(again.System.IsFirstStart);
                Assert.Equal("de", again.System.DefaultLanguage);
                Assert.Equal(when, again.System.FirstStartTime);
                Assert.Equal(3, again.Drivers.GetDriverStartStep("drv 1"));
                Assert.Equal(VideoQuality.Low, again.Converter.Quality);
                Assert.Equal("/pics", again.WorkingDirectory.OpenImageDirectory);
                Assert.True(again.Backup.IsEncryptBackupFile);
                Assert.Equal(4, again.Download.MaxSimultaneousDownloads);
                Assert.Equal("/images", again.Library.ImagesPath);
                Assert.Equal("/apps", again.Library.AppsPath);
                Assert.Equal("/in", again.FileManager.ImportFolderPath);
                Assert.Equal(7, again.Update.UpdatePeriod);
                Assert.True(again.TaskManagement.AutoTransferTask);
                Assert.True(again.Logger.AdbLog);
                Assert.False(again.Notification.SMS);
                Assert.Equal(300, again.SMS.PanelWidth);
                Assert.Equal(2, again.ApkInstaller.InstallCount);
                Assert.Equal("me", again.Contacts.ImportAccountName);
                Assert.Equal("http://a.invalid/", again.ResSites.Sites["Site A"]);
                // Adding to the loaded history appends after the saved entries, keeping insertion
                // order.
                again.ResSiteHistory.AddSite("http://h3.invalid/");
                Assert.Equal(new[] { "http://h1.invalid/", "http://h2.invalid/", "http://h3.invalid/" }, again.ResSiteHistory.SiteHistory);
                Assert.False(again.Google.AutoUpdateIpCountryDb);
                Assert.Equal("My phone", again.DeviceNames.GetDeviceName(@"USB\VID_1234&PID_5678\SER 1"));
                Assert.True(again.UnknownDevices.IsDeviceInUnknownList("9SERIAL"));
                Assert.True(again.PhoneTransfer.IsPhoneTransfered("111", "222"));
                Assert.Equal("psn", again.DevicePsnListSection.GetSerialNumber("0A1"));
                Assert.Equal("fail", again.DevConnectErrorSection.GetSerialNumber("0B2"));
                Assert.Equal("ok", again.DevConnectOkSection.GetSerialNumber("0C3"));
                Assert.True(again.DataCollectionSection.IsBeforeCopyToiTunes);
                Assert.Equal(when, again.RestoreTime.RestoreiTunesTime);
            }
        }

        [Fact]
        public void DerivedPaths()
        {
            using (var dir = new TempDir())
            {
                ZalrelinConfig config = AppStart.NewConfig(dir.File("settings.xml"));
                // The app-data folder is expected under Library/Application Support in the home
                // folder, named after the product.
                Assert.Equal(Path.Combine(AppStart.Home, "Library/Application Support", MyApp.ProductName), ZalrelinConfig.MyAppDataPath);
                Assert.Equal(ZalrelinConfig.MyAppDataPath, config.Drivers.DriversPath);
                // The ADB path is expected to point to a file that exists.
                Assert.True(File.Exists(config.Drivers.ADBPath));
                // ConfigDir is the settings file's folder, and the media library data file is
                // expected there.
                Assert.Equal(dir.Path, config.ConfigDir);
                Assert.Equal(dir.File("MediaLibrary.dat"), config.Library.LibraryFileName);

                string documents = Path.Combine(AppStart.Home, "Documents");
                string company = MyApp.CompanyName, product = MyApp.ProductName;
                // Defaults are built under the home Documents folder from the company and product
                // names.
                Assert.Equal(Path.Combine(documents, company + @"\" + product + @"\Images"), config.Library.ImagesPath);
                config.Library.ImagesPath = "/images";
                Assert.Equal(Path.Combine(documents, company + @"\" + product + @"\Apps"), config.Library.AppsPath);
                // StorePath maps media types to folders. Photos follow ImagesPath as just set,
                // video and audio follow their own paths, and e-books go to the download folder.
                Assert.Equal("/images", config.Library.StorePath[MediaType.Photo]);
                Assert.Equal(config.Library.VideosPath, config.Library.StorePath[MediaType.Video]);
                Assert.Equal(config.Library.AudioPath, config.Library.StorePath[MediaType.Audio]);
                Assert.Equal(config.Download.DownloadPath, config.Library.StorePath[MediaType.EBook]);

                // The cached name lies in the cache folder plus the device folder and starts with
                // the file's base name and an underscore. It keeps the extension, and the device
                // folder is created on the way.
                string cached = config.WorkingDirectory.GetCachedFileName(dir.File("thumbs"), "/SN1/", "/sdcard/DCIM/a.jpg", true);
                Assert.StartsWith(dir.File("thumbs/SN1/a_"), cached);
                Assert.EndsWith(".jpg", cached);
                Assert.True(Directory.Exists(dir.File("thumbs/SN1")));
                // An empty remote path gives an empty name.
                Assert.Equal("", config.WorkingDirectory.GetCachedFileName(dir.File("thumbs"), ""));
                // The same file name in another remote folder gives a different cached name, so
                // the part after the underscore depends on more than the file name.
                Assert.NotEqual(cached, config.WorkingDirectory.GetCachedFileName(dir.File("thumbs"), "/SN1/", "/sdcard/Other/a.jpg", true));
            }
        }

        [Fact]
        public void UserDataAndAppResource()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("user.xml");
                File.WriteAllText(file, "<IniConfig/>");
                var user = new UserDataConfig(file);
                // SetSerialNumber with one argument stores the serial as its own value, as the
                // read-back shows.
                user.WipedDevicesSection.SetSerialNumber("S1");
                user.DeviceWhiteList.RecordDevName("S2");
                user.DeviceWhiteList.RecordDevName("S3");
                // After removal from the white list, GetDevPSN returns an empty string, not null.
                user.DeviceWhiteList.RemoveFromWhiteList("S3");
                user.LocalEmailSection.Email = "a@b.invalid";
                user.LocalEmailSection.IsEmail = false;
                user.RegeditSection.Code = "CODE";
                user.CleanSection.WipedStorage = 1.5f;
                user.ScreenLockDevice.SetSerialNumber("S4");
                user.ConnectSucceedDevice.SetSerialNumber("S5");
                IniConfig.saveConfigFile();

                user = new UserDataConfig(file);
                Assert.Equal("S1", user.WipedDevicesSection.GetSerialNumber("S1"));
                Assert.Equal("S2", user.DeviceWhiteList.GetDevPSN("S2"));
                Assert.Equal("", user.DeviceWhiteList.GetDevPSN("S3"));
                Assert.Equal("a@b.invalid", user.LocalEmailSection.Email);
                Assert.False(user.LocalEmailSection.IsEmail);
                Assert.Equal("CODE", user.RegeditSection.Code);
                Assert.Equal(1.5f, user.CleanSection.WipedStorage);
                // NotExists is false for recorded serials and true for unknown ones.
                Assert.False(user.ScreenLockDevice.NotExists("S4"));
                Assert.True(user.ScreenLockDevice.NotExists("S9"));
                Assert.False(user.ConnectSucceedDevice.NotExists("S5"));

                string resource = dir.File("resource.xml");
                File.WriteAllText(resource, "<IniConfig><System><BusinesslimitDeviceEmail>x@y.invalid</BusinesslimitDeviceEmail><BusinesslimitDeviceNum>5</BusinesslimitDeviceNum></System></IniConfig>");
                // The app resource reads the System values from the given file, and
                // BusinesslimitDeviceNum comes back as text.
                var app = new ZalrelinConfigAppResource(resource, MobilePlatformID.Universal, 818, "S", "Full");
                Assert.Equal("x@y.invalid", app.System.BusinesslimitDeviceEmail);
                Assert.Equal("5", app.System.BusinesslimitDeviceNum);
            }
        }
    }
}
