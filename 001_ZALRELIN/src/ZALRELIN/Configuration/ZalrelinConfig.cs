/*
 * Maps one INI-style settings file onto typed properties grouped into nested section classes.
 * ZalrelinConfig derives from IniConfig and, when it is constructed, builds one section object per
 * group, each bound to a fixed group name. Every section inherits from ConfigSection, whose
 * helpers forward reads and writes to the owning ZalrelinConfig with that group name, so most
 * getters go back to the file on each access rather than caching. A static constructor fixes the
 * executable folder and a per-user data folder, and several sections build cache, database and
 * temp paths from them. A few members read through the static AppConfig instance instead of their
 * own owner, so that field must be assigned before they run. Construction itself touches the disk:
 * some sections read values, and one may copy a file.
 */
namespace ZALRELIN.Configuration
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using ZALRELIN;
    using ZALRELIN.Common;
    using ZALRELIN.Device;

    /// <summary>
    /// Root of the settings tree. Each section object keeps a back reference to this instance, so
    /// every section of one ZalrelinConfig reads and writes the same file. Sections are created
    /// only by the constructor and never replaced, so a section reference taken by a caller stays
    /// valid for the life of the configuration.
    /// </summary>
    public class ZalrelinConfig : IniConfig
    {
        /// <summary>
        /// Shared instance used by SystemSection.LoadNameOrder and TaskSection.TaskPersistentPath.
        /// Nothing in this class assigns it, so whoever creates the main configuration must set it
        /// before those members run; until then they throw NullReferenceException.
        /// </summary>
        public static ZalrelinConfig AppConfig;
        /// <summary>
        /// One field per section, each assigned exactly once in the main constructor and then only
        /// read through the matching property.
        /// </summary>
        private ZalrelinConfig.SystemSection systemSection;
        private ZalrelinConfig.UpdateSection updateSection;
        private ZalrelinConfig.DriversSection driversSection;
        private ZalrelinConfig.ConverterSection converterSection;
        private ZalrelinConfig.TaskSection taskSection;
        private ZalrelinConfig.WorkingDirectorySection workingDirectorySection;
        private ZalrelinConfig.BackupSection backupSection;
        private ZalrelinConfig.PhoneTransferSection phoneTransfer;
        private ZalrelinConfig.DeviceNamesSection deviceNames;
        private ZalrelinConfig.LoggerSection logSection;
        private ZalrelinConfig.NotificationSection notify;
        private ZalrelinConfig.DownloadSection downloadSection;
        private ZalrelinConfig.LibrarySection librarySection;
        private ZalrelinConfig.ResSitesSection sitesSection;
        private ZalrelinConfig.ResSiteHistorySection siteHistorySection;
        private ZalrelinConfig.FileManagerSection fileManagerSection;
        private ZalrelinConfig.SMSSection smsSection;
        private ZalrelinConfig.ApkInstallerSection apkSection;
        private ZalrelinConfig.UnknownDevicesSection unknownDevicesSection;
        private ZalrelinConfig.ContactsSection contactsSection;
        private ZalrelinConfig.GoogleAccountSection googleSection;
        private ZalrelinConfig.DevicePSNListSection devPsnlistSection;
        private ZalrelinConfig.UserDataCollectSection dataCollectionSection;
        private ZalrelinConfig.DevConnectFailSection devConnectFailSection;
        private ZalrelinConfig.DevConnectSucessSection devConnectOkSection;
        /// <summary>
        /// Held as a CollectDataSection but exposed under the property name RestoreTime.
        /// </summary>
        private ZalrelinConfig.CollectDataSection restoreDataSection;
        /// <summary>
        /// Per-user data folder computed once by the static constructor. Backup XML files, the adb
        /// copy and driver files, converter output, the account databases and the media temp
        /// folders are all placed under it.
        /// </summary>
        public static readonly string MyAppDataPath;
        /// <summary>
        /// Folder that holds the running executable; DriversSection copies adb from here and looks
        /// for the bundled daemon and the old device database here.
        /// </summary>
        public static string AppPath;

        /// <summary>
        /// Builds every section in a fixed order before returning. The base constructor has already
        /// run, so FileName and ConfigDir are usable when WorkingDirectorySection derives its cache
        /// folders from ConfigDir. Several section constructors do I/O: LoggerSection and
        /// ResSitesSection read the file, and DriversSection may copy a file, so an exception there
        /// makes this constructor throw. DeviceIdHistorySection is not among the sections built
        /// here.
        /// </summary>
        public ZalrelinConfig(string FileName, MobilePlatformID defaultPlatform, int productId, string productShortName, string productFullName) : base(FileName)
        {
            // SystemSection is the only section given the product values; it must exist before
            // BackupSection.DefaultDirectory is read, because that getter takes ProductShortName
            // through the System property.
            this.systemSection = new SystemSection(this, productId, productShortName, productFullName);
            this.updateSection = new UpdateSection(this);
            // The platform passed in becomes the fallback for DriversSection.MobilePlatformFilter
            // when the file holds no value under that key.
            this.driversSection = new DriversSection(this, defaultPlatform);
            this.converterSection = new ConverterSection(this);
            this.taskSection = new TaskSection(this);
            this.workingDirectorySection = new WorkingDirectorySection(this);
            this.backupSection = new BackupSection(this);
            this.deviceNames = new DeviceNamesSection(this);
            this.logSection = new LoggerSection(this);
            this.notify = new NotificationSection(this);
            this.phoneTransfer = new PhoneTransferSection(this);
            this.downloadSection = new DownloadSection(this);
            this.librarySection = new LibrarySection(this);
            this.sitesSection = new ResSitesSection(this);
            this.siteHistorySection = new ResSiteHistorySection(this);
            this.fileManagerSection = new FileManagerSection(this);
            this.smsSection = new SMSSection(this);
            this.apkSection = new ApkInstallerSection(this);
            this.unknownDevicesSection = new UnknownDevicesSection(this);
            this.contactsSection = new ContactsSection(this);
            this.googleSection = new GoogleAccountSection(this);
            this.devPsnlistSection = new DevicePSNListSection(this);
            this.dataCollectionSection = new UserDataCollectSection(this);
            this.devConnectFailSection = new DevConnectFailSection(this);
            this.devConnectOkSection = new DevConnectSucessSection(this);
            this.restoreDataSection = new CollectDataSection(this);
        }

        /// <summary>
        /// Shortcut constructor: universal platform filter, product id 818 and empty product names.
        /// A ProductId stored in the file still overrides the 818 for ProductId and
        /// DefaultProductId, but not for DefaultEncryptKey, which is fixed from the constructor
        /// values.
        /// </summary>
        public ZalrelinConfig(string FileName) : this(FileName, MobilePlatformID.Universal, 818, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Runs once, before the type is first used. The data path is the parent of the roaming
        /// application-data folder joined with Library/Application Support and the product name;
        /// for example an application-data folder of /home/u/.config gives
        /// /home/u/Library/Application Support/&lt;product&gt;. The folder is only named here,
        /// never created.
        /// </summary>
        static ZalrelinConfig()
        {
            AppPath = Path.GetDirectoryName(MyApp.ExecutablePath);
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The parent of the application-data folder, not the folder itself, is the base that
            // the fixed subpath is appended to.
            path = Path.GetDirectoryName(path);
            path = Path.Combine(path, @"Library/Application Support");
            path = Path.Combine(path, MyApp.ProductName);
            MyAppDataPath = path;
        }

        /// <summary>
        /// Section accessors return the objects made in the constructor; none of them creates,
        /// reloads or replaces a section.
        /// </summary>
        public ZalrelinConfig.ContactsSection Contacts
        {
            get
            {
                return this.contactsSection;
            }
        }

        public ZalrelinConfig.UnknownDevicesSection UnknownDevices
        {
            get
            {
                return this.unknownDevicesSection;
            }
        }

        public ZalrelinConfig.ApkInstallerSection ApkInstaller
        {
            get
            {
                return this.apkSection;
            }
        }

        public ZalrelinConfig.SMSSection SMS
        {
            get
            {
                return this.smsSection;
            }
        }

        public ZalrelinConfig.BackupSection Backup
        {
            get
            {
                return this.backupSection;
            }
        }

        public ZalrelinConfig.DevicePSNListSection DevicePsnListSection
        {
            get
            {
                return this.devPsnlistSection;
            }
        }

        public ZalrelinConfig.UserDataCollectSection DataCollectionSection
        {
            get
            {
                return this.dataCollectionSection;
            }
        }

        public ZalrelinConfig.DevConnectFailSection DevConnectErrorSection
        {
            get
            {
                return this.devConnectFailSection;
            }
        }

        public ZalrelinConfig.DevConnectSucessSection DevConnectOkSection
        {
            get
            {
                return this.devConnectOkSection;
            }
        }

        public ZalrelinConfig.SystemSection System
        {
            get
            {
                return this.systemSection;
            }
        }

        public ZalrelinConfig.FileManagerSection FileManager
        {
            get
            {
                return this.fileManagerSection;
            }
        }

        public ZalrelinConfig.LoggerSection Logger
        {
            get
            {
                return this.logSection;
            }
        }

        public ZalrelinConfig.UpdateSection Update
        {
            get
            {
                return this.updateSection;
            }
        }

        public ZalrelinConfig.GoogleAccountSection Google
        {
            get
            {
                return this.googleSection;
            }
        }

        public ZalrelinConfig.DriversSection Drivers
        {
            get
            {
                return this.driversSection;
            }
        }

        public ZalrelinConfig.ConverterSection Converter
        {
            get
            {
                return this.converterSection;
            }
        }

        public ZalrelinConfig.TaskSection TaskManagement
        {
            get
            {
                return this.taskSection;
            }
        }

        public ZalrelinConfig.WorkingDirectorySection WorkingDirectory
        {
            get
            {
                return this.workingDirectorySection;
            }
        }

        public ZalrelinConfig.DeviceNamesSection DeviceNames
        {
            get
            {
                return this.deviceNames;
            }
        }

        public ZalrelinConfig.NotificationSection Notification
        {
            get
            {
                return this.notify;
            }
        }

        public ZalrelinConfig.PhoneTransferSection PhoneTransfer
        {
            get
            {
                return this.phoneTransfer;
            }
        }

        public ZalrelinConfig.DownloadSection Download
        {
            get
            {
                return this.downloadSection;
            }
        }

        public ZalrelinConfig.LibrarySection Library
        {
            get
            {
                return this.librarySection;
            }
        }

        /// <summary>
        /// Recomputed from FileName on every call. The library file, thumbnail folder, cache
        /// folders, task file and site-icon folder default to locations beside the settings file
        /// through this property.
        /// </summary>
        public string ConfigDir
        {
            get
            {
                return Path.GetDirectoryName(base.FileName);
            }
        }

        public ZalrelinConfig.ResSitesSection ResSites
        {
            get
            {
                return this.sitesSection;
            }
        }

        public ZalrelinConfig.ResSiteHistorySection ResSiteHistory
        {
            get
            {
                return this.siteHistorySection;
            }
        }

        public ZalrelinConfig.CollectDataSection RestoreTime
        {
            get
            {
                return this.restoreDataSection;
            }
        }

        /// <summary>
        /// Base of every section: stores the owner and a fixed group name, and each protected
        /// helper forwards to the owner with that group name supplied, so a subclass passes only
        /// the key. Calling base.Config methods with base.Section, as many subclasses do, has
        /// exactly the same effect. Passing some other group name straight to Config, as
        /// WorkingDirectorySection does, reads and writes a different group of the same file.
        /// </summary>
        public class ConfigSection
        {
            private string section;
            private ZalrelinConfig config;

            public ConfigSection(ZalrelinConfig config, string section)
            {
                this.config = config;
                this.section = section;
            }

            /// <summary>
            /// Removes one key from this section's group; other groups with the same key name are
            /// untouched.
            /// </summary>
            protected void DeleteKey(string key)
            {
                this.config.DeleteKey(this.section, key);
            }

            /// <summary>
            /// Removes every key of this group from the file in a single call.
            /// </summary>
            protected void DeleteSection()
            {
                this.config.DeleteSection(this.section);
            }

            /// <summary>
            /// Each read helper returns the given default when the key is absent; how text that
            /// does not parse is treated is decided by IniConfig.
            /// </summary>
            protected bool ReadBool(string key, bool defaultValue)
            {
                return this.config.ReadBool(this.section, key, defaultValue);
            }

            protected DateTime ReadDateTime(string key, DateTime defaultValue)
            {
                return this.config.ReadDateTime(this.section, key, defaultValue);
            }

            protected float ReadFloat(string key, float defaultValue)
            {
                return this.config.ReadFloat(this.section, key, defaultValue);
            }

            protected int ReadInt(string key, int defaultValue)
            {
                return this.config.ReadInt(this.section, key, defaultValue);
            }

            protected string ReadValue(string key, string defaultValue)
            {
                return this.config.ReadValue(this.section, key, defaultValue);
            }

            /// <summary>
            /// Write helpers keep no copy inside the section; the value goes straight to the owner
            /// under this group name.
            /// </summary>
            protected void WriteBool(string key, bool value)
            {
                this.config.WriteBool(this.section, key, value);
            }

            protected void WriteDateTime(string key, DateTime value)
            {
                this.config.WriteDateTime(this.section, key, value);
            }

            protected void WriteFloat(string key, float value)
            {
                this.config.WriteFloat(this.section, key, value);
            }

            protected void WriteInt(string key, int value)
            {
                this.config.WriteInt(this.section, key, value);
            }

            protected void WriteValue(string key, string value)
            {
                this.config.WriteValue(this.section, key, value);
            }

            /// <summary>
            /// The group name given at construction; it cannot change afterwards.
            /// </summary>
            public string Section
            {
                get
                {
                    return this.section;
                }
            }

            public ZalrelinConfig Config
            {
                get
                {
                    return this.config;
                }
            }
        }

        /// <summary>
        /// Remembers the account name and type chosen for contact import; both read as an empty
        /// string until set.
        /// </summary>
        public class ContactsSection : ZalrelinConfig.ConfigSection
        {
            private string importAccountName;
            private string importAccountType;

            public ContactsSection(ZalrelinConfig config) : base(config, "Contacts")
            {
                this.importAccountName = "ImportAccountName";
                this.importAccountType = "ImportAccountType";
            }

            public string ImportAccountName
            {
                get
                {
                    return base.ReadValue(this.importAccountName, string.Empty);
                }
                set
                {
                    base.WriteValue(this.importAccountName, value);
                }
            }

            public string ImportAccountType
            {
                get
                {
                    return base.ReadValue(this.importAccountType, string.Empty);
                }
                set
                {
                    base.WriteValue(this.importAccountType, value);
                }
            }
        }

        /// <summary>
        /// Holds one counter that reads 0 until written. The section does not increment it; a
        /// caller must read, add and write back.
        /// </summary>
        public class ApkInstallerSection : ZalrelinConfig.ConfigSection
        {
            private string installCount;

            public ApkInstallerSection(ZalrelinConfig config) : base(config, "ApkInstaller")
            {
                this.installCount = "InstallCount";
            }

            public int InstallCount
            {
                get
                {
                    return base.ReadInt(this.installCount, 0);
                }
                set
                {
                    base.WriteInt(this.installCount, value);
                }
            }
        }

        /// <summary>
        /// Backup and restore settings plus derived locations. The two time keys are stored as text
        /// in a fixed pattern, the directory list as one '|'-joined string, and the apk info paths
        /// come from MyAppDataPath rather than from the file.
        /// </summary>
        public class BackupSection : ZalrelinConfig.ConfigSection
        {
            private string lastBackupTimekey;
            private string IsEncryptBackupFileKey;
            private string lastRestoreTimekey;
            private string backupDirectoriesKey;
            private string enableAppDataKey;
            private string currentBackupPathKey;
            private string blackBerryBackupPathKey;
            private string tempXmlConfigPath;

            /// <summary>
            /// ApksInfoConfig depends only on the static data path, so the XML file path can be
            /// fixed once here; the XmlConfig folder itself is not created.
            /// </summary>
            public BackupSection(ZalrelinConfig config) : base(config, "Backup")
            {
                this.lastBackupTimekey = "LastBackupTime";
                this.IsEncryptBackupFileKey = "IsEncryptBackupFile";
                this.lastRestoreTimekey = "LastRestoreTime";
                this.backupDirectoriesKey = "BackupDirectories";
                this.enableAppDataKey = "EnableAppData";
                this.currentBackupPathKey = "CurrentBackupPath";
                this.blackBerryBackupPathKey = "BlackBerryBackupPath";
                this.tempXmlConfigPath = string.Empty;
                string aPKsInfoConfig = this.ApksInfoConfig;
                this.tempXmlConfigPath = Path.Combine(aPKsInfoConfig, "xmlConfigPath.xml");
            }

            /// <summary>
            /// Reads DateTime.MinValue until a backup time has been stored.
            /// </summary>
            public DateTime LastBackupTime
            {
                get
                {
                    return base.Config.ReadDateTime(base.Section, this.lastBackupTimekey, DateTime.MinValue);
                }
                set
                {
                    // Written as text in a fixed 24-hour year-month-day pattern with seconds and
                    // read back through ReadDateTime, so milliseconds and the DateTimeKind are not
                    // kept.
                    base.Config.WriteValue(base.Section, this.lastBackupTimekey, value.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }

            public bool IsEncryptBackupFile
            {
                get
                {
                    // Reads true when the key is missing, so encryption is on unless the file
                    // explicitly says false.
                    return base.Config.ReadBool(base.Section, this.IsEncryptBackupFileKey, true);
                }
                set
                {
                    base.Config.WriteBool(base.Section, this.IsEncryptBackupFileKey, value);
                }
            }

            /// <summary>
            /// Same storage rule as LastBackupTime: MinValue until set, written as fixed-pattern
            /// text with seconds.
            /// </summary>
            public DateTime LastRestoreTime
            {
                get
                {
                    return base.Config.ReadDateTime(base.Section, this.lastRestoreTimekey, DateTime.MinValue);
                }
                set
                {
                    base.Config.WriteValue(base.Section, this.lastRestoreTimekey, value.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }

            /// <summary>
            /// Returns Documents/&lt;ProductShortName&gt;/Backup under the Personal folder and
            /// creates it on every read if it is missing. Directory.CreateDirectory throws when the
            /// location cannot be created, so this getter can throw too.
            /// </summary>
            public string DefaultDirectory
            {
                get
                {
                    // The Personal special folder plus a literal Documents segment; the product
                    // short name comes from SystemSection, which the owner built first.
                    string str = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), string.Format(@"Documents/{0}/Backup", base.Config.System.ProductShortName));
                    if (!Directory.Exists(str))
                    {
                        DirectoryInfo info = Directory.CreateDirectory(str);
                    }
                    return str;
                }
            }

            /// <summary>
            /// Stored current backup folder, else DefaultDirectory. The default is an argument, so
            /// it is evaluated, and the default folder created, even when a stored path exists.
            /// </summary>
            public string LastestDiretory
            {
                get
                {
                    return base.Config.ReadValue(base.Section, this.currentBackupPathKey, this.DefaultDirectory);
                }
                set
                {
                    base.Config.WriteValue(base.Section, this.currentBackupPathKey, value);
                }
            }

            public string BlackBerryBackupPath
            {
                get
                {
                    return base.Config.ReadValue(base.Section, this.blackBerryBackupPathKey, string.Empty);
                }
                set
                {
                    base.Config.WriteValue(base.Section, this.blackBerryBackupPathKey, value);
                }
            }

            /// <summary>
            /// Stored as one string joined by '|'. A missing or empty value yields a one-item array
            /// holding DefaultDirectory, so the getter never returns an empty array. Example:
            /// {C:\a, D:\b} is stored as C:\a|D:\b and read back as the same two items; a path that
            /// itself contains '|' would come back split in two.
            /// </summary>
            public string[] BackupDirectories
            {
                get
                {
                    string str = base.Config.ReadValue(base.Section, this.backupDirectoriesKey, string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        return new string[] { this.DefaultDirectory };
                    }
                    // String.Split keeps empty entries, so a stored value such as a||b gives three
                    // items, the middle one empty.
                    return str.Split(new char[] { '|' });
                }
                set
                {
                    // Assigning null is ignored and leaves the stored list as it was; an empty
                    // array writes an empty string, which reads back as the single default folder.
                    if (value != null)
                    {
                        StringBuilder builder = new StringBuilder();
                        int n = 0;
                        foreach (string str in value)
                        {
                            builder.Append(str);
                            // The separator is appended after every item except the last, tracked
                            // by n; a one-item array therefore writes no '|' at all.
                            if (n < (value.Length - 1))
                            {
                                builder.Append('|');
                            }
                            n++;
                        }
                        base.Config.WriteValue(base.Section, this.backupDirectoriesKey, builder.ToString());
                    }
                }
            }

            /// <summary>
            /// Fixed in the constructor as &lt;MyAppDataPath&gt;/XmlConfig/xmlConfigPath.xml.
            /// </summary>
            public string ApksInfoConfigPath
            {
                get
                {
                    return this.tempXmlConfigPath;
                }
            }

            /// <summary>
            /// Recomputed from the static data path on each call and never read from the file.
            /// </summary>
            public string ApksInfoConfig
            {
                get
                {
                    return Path.Combine(ZalrelinConfig.MyAppDataPath, "XmlConfig");
                }
            }

            /// <summary>
            /// Remote locations are constants in code; changing them needs a code change, not a
            /// settings change.
            /// </summary>
            public string ApksInfoVersionURL
            {
                get
                {
                    return "http://ori-download.example/AppConfig/GetApksVersion.php";
                }
            }

            public string ApksInfoURL
            {
                get
                {
                    return "http://ori-download.example/AppConfig/ApksInfo.xml";
                }
            }

            /// <summary>
            /// Read-only here and false when unset; it turns on only if the key is written to the
            /// file by other means.
            /// </summary>
            public bool EnableAppData
            {
                get
                {
                    return base.Config.ReadBool(base.Section, this.enableAppDataKey, false);
                }
            }
        }

        /// <summary>
        /// Last-used import and export folders for file transfers; each falls back to the Personal
        /// folder while unset.
        /// </summary>
        public class FileManagerSection : ZalrelinConfig.ConfigSection
        {
            private const string importFolderPath = "ImportFolderPath";
            private const string exportFolderPath = "ExportFolderPath";

            public FileManagerSection(ZalrelinConfig config) : base(config, "FileManager")
            {
            }

            public string ImportFolderPath
            {
                get
                {
                    return base.ReadValue("ImportFolderPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.WriteValue("ImportFolderPath", value);
                }
            }

            public string ExportFolderPath
            {
                get
                {
                    return base.ReadValue("ExportFolderPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.WriteValue("ExportFolderPath", value);
                }
            }
        }

        /// <summary>
        /// Product identity, startup bookkeeping, UI choices and registration values. Product
        /// names, the id given to the constructor and both encrypt keys are fixed at construction
        /// and never read from the file. CurrentStartTime is captured when the section is built,
        /// which happens during ZalrelinConfig construction. The name-order flag is computed on
        /// first use and cached, and recomputed only when NameOrderConfig is set.
        /// </summary>
        public class SystemSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyProductId = "ProductId";
            private const string KeyAppExeName = "AppExeName";
            private const string KeyDefaultSkin = "DefaultSkin";
            private const string KeyDefaultLanguage = "DefaultLanguage";
            private const string KeyCounterfeitingShowAgain = "CounterfeitingShowAgain";
            private const string CloseOption = "CloseOption";
            private const string CloseAsk = "CloseAsk";
            private const string CloseOptionSaved = "CloseOptionSaved";
            private const string firstStartTime = "FirstStartTime";
            private const string lastStartTime = "LastStartTime";
            private const string runTimeCount = "RunTimeCount";
            private const string KeyRegKeyN = "RegKeyN";
            private const string KeyRegKeyD = "RegKeyD";
            private const string KeyRegGuid = "RegGuid";
            private const string FirstStart = "FirstLaunch";
            private const string SmartCopyToiTunesShowed = "SmartCopyToiTunesShowed";
            private const string MaskShown = "MaskShown";
            private const string KeyGivenFamilyNameStyle = "GivenFamilyNameStyle";
            private const string KeylimitDeviceInfo = "deviceinfodata";
            private const string KeyBusinesslimitDeviceEmail = "BusinesslimitDeviceEmail";
            private const string KeyBusinesslimitDeviceNum = "BusinesslimitDeviceNum";
            private NameOrderConfig nameOrderConfig;
            /// <summary>
            /// Valid only after LoadNameOrder has run; nameOrderLoaded records that the lazy load
            /// in IsGivenFamilyNameStyle already happened.
            /// </summary>
            private bool givenFamilyNameOrder;
            private bool nameOrderLoaded;
            private string generalEncryptKey;
            /// <summary>
            /// Set once in the constructor; RunDays measures from this instant, not from the moment
            /// it is read.
            /// </summary>
            private DateTime currentStartTime;
            private int defalutProductId;
            private string productShortName;
            private string productFullName;
            private string defaultEncryptKey;

            /// <summary>
            /// The default encrypt key is the short name followed by the id in decimal; for example
            /// short name Abc with id 42 gives Abc42.
            /// </summary>
            public SystemSection(ZalrelinConfig config, int defalutProductId, string productShortName, string productFullName) : base(config, "System")
            {
                this.currentStartTime = DateTime.Now;
                this.generalEncryptKey = "GENERAL_ENCRYPT_KEY_PLACEHOLDER";
                this.defalutProductId = defalutProductId;
                this.productShortName = productShortName;
                this.productFullName = productFullName;
                this.defaultEncryptKey = string.Concat(productShortName, defalutProductId);
            }

            /// <summary>
            /// Sets the cached flag from the stored style. It reads the style through the static
            /// AppConfig rather than this section's owner, so AppConfig must be assigned first.
            /// GivenFamilyName yields true, FamilyGivenName false, and a stored number matching
            /// none of the cases falls through to true.
            /// </summary>
            private void LoadNameOrder()
            {
                this.nameOrderConfig = ZalrelinConfig.AppConfig.System.NameOrderConfig;
                switch (this.nameOrderConfig)
                {
                    case NameOrderConfig.GivenFamilyName:
                        this.givenFamilyNameOrder = true;
                        return;

                    case NameOrderConfig.FamilyGivenName:
                        this.givenFamilyNameOrder = false;
                        return;

                    case NameOrderConfig.Auto:
                        if(NameOrder.GivenFamilyName == NameOrder.GivenFamilyName)
                        {
                            this.givenFamilyNameOrder = true;
                            return;
                        }
                        this.givenFamilyNameOrder = false;
                        return;
                }
                this.givenFamilyNameOrder = true;
            }

            /// <summary>
            /// Stored under the key deviceinfodata rather than the property name, and empty until
            /// set.
            /// </summary>
            public string limitDeviceInfo
            {
                get
                {
                    return base.ReadValue("deviceinfodata", string.Empty);
                }
                set
                {
                    base.WriteValue("deviceinfodata", value);
                }
            }

            /// <summary>
            /// The business limit values are kept as raw text with no parsing here, so
            /// BusinesslimitDeviceNum is returned as a string even when it holds a number.
            /// </summary>
            public string BusinesslimitDeviceEmail
            {
                get
                {
                    return base.ReadValue("BusinesslimitDeviceEmail", string.Empty);
                }
                set
                {
                    base.WriteValue("BusinesslimitDeviceEmail", value);
                }
            }

            public string BusinesslimitDeviceNum
            {
                get
                {
                    return base.ReadValue("BusinesslimitDeviceNum", string.Empty);
                }
                set
                {
                    base.WriteValue("BusinesslimitDeviceNum", value);
                }
            }

            /// <summary>
            /// Reads false until set.
            /// </summary>
            public bool IsMaskShown
            {
                get
                {
                    return base.ReadBool("MaskShown", false);
                }
                set
                {
                    base.WriteBool("MaskShown", value);
                }
            }

            /// <summary>
            /// Reads true when the key is missing.
            /// </summary>
            public bool IsFormCloseAsk
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "CloseAsk", true);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "CloseAsk", value);
                }
            }

            /// <summary>
            /// Reads 1 when unset; the meaning of each number is decided by whoever reads it.
            /// </summary>
            public int FormCloseOption
            {
                get
                {
                    return base.ReadInt("CloseOption", 1);
                }
                set
                {
                    base.WriteInt("CloseOption", value);
                }
            }

            /// <summary>
            /// Returns the stored ProductId, else DefaultProductId, which reads the same key and
            /// falls back to the constructor id; both therefore give the stored value if one
            /// exists, otherwise the id passed to the constructor.
            /// </summary>
            public int ProductId
            {
                get
                {
                    string str = string.Empty;
                    if (string.IsNullOrEmpty(str))
                    {
                        return base.ReadInt("ProductId", this.DefaultProductId);
                    }
                    return Convert.ToInt16(str);
                }
                // Shares the ProductId key with DefaultProductId, so setting either one changes
                // what both return.
                set
                {
                    base.WriteInt("ProductId", value);
                }
            }

            public string ProductShortName
            {
                get
                {
                    return this.productShortName;
                }
            }

            public string ProductFullName
            {
                get
                {
                    return this.productFullName;
                }
            }

            /// <summary>
            /// Computed once in the constructor from the product short name and the constructor id;
            /// a ProductId stored later does not change it.
            /// </summary>
            public string DefaultEncryptKey
            {
                get
                {
                    return this.defaultEncryptKey;
                }
            }

            /// <summary>
            /// A constant fixed in the constructor; it depends neither on the product values nor on
            /// the file.
            /// </summary>
            public string GeneralEncryptKey
            {
                get
                {
                    return this.generalEncryptKey;
                }
            }

            /// <summary>
            /// Reads the same ProductId key as ProductId but falls back to the constructor id
            /// directly.
            /// </summary>
            public int DefaultProductId
            {
                get
                {
                    return base.ReadInt("ProductId", this.defalutProductId);
                }
                set
                {
                    base.WriteInt("ProductId", value);
                }
            }

            /// <summary>
            /// Stored as the enum's integer under GivenFamilyNameStyle, default 0; an integer with
            /// no enum member is cast through unchanged.
            /// </summary>
            public NameOrderConfig NameOrderConfig
            {
                get
                {
                    return (NameOrderConfig) base.ReadInt("GivenFamilyNameStyle", 0);
                }
                set
                {
                    base.WriteInt("GivenFamilyNameStyle", (int) value);
                    // Refreshes the cached flag immediately, so IsGivenFamilyNameStyle reflects
                    // the new choice without building a new section.
                    this.LoadNameOrder();
                }
            }

            /// <summary>
            /// Loads lazily on the first read; later reads return the cached flag until
            /// NameOrderConfig is assigned again.
            /// </summary>
            public bool IsGivenFamilyNameStyle
            {
                get
                {
                    if (!this.nameOrderLoaded)
                    {
                        // The flag is set before LoadNameOrder runs, so if the load throws, later
                        // reads do not retry and return the field's current value.
                        this.nameOrderLoaded = true;
                        this.LoadNameOrder();
                    }
                    return this.givenFamilyNameOrder;
                }
            }

            /// <summary>
            /// Reads true until something writes false; FirstStartTime only stores a value while
            /// this is still true.
            /// </summary>
            public bool IsFirstStart
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "FirstLaunch", true);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "FirstLaunch", value);
                }
            }

            public bool IsSmartCopyToiTunesShowed
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "SmartCopyToiTunesShowed", false);
                }
                set
                {
                    this.Config.WriteBool(this.Section, "SmartCopyToiTunesShowed", value);
                }
            }

            /// <summary>
            /// Reads DateTime.MinValue until a first start has been recorded.
            /// </summary>
            public DateTime FirstStartTime
            {
                get
                {
                    return base.Config.ReadDateTime(base.Section, "FirstStartTime", DateTime.MinValue);
                }
                set
                {
                    // The time is stored only while IsFirstStart is true, so a caller must assign
                    // it before clearing IsFirstStart; after that, assignments are ignored and the
                    // first value is kept.
                    if (this.IsFirstStart)
                    {
                        base.Config.WriteValue(base.Section, "FirstStartTime", value.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
            }

            public DateTime LastStartTime
            {
                get
                {
                    // Reads the current time when unset, so a fresh file reports the last start as
                    // now.
                    return base.Config.ReadDateTime(base.Section, "LastStartTime", DateTime.Now);
                }
                set
                {
                    base.Config.WriteDateTime(base.Section, "LastStartTime", value);
                }
            }

            public DateTime CurrentStartTime
            {
                get
                {
                    return this.currentStartTime;
                }
            }

            /// <summary>
            /// Whole days from FirstStartTime to CurrentStartTime, truncated: a gap of 10 days and
            /// 23 hours gives 10. If FirstStartTime was never stored it is DateTime.MinValue, so
            /// the result is the day count since year 1, a very large number. A stored first start
            /// later than the current start gives a negative value.
            /// </summary>
            public int RunDays
            {
                get
                {
                    TimeSpan span = this.CurrentStartTime - this.FirstStartTime;
                    return span.Days;
                }
            }

            public int RunTimeCount
            {
                get
                {
                    // Reads 1 when no count is stored; nothing in this section changes it on its
                    // own.
                    return base.Config.ReadInt(base.Section, "RunTimeCount", 1);
                }
                set
                {
                    base.Config.WriteInt(base.Section, "RunTimeCount", value);
                }
            }

            /// <summary>
            /// Language code, ENG when unset; the value is stored and returned as given, with no
            /// check against known codes.
            /// </summary>
            public string DefaultLanguage
            {
                get
                {
                    return base.ReadValue("DefaultLanguage", "ENG");
                }
                set
                {
                    base.WriteValue("DefaultLanguage", value);
                }
            }

            /// <summary>
            /// Skin name, Default when unset.
            /// </summary>
            public string DefaultSkin
            {
                get
                {
                    return base.ReadValue("DefaultSkin", "Default");
                }
                set
                {
                    base.WriteValue("DefaultSkin", value);
                }
            }

            /// <summary>
            /// Registration values are kept as plain strings, each empty until set.
            /// </summary>
            public string RegKeyN
            {
                get
                {
                    return base.ReadValue("RegKeyN", string.Empty);
                }
                set
                {
                    base.WriteValue("RegKeyN", value);
                }
            }

            public string RegKeyD
            {
                get
                {
                    return base.ReadValue("RegKeyD", string.Empty);
                }
                set
                {
                    base.WriteValue("RegKeyD", value);
                }
            }

            public string RegGuid
            {
                get
                {
                    return base.ReadValue("RegGuid", string.Empty);
                }
                set
                {
                    base.WriteValue("RegGuid", value);
                }
            }

            /// <summary>
            /// Reads true until set to false.
            /// </summary>
            public bool CounterfeitingShowAgain
            {
                get
                {
                    return base.ReadBool("CounterfeitingShowAgain", true);
                }
                set
                {
                    base.WriteBool("CounterfeitingShowAgain", value);
                }
            }
        }

        /// <summary>
        /// Logging switches. TraceView, DebugView and IsNeedPrintGoogleAccount read the file on
        /// every access, while SessionLog, AdbLog and PhoneTransferLog return values captured in
        /// the constructor. A SessionLog or AdbLog setter writes the file, but this instance's
        /// getter keeps returning the captured value until a new LoggerSection is built.
        /// </summary>
        public class LoggerSection : ZalrelinConfig.ConfigSection
        {
            private bool sessionLog;
            private bool adblog;
            private bool googleAccountLog;
            private const string KeyTraceView = "TraceView";
            private const string KeyDebugView = "DebugView";
            private const string KeySessionLog = "SessionLog";
            private const string KeyAdbLog = "AdbLog";
            private bool phoneTransferLog;
            private const string KeyPhoneTransferLog = "PhoneTransferLog";
            private const string KeyIsNeedPrintGoogleAccount = "IsNeedPrintGA";

            public LoggerSection(ZalrelinConfig config) : base(config, "Logger")
            {
                // Reads the captured flags once; the defaults are true for phone transfer and adb
                // logging and false for session logging.
                this.phoneTransferLog = base.ReadBool("PhoneTransferLog", true);
                this.sessionLog = base.ReadBool("SessionLog", false);
                this.adblog = base.ReadBool("AdbLog", true);
                this.googleAccountLog = base.ReadBool("IsNeedPrintGA", false);
            }

            public bool IsNeedPrintGoogleAccount
            {
                get
                {
                    return base.ReadBool("IsNeedPrintGA", false);
                }
                set
                {
                    base.WriteBool("IsNeedPrintGA", value);
                }
            }

            public bool TraceView
            {
                get
                {
                    return base.ReadBool("TraceView", false);
                }
                set
                {
                    base.WriteBool("TraceView", value);
                }
            }

            /// <summary>
            /// DebugView reads true when unset, TraceView false.
            /// </summary>
            public bool DebugView
            {
                get
                {
                    return base.ReadBool("DebugView", true);
                }
                set
                {
                    base.WriteBool("DebugView", value);
                }
            }

            public bool SessionLog
            {
                get
                {
                    return this.sessionLog;
                }
                set
                {
                    base.WriteBool("SessionLog", value);
                }
            }

            public bool AdbLog
            {
                get
                {
                    return this.adblog;
                }
                set
                {
                    base.WriteBool("AdbLog", value);
                }
            }

            /// <summary>
            /// Read-only; a different value takes effect only after the file is changed and a new
            /// section is built.
            /// </summary>
            public bool PhoneTransferLog
            {
                get
                {
                    return this.phoneTransferLog;
                }
            }
        }

        /// <summary>
        /// Cache folders and last-used import and export folders. Cache paths are fixed at
        /// construction under ConfigDir and the two temp paths under MyAppDataPath; none of these
        /// folders is created here. Many folder properties keep their values in other groups of the
        /// file, such as SMSManager or MusicManager, so they live outside the WorkingDirectory
        /// group.
        /// </summary>
        public class WorkingDirectorySection : ZalrelinConfig.ConfigSection
        {
            private readonly string tempImagePath;
            private readonly string tempThumbnailPath;
            private readonly string deviceImageCachePath;
            private readonly string musicCachePath;
            private readonly string movieCachePath;
            private readonly string transferCachePath;
            private readonly string iosCachePath;
            private const string ExportImagePath = "ExportImagePath";
            private const string OpenImagePath = "OpenImagePath";
            private const string SSmsManager = "SMSManager";
            private const string ExportPath = "ExportPath";
            private const string SMusicManager = "MusicManager";
            private const string MusicExportPath = "MusicExportPath";
            private const string MusicAddPath = "MusicAddPath";
            private const string SVideoManager = "VideoManager";
            private const string VideoExportPath = "VideoExportPath";
            private const string VideoAddPath = "VideoAddPath";
            private const string SContactManager = "ContactManager";
            private const string ContactExportPath = "ContactExportPath";
            private const string ContactImportPath = "ContactImportPath";
            private const string ShowTransferContact = "ShowTransferContact";
            private const string SVideoSetFormOpen = "VideoSetFormOpen";
            private const string SRegister = "Register";
            private const string buyUrl = "BuyUrl";
            private const string SAppManager = "AppManager";
            private const string AppExportPath = "AppExportPath";
            private const string AppAddPath = "AppAddPath";
            /// <summary>
            /// Field initializers run before the base constructor call, which works here because
            /// they need only the static data path.
            /// </summary>
            private string mediaTempPath = Path.Combine(ZalrelinConfig.MyAppDataPath, "MediaTemp");
            private string fileOpenTempPath = Path.Combine(ZalrelinConfig.MyAppDataPath, "FileOpenTemp");

            /// <summary>
            /// The cache folders are fixed at construction beside the settings file; for example a
            /// file at C:\cfg\app.ini gives C:\cfg\ThumbnailCache and C:\cfg\iOSTemp.
            /// </summary>
            public WorkingDirectorySection(ZalrelinConfig config) : base(config, "WorkingDirectory")
            {
                this.tempThumbnailPath = Path.Combine(config.ConfigDir, "ThumbnailCache");
                this.tempImagePath = Path.Combine(config.ConfigDir, "ImageCache");
                this.deviceImageCachePath = Path.Combine(config.ConfigDir, "DeviceImageCache");
                this.musicCachePath = Path.Combine(config.ConfigDir, "MusicCache");
                this.movieCachePath = Path.Combine(config.ConfigDir, "MovieCache");
                this.transferCachePath = Path.Combine(config.ConfigDir, "TransferCache");
                this.iosCachePath = Path.Combine(config.ConfigDir, "iOSTemp");
            }

            /// <summary>
            /// Asks the shell through SHGetFolderPath for the folder with the given id, using a
            /// buffer of 0x400, i.e. 1024 characters. The return code is not checked; an empty
            /// buffer is the only failure signal, and in that case the Desktop folder is returned
            /// instead.
            /// </summary>
            public string GetFolderPath(SpecialFolder folder)
            {
                StringBuilder builder = new StringBuilder(0x400);
                // A null owner window, a null token and flags 0 ask for the current user's folder
                // at its current location.
                SHGetFolderPath(IntPtr.Zero, (int) folder, IntPtr.Zero, 0, builder);
                string path = builder.ToString();
                if (string.IsNullOrEmpty(path))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
                return path;
            }

            /// <summary>
            /// Builds a flat cache file name for a remote file: its base name cut to 140
            /// characters, an underscore, the unsigned hash of the whole remote path, then the
            /// original extension, inside thumbPath. For example /sdcard/DCIM/pic.jpg becomes
            /// &lt;thumbPath&gt;/pic_&lt;hash&gt;.jpg, so same-named files in different remote
            /// folders usually get different names. Null or empty input yields an empty string and
            /// no folder is touched.
            /// </summary>
            public string GetCachedFileName(string thumbPath, string remotepath)
            {
                if (!string.IsNullOrEmpty(remotepath))
                {
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(remotepath);
                    // Limits the base name to at most 140 characters; Math.Min keeps Substring
                    // from throwing when the name is shorter.
                    fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, Math.Min(fileNameWithoutExtension.Length, 140));
                    string extension = Path.GetExtension(remotepath);
                    // The hash is cast to uint so a negative hash prints as a positive decimal
                    // without a minus sign. String.GetHashCode is not guaranteed to match across
                    // runtime versions or processes, so a name is reproducible only where the hash
                    // is stable.
                    return Path.Combine(thumbPath, string.Format("{0}_{1}{2}", fileNameWithoutExtension, ((uint) remotepath.GetHashCode()).ToString(), extension));
                }
                return string.Empty;
            }

            /// <summary>
            /// Creates thumbPath if it is missing, then builds the name; the folder is created even
            /// when remotepath is empty and the result is an empty string.
            /// </summary>
            public string GetCachedFileName(string thumbPath, string remotepath, bool autoCreateFolder)
            {
                DirectoryInfo info = new DirectoryInfo(thumbPath);
                if (!info.Exists)
                {
                    info.Create();
                }
                return this.GetCachedFileName(thumbPath, remotepath);
            }

            /// <summary>
            /// Like the two-argument form but nests the file in a per-device subfolder named after
            /// deviceSN, creating it if needed. For example deviceSN ABC123 with thumbPath T gives
            /// T/ABC123/&lt;name&gt;_&lt;hash&gt;&lt;ext&gt;. If deviceSN is empty, or nothing
            /// remains after trimming, the file goes straight into thumbPath. Nothing is created
            /// when remotepath is empty.
            /// </summary>
            public string GetCachedFileName(string thumbPath, string deviceSN, string remotepath, bool autoCreateFolder)
            {
                if (!string.IsNullOrEmpty(remotepath))
                {
                    if (!string.IsNullOrEmpty(deviceSN))
                    {
                        // Trim removes invalid file-name characters only at the ends of deviceSN;
                        // an invalid character in the middle is kept.
                        deviceSN = deviceSN.Trim(Path.GetInvalidFileNameChars());
                        if (!string.IsNullOrEmpty(deviceSN))
                        {
                            thumbPath = Path.Combine(thumbPath, deviceSN);
                        }
                    }
                    DirectoryInfo info = new DirectoryInfo(thumbPath);
                    if (!info.Exists)
                    {
                        info.Create();
                    }
                    return this.GetCachedFileName(thumbPath, remotepath);
                }
                return string.Empty;
            }

            /// <summary>
            /// Windows shell import; on a system without shfolder.dll the first call throws
            /// DllNotFoundException. CharSet.Auto selects the wide-character entry point on current
            /// Windows.
            /// </summary>
            [DllImport("shfolder.dll", CharSet=CharSet.Auto)]
            internal static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

            public string ThumbnailCachePath
            {
                get
                {
                    return this.tempThumbnailPath;
                }
            }

            public string MusicCachePath
            {
                get
                {
                    return this.musicCachePath;
                }
            }

            public string MovieCachePath
            {
                get
                {
                    return this.movieCachePath;
                }
            }

            public string TransferCachePath
            {
                get
                {
                    return this.transferCachePath;
                }
            }

            public string iOSCachePath
            {
                get
                {
                    return this.iosCachePath;
                }
            }

            public string ImageCachePath
            {
                get
                {
                    return this.tempImagePath;
                }
            }

            public string DeviceImageCachePath
            {
                get
                {
                    return this.deviceImageCachePath;
                }
            }

            /// <summary>
            /// Image export and open folders are kept in this section and default to the user's
            /// Pictures folder.
            /// </summary>
            public string ExportImageDiretory
            {
                get
                {
                    return base.Config.ReadValue(base.Section, "ExportImagePath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                }
                set
                {
                    base.Config.WriteValue(base.Section, "ExportImagePath", value);
                }
            }

            public string OpenImageDirectory
            {
                get
                {
                    return base.Config.ReadValue(base.Section, "OpenImagePath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                }
                set
                {
                    base.Config.WriteValue(base.Section, "OpenImagePath", value);
                }
            }

            /// <summary>
            /// Stored in the SMSManager group under ExportPath, not in WorkingDirectory, so
            /// deleting the WorkingDirectory group leaves it intact.
            /// </summary>
            public string SMSExportDirectory
            {
                get
                {
                    return base.Config.ReadValue("SMSManager", "ExportPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.Config.WriteValue("SMSManager", "ExportPath", value);
                }
            }

            /// <summary>
            /// Music export and add folders share the MusicManager group and both default to the
            /// Music folder.
            /// </summary>
            public string MusicExportDirectory
            {
                get
                {
                    return base.Config.ReadValue("MusicManager", "MusicExportPath", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                }
                set
                {
                    base.Config.WriteValue("MusicManager", "MusicExportPath", value);
                }
            }

            public string MusicAddDirectory
            {
                get
                {
                    return base.Config.ReadValue("MusicManager", "MusicAddPath", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                }
                set
                {
                    base.Config.WriteValue("MusicManager", "MusicAddPath", value);
                }
            }

            /// <summary>
            /// The default comes from the shell call rather than from Environment, and becomes the
            /// Desktop folder when the shell returns nothing.
            /// </summary>
            public string VideoExportDirectory
            {
                get
                {
                    return base.Config.ReadValue("VideoManager", "VideoExportPath", this.GetFolderPath(SpecialFolder.MyVideos));
                }
                set
                {
                    base.Config.WriteValue("VideoManager", "VideoExportPath", value);
                }
            }

            public string VideoAddDirectory
            {
                get
                {
                    return base.Config.ReadValue("VideoManager", "VideoAddPath", this.GetFolderPath(SpecialFolder.MyVideos));
                }
                set
                {
                    base.Config.WriteValue("VideoManager", "VideoAddPath", value);
                }
            }

            /// <summary>
            /// Contact export and import folders share the ContactManager group and both default to
            /// the Personal folder.
            /// </summary>
            public string ContactExportDirectory
            {
                get
                {
                    return base.Config.ReadValue("ContactManager", "ContactExportPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.Config.WriteValue("ContactManager", "ContactExportPath", value);
                }
            }

            public string ContactImportDirectory
            {
                get
                {
                    return base.Config.ReadValue("ContactManager", "ContactImportPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.Config.WriteValue("ContactManager", "ContactImportPath", value);
                }
            }

            /// <summary>
            /// Defaults to a fixed subfolder of the Personal folder written with backslash
            /// separators; the folder is not created here.
            /// </summary>
            public string AppExportDirectory
            {
                get
                {
                    return base.Config.ReadValue("AppManager", "AppExportPath", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Syromex\MobileGo\App"));
                }
                set
                {
                    base.Config.WriteValue("AppManager", "AppExportPath", value);
                }
            }

            public string AppAddDirectory
            {
                get
                {
                    return base.Config.ReadValue("AppManager", "AppAddPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }
                set
                {
                    base.Config.WriteValue("AppManager", "AppAddPath", value);
                }
            }

            /// <summary>
            /// &lt;MyAppDataPath&gt;/MediaTemp, fixed when the section is built; FileOpenTempPath
            /// follows the same rule with FileOpenTemp.
            /// </summary>
            public string MediaTempPath
            {
                get
                {
                    return this.mediaTempPath;
                }
            }

            public string FileOpenTempPath
            {
                get
                {
                    return this.fileOpenTempPath;
                }
            }

            /// <summary>
            /// Folder ids passed to GetFolderPath; only MyVideos is defined, carrying the shell's
            /// numeric id 14.
            /// </summary>
            public enum SpecialFolder
            {
                MyVideos = 14
            }
        }

        /// <summary>
        /// Automatic update checking, on by default, and its period, 1 by default; the unit of the
        /// period is up to whoever reads it.
        /// </summary>
        public class UpdateSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyAutoCheck = "AutoCheck";
            private const string KeyUpdatePeriod = "Period";

            public UpdateSection(ZalrelinConfig config) : base(config, "Update")
            {
            }

            public bool AutoCheck
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "AutoCheck", true);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "AutoCheck", value);
                }
            }

            public int UpdatePeriod
            {
                get
                {
                    return base.Config.ReadInt(base.Section, "Period", 1);
                }
                set
                {
                    base.Config.WriteInt(base.Section, "Period", value);
                }
            }
        }

        /// <summary>
        /// Two restore timestamps exposed through ZalrelinConfig.RestoreTime. While unset they read
        /// as one fixed early date, so they compare earlier than any real restore time.
        /// </summary>
        public class CollectDataSection : ZalrelinConfig.ConfigSection
        {
            private const string RestoreiTunesDate = "RestoreiTunesDate";
            private const string RestoreiTunesMusicDate = "RestoreiTunesMusicDate";

            public CollectDataSection(ZalrelinConfig config) : base(config, "CollectData")
            {
            }

            public DateTime RestoreiTunesTime
            {
                get
                {
                    return base.Config.ReadDateTime(base.Section, "RestoreiTunesDate", new DateTime(1971, 1, 1));
                }
                set
                {
                    base.Config.WriteDateTime(base.Section, "RestoreiTunesDate", value);
                }
            }

            public DateTime RestoreiTunesMusicTime
            {
                get
                {
                    return base.Config.ReadDateTime(base.Section, "RestoreiTunesMusicDate", new DateTime(1971, 1, 1));
                }
                set
                {
                    base.Config.WriteDateTime(base.Section, "RestoreiTunesMusicDate", value);
                }
            }
        }

        /// <summary>
        /// Saved panel size; both values read 0 until a size is stored.
        /// </summary>
        public class SMSSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyPanelWidth = "PanelWidth";
            private const string KeyPanelHeight = "PanelHeight";

            public SMSSection(ZalrelinConfig config) : base(config, "SMS")
            {
            }

            public int PanelWidth
            {
                get
                {
                    return base.Config.ReadInt(base.Section, "PanelWidth", 0);
                }
                set
                {
                    base.Config.WriteInt(base.Section, "PanelWidth", value);
                }
            }

            public int PanelHeight
            {
                get
                {
                    return base.Config.ReadInt(base.Section, "PanelHeight", 0);
                }
                set
                {
                    base.Config.WriteInt(base.Section, "PanelHeight", value);
                }
            }
        }

        /// <summary>
        /// Locations and settings for two downloadable mapping databases, the account one and the
        /// IP-country one. Current and temp files live under &lt;MyAppDataPath&gt;/Google, while
        /// OldGoogleAccountDbPath points next to the executable. Remote locations and the password
        /// are constants in code, not file values.
        /// </summary>
        public class GoogleAccountSection : ZalrelinConfig.ConfigSection
        {
            private string oldGoogleAccountDbPath;
            private string tempGoogleAccountDbPath;
            private string googleAccountDbPath;
            private const string googleAccountDbShortFileName = "GoogleAccount.mapping";
            private const string KeyAutoUpdateIpCountryDb = "AutoUpdateIpCountryDb";
            private string ipCountryDbPath;
            private string tempIpCountryDbPath;
            private const string ipCountryDbShortFileName = "IpCountry.mapping";

            /// <summary>
            /// All paths are fixed here; GooglePath depends only on the readonly data path, so it
            /// gives the same folder each time, and that folder is not created.
            /// </summary>
            public GoogleAccountSection(ZalrelinConfig config) : base(config, "GoogleAccount")
            {
                string directoryName = Path.GetDirectoryName(MyApp.ExecutablePath);
                this.googleAccountDbPath = Path.Combine(this.GooglePath, "GoogleAccount.mapping");
                this.tempGoogleAccountDbPath = Path.Combine(this.GooglePath, "GoogleAccount.temp");
                this.oldGoogleAccountDbPath = Path.Combine(directoryName, "GoogleAccount.mapping");
                this.ipCountryDbPath = Path.Combine(this.GooglePath, "IpCountry.mapping");
                // The IP-country temp name appends .temp to the full file name, whereas the
                // account temp name replaces the extension; code that swaps temp and final files
                // must use these properties rather than rebuild the names.
                this.tempIpCountryDbPath = Path.Combine(this.GooglePath, "IpCountry.mapping.temp");
            }

            public string GooglePath
            {
                get
                {
                    return Path.Combine(ZalrelinConfig.MyAppDataPath, "Google");
                }
            }

            /// <summary>
            /// Reads true when unset.
            /// </summary>
            public bool AutoUpdateIpCountryDb
            {
                get
                {
                    return base.ReadBool("AutoUpdateIpCountryDb", true);
                }
                set
                {
                    this.WriteBool("AutoUpdateIpCountryDb", value);
                }
            }

            public string OldGoogleAccountDbPath
            {
                get
                {
                    return this.oldGoogleAccountDbPath;
                }
            }

            public string IpCountryDbPath
            {
                get
                {
                    return this.ipCountryDbPath;
                }
            }

            public string GoogleAccountDbPath
            {
                get
                {
                    return this.googleAccountDbPath;
                }
            }

            public string TempIpCountryDbPath
            {
                get
                {
                    return this.tempIpCountryDbPath;
                }
            }

            /// <summary>
            /// Remote endpoints are returned as constants and do not change with any setting.
            /// </summary>
            public string GetClinetIPAddressUrl
            {
                get
                {
                    return "http://ori-download.example//GetMyIPAddress.php";
                }
            }

            public string TempGoogleAccountDbPath
            {
                get
                {
                    return this.tempGoogleAccountDbPath;
                }
            }

            public string GoogleAccountVersionURL
            {
                get
                {
                    return "http://ori-download.example/GetGoogleDbVersion.php";
                }
            }

            public string IpCountryVersionURL
            {
                get
                {
                    return "http://ori-download.example/GetIpCountryDbVersion.php";
                }
            }

            public string IpCountryDBUrl
            {
                get
                {
                    return "https://download.example/DataBase2013/IpCountry.mapping";
                }
            }

            public string GoogleAccountDBUrl
            {
                get
                {
                    return "https://ori-download.example/DataBase2013/GoogleAccount.mapping";
                }
            }

            /// <summary>
            /// A constant returned as is; it is not read from the file.
            /// </summary>
            public string PassWord
            {
                get
                {
                    return "GOOGLE_DB_PASSWORD_PLACEHOLDER";
                }
            }
        }

        /// <summary>
        /// Device-driver database, daemon and adb locations plus per-driver start bookkeeping.
        /// Paths are fixed in the constructor, and UseSelfDriverDb, which chooses the database
        /// path, is consulted only then, so a later change to it takes effect in a new section.
        /// </summary>
        public class DriversSection : ZalrelinConfig.ConfigSection
        {
            private string oldDriverDbPath;
            private string driverDbPath;
            private string tempDriverDbPath;
            private string tempDaemonPath;
            private string adbPath;
            private string appDaemonPath;
            private string deviceHistoryPath;
            private string tempDataBase;
            private MobilePlatformID defaultPlatformFilter;
            private const string KeyDownloadPath = "DownloadPath";
            private const string KeyMobilePlatformFilter = "MobilePlatformFilter";
            private const string KeyShowUnknownDevice = "ShowUnknownDevice";
            private const string KeyHistoryTableAltered = "HistoryTableAltered";
            private const string KeyAutoUpdateDriverDb = "AutoUpdateDriverDb";
            private const string KeyUseSelfDriverDb = "UseSelfDriverDb";
            private const string KeyDaemonDownloadOK = "DaemonDownloadOK";

            /// <summary>
            /// The one-argument form uses Symbian as the fallback platform filter; ZalrelinConfig
            /// itself calls the two-argument form.
            /// </summary>
            public DriversSection(ZalrelinConfig config) : this(config, MobilePlatformID.Symbian)
            {
            }

            /// <summary>
            /// Copies the bundled adb from AppPath into DriversPath when the target is missing.
            /// File.Copy throws if the source is absent or the target folder does not exist, and
            /// the exception leaves ZalrelinConfig's constructor as well. The database path points
            /// into DriversPath unless UseSelfDriverDb is true in the file, in which case the copy
            /// beside the executable is used.
            /// </summary>
            public DriversSection(ZalrelinConfig config, MobilePlatformID defaultFilter) : base(config, "Drivers")
            {
                this.tempDataBase = string.Empty;
                this.defaultPlatformFilter = MobilePlatformID.Symbian;
                this.defaultPlatformFilter = defaultFilter;
                string appPath = ZalrelinConfig.AppPath;
                this.oldDriverDbPath = Path.Combine(appPath, "DeviceInfo.mapping");
                string path = Path.Combine(appPath, "adb");
                string driversPath = this.DriversPath;
                this.adbPath = Path.Combine(driversPath, "adb");
                // An existing copy is never overwritten, so a different bundled adb is not picked
                // up while a copy is already in place.
                if (!File.Exists(this.adbPath))
                {
                    File.Copy(path, this.adbPath);
                }
                this.tempDriverDbPath = Path.Combine(driversPath, "DeviceInfo.temp");
                this.tempDaemonPath = Path.Combine(driversPath, "AndroidDaemon.temp");
                this.appDaemonPath = Path.Combine(driversPath, "AndroidDaemon.apk");
                this.driverDbPath = Path.Combine(driversPath, "DeviceInfo.mapping");
                this.deviceHistoryPath = Path.Combine(driversPath, "AppData.info");
                // Read once here; DriverDbPath keeps this choice for the life of the section.
                if (this.UseSelfDriverDb)
                {
                    this.driverDbPath = this.oldDriverDbPath;
                }
            }

            /// <summary>
            /// Per-driver step number stored under DriverStartStep_&lt;driverId&gt;; for example id
            /// usb01 uses the key DriverStartStep_usb01, and a missing key reads 0.
            /// </summary>
            public int GetDriverStartStep(string driverId)
            {
                return base.ReadInt(string.Format("DriverStartStep_{0}", driverId), 0);
            }

            public void SetDriverStartStep(string driverId, int stepId)
            {
                base.WriteInt(string.Format("DriverStartStep_{0}", driverId), stepId);
            }

            /// <summary>
            /// Deletes the key outright, so a later GetDriverStartStep returns 0 again.
            /// </summary>
            public void DeleteDriverStartStep(string driverId)
            {
                base.Config.DeleteKey(base.Section, string.Format("DriverStartStep_{0}", driverId));
            }

            /// <summary>
            /// The same folder as MyAppDataPath, so driver files share it with the subfolders other
            /// sections create there.
            /// </summary>
            public string DriversPath
            {
                get
                {
                    return ZalrelinConfig.MyAppDataPath;
                }
            }

            /// <summary>
            /// Returned as an int, not the enum; falls back to the platform given to the
            /// constructor.
            /// </summary>
            public int MobilePlatformFilter
            {
                get
                {
                    return base.ReadInt("MobilePlatformFilter", (int) this.defaultPlatformFilter);
                }
            }

            /// <summary>
            /// Read-only here and true when unset.
            /// </summary>
            public bool ShowUnknownDevice
            {
                get
                {
                    return base.ReadBool("ShowUnknownDevice", true);
                }
            }

            public bool AutoUpdateDriverDB
            {
                get
                {
                    return base.ReadBool("AutoUpdateDriverDb", true);
                }
                set
                {
                    base.WriteBool("AutoUpdateDriverDb", value);
                }
            }

            public bool IsDaemonDownloadOK
            {
                get
                {
                    return base.ReadBool("DaemonDownloadOK", false);
                }
                set
                {
                    base.WriteBool("DaemonDownloadOK", value);
                }
            }

            public string AppDaemonPath
            {
                get
                {
                    return this.appDaemonPath;
                }
            }

            /// <summary>
            /// The bundled daemon beside the executable, as opposed to AppDaemonPath, which is the
            /// copy under DriversPath.
            /// </summary>
            public string LocalDaemonPath
            {
                get
                {
                    return Path.Combine(ZalrelinConfig.AppPath, "AndroidDaemon.apk");
                }
            }

            public bool UseSelfDriverDb
            {
                get
                {
                    return base.ReadBool("UseSelfDriverDb", false);
                }
            }

            public string DeviceHistoryPath
            {
                get
                {
                    return this.deviceHistoryPath;
                }
            }

            /// <summary>
            /// Falls back to DriversPath. It uses the same key name as DownloadSection.DownloadPath
            /// but lives in the Drivers group, so the two values are independent.
            /// </summary>
            public string DownloadPath
            {
                get
                {
                    return base.ReadValue("DownloadPath", this.DriversPath);
                }
                set
                {
                    base.WriteValue("DownloadPath", value);
                }
            }

            public bool HistoryTableAltered
            {
                get
                {
                    return base.ReadBool("HistoryTableAltered", false);
                }
                set
                {
                    base.WriteBool("HistoryTableAltered", value);
                }
            }

            /// <summary>
            /// A constant returned as is; it is not read from the file.
            /// </summary>
            public string PassWord
            {
                get
                {
                    return "DRIVER_DB_PASSWORD_PLACEHOLDER";
                }
            }

            public string ADBPath
            {
                get
                {
                    return this.adbPath;
                }
            }

            public string OldDriverDbPath
            {
                get
                {
                    return this.oldDriverDbPath;
                }
            }

            public string DriverDbPath
            {
                get
                {
                    return this.driverDbPath;
                }
            }

            public string TempDriverDbPath
            {
                get
                {
                    return this.tempDriverDbPath;
                }
            }

            public string TempDaemonPath
            {
                get
                {
                    return this.tempDaemonPath;
                }
            }

            /// <summary>
            /// Remote endpoints are constants in code; none depends on a stored setting.
            /// </summary>
            public string DaemonVersionNameURL
            {
                get
                {
                    return "http://download.example/CheckDaemonVersionName.php";
                }
            }

            public string DaemonDownloadURL
            {
                get
                {
                    return "https://download.example/Daemon/AndroidDaemon.apk";
                }
            }

            public string DriverVersionURL
            {
                get
                {
                    return "http://ori-download.example/GetVersion.php";
                }
            }

            public string UploadNewDeviceInfoUrl
            {
                get
                {
                    return "http://ori-download.example/updatedriver.php";
                }
            }

            public string DriversDBUrl
            {
                get
                {
                    return "https://ori-download.example/DataBase2013/DeviceInfo.mapping";
                }
            }

            public string SendUnknownDeviceUrl
            {
                get
                {
                    return "http://download.example/connectreport.php";
                }
            }

            /// <summary>
            /// DriverInstall.exe beside the running executable, recomputed on each call.
            /// </summary>
            public string DriverInstallerPath
            {
                get
                {
                    return Path.Combine(Path.GetDirectoryName(MyApp.ExecutablePath), "DriverInstall.exe");
                }
            }
        }

        /// <summary>
        /// Maps device ids to user-given names, one key per device id; an id with no entry reads as
        /// an empty string. The id is used as the key verbatim.
        /// </summary>
        public class DeviceNamesSection : ZalrelinConfig.ConfigSection
        {
            private const string UnknownDevices = "UnknownDevices";

            public DeviceNamesSection(ZalrelinConfig config) : base(config, "DeviceNames")
            {
            }

            public string GetDeviceName(string deviceId)
            {
                return base.ReadValue(deviceId, string.Empty);
            }

            public void SetDeviceName(string deviceId, string value)
            {
                base.WriteValue(deviceId, value);
            }
        }

        /// <summary>
        /// Membership list kept as one boolean key per device id in this group.
        /// </summary>
        public class UnknownDevicesSection : ZalrelinConfig.ConfigSection
        {
            public UnknownDevicesSection(ZalrelinConfig config) : base(config, "UnknownDevices")
            {
            }

            public bool IsDeviceInUnknownList(string deviceID)
            {
                return this.ReadBool(deviceID, false);
            }

            /// <summary>
            /// Writes true only when the id is not already listed, so a repeated add costs one read
            /// and no write.
            /// </summary>
            public void AddToUnknownList(string deviceID)
            {
                if (!this.IsDeviceInUnknownList(deviceID))
                {
                    this.WriteBool(deviceID, true);
                }
            }

            /// <summary>
            /// Removal writes false rather than deleting the key, so the id stays in the file but
            /// reads as not listed.
            /// </summary>
            public void RemoveFromUnknownList(string deviceID)
            {
                if (this.IsDeviceInUnknownList(deviceID))
                {
                    this.WriteBool(deviceID, false);
                }
            }
        }

        /// <summary>
        /// Download manager settings: target folder, concurrency limits, confirmation and
        /// notification flags, the app list index and per-category counters.
        /// </summary>
        public class DownloadSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyDownloadPath = "DownloadPath";
            private const string KeyShowBalloonOnDownFinish = "ShowBalloonOnFinish";
            private const string KeyAutoResumeTask = "AutoResumeTask";
            private const string KeyMaxSimultaneousDownloads = "MaxSimultaneousDownloads";
            private const string KeyMaxSimultaneousAnalyseTasks = "MaxSimultaneousAnalyseTasks";
            private const string KeyDeleteTaskNoConfirm = "DeleteTaskNoConfirm";
            private const string KeySitesFavIconFolder = "SitesFavIconFolder";
            private const string KeyLastDownloadAmount = "LastDownloadAmount";
            private const string KeyLastDownloadAmountMusic = "LastDownloadAmount_Music";
            private const string KeyLastDownloadAmountApp = "LastDownloadAmount_App";
            private const string KeyLastDownloadAmountVideo = "LastDownloadAmount_Video";
            private const string KeyAppUrlIndex = "AppUrlIndex";
            private const string KeyLastShowAppDate = "LastShowAppDate";

            public DownloadSection(ZalrelinConfig config) : base(config, "Download")
            {
            }

            /// <summary>
            /// &lt;MyDocuments&gt;\&lt;company&gt;\&lt;product&gt;\Downloaded, built from
            /// ShellFolder and MyApp on every call; the folder is not created here.
            /// </summary>
            public string DefaultDownloadPath
            {
                get
                {
                    return Path.Combine(ShellFolder.GetFolderPath(ShellFolder.SpecialFolder.MyDocuments), string.Format(@"{0}\{1}\Downloaded", MyApp.CompanyName, MyApp.ProductName));
                }
            }

            public string AppListUrl
            {
                get
                {
                    return "http://ori-download.example/AppListUrl.xml";
                }
            }

            public int AppUrlIndex
            {
                get
                {
                    return this.ReadInt("AppUrlIndex", 0);
                }
                set
                {
                    this.WriteInt("AppUrlIndex", value);
                }
            }

            /// <summary>
            /// Reads the current time when unset, not an early date.
            /// </summary>
            public DateTime LastShowAppDate
            {
                get
                {
                    return this.ReadDateTime("LastShowAppDate", DateTime.Now);
                }
                set
                {
                    this.WriteDateTime("LastShowAppDate", value);
                }
            }

            /// <summary>
            /// Returns the stored folder, else DefaultDownloadPath.
            /// </summary>
            public string DownloadPath
            {
                get
                {
                    return base.Config.ReadValue(base.Section, "DownloadPath", this.DefaultDownloadPath);
                }
                set
                {
                    // A value equal to the current default is stored as an empty string instead of
                    // the path. The comparison is exact and case-sensitive, so a default written
                    // with different casing is stored verbatim.
                    if (value == this.DefaultDownloadPath)
                    {
                        this.WriteValue("DownloadPath", string.Empty);
                    }
                    else
                    {
                        this.WriteValue("DownloadPath", value);
                    }
                }
            }

            public bool ShowBalloonOnDownFinish
            {
                get
                {
                    return this.ReadBool("ShowBalloonOnFinish", false);
                }
                set
                {
                    this.WriteBool("ShowBalloonOnFinish", value);
                }
            }

            public bool AutoResumeTask
            {
                get
                {
                    return this.ReadBool("AutoResumeTask", true);
                }
                set
                {
                    this.WriteBool("AutoResumeTask", value);
                }
            }

            /// <summary>
            /// Reads 2 when unset, and MaxSimultaneousAnalyseTasks reads 1; no bounds are enforced,
            /// so 0 or negative values are stored and returned as given.
            /// </summary>
            public int MaxSimultaneousDownloads
            {
                get
                {
                    return this.ReadInt("MaxSimultaneousDownloads", 2);
                }
                set
                {
                    this.WriteInt("MaxSimultaneousDownloads", value);
                }
            }

            public int MaxSimultaneousAnalyseTasks
            {
                get
                {
                    return this.ReadInt("MaxSimultaneousAnalyseTasks", 1);
                }
                set
                {
                    this.WriteInt("MaxSimultaneousAnalyseTasks", value);
                }
            }

            public bool DeleteTaskNoConfirm
            {
                get
                {
                    return this.ReadBool("DeleteTaskNoConfirm", false);
                }
                set
                {
                    this.WriteBool("DeleteTaskNoConfirm", value);
                }
            }

            /// <summary>
            /// Read-only; falls back to &lt;ConfigDir&gt;/SitesFavIcons when the key is unset or
            /// empty.
            /// </summary>
            public string SitesFavIconFolder
            {
                get
                {
                    string str = this.ReadValue("SitesFavIconFolder", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(base.Config.ConfigDir, "SitesFavIcons");
                    }
                    return str;
                }
            }

            /// <summary>
            /// One counter per category, the unsuffixed key plus the _Music, _App and _Video keys,
            /// each 0 until written.
            /// </summary>
            public int LastDownloadAmount
            {
                get
                {
                    return this.ReadInt("LastDownloadAmount", 0);
                }
                set
                {
                    this.WriteInt("LastDownloadAmount", value);
                }
            }

            public int LastDownloadAmountMusic
            {
                get
                {
                    return this.ReadInt("LastDownloadAmount_Music", 0);
                }
                set
                {
                    this.WriteInt("LastDownloadAmount_Music", value);
                }
            }

            public int LastDownloadAmountApp
            {
                get
                {
                    return this.ReadInt("LastDownloadAmount_App", 0);
                }
                set
                {
                    this.WriteInt("LastDownloadAmount_App", value);
                }
            }

            public int LastDownloadAmountVideo
            {
                get
                {
                    return this.ReadInt("LastDownloadAmount_Video", 0);
                }
                set
                {
                    this.WriteInt("LastDownloadAmount_Video", value);
                }
            }
        }

        /// <summary>
        /// Media library file, thumbnails and per-media-type store folders. File and thumbnail
        /// names may be relative and are then resolved against ConfigDir; store folders default
        /// under the documents folder. StorePath picks one of these folders by media type.
        /// </summary>
        public class LibrarySection : ZalrelinConfig.ConfigSection
        {
            private const string KeyLibraryFileName = "LibraryFileName";
            private const string KeyThumbnailFolder = "ThumbnailFolder";
            private const string DefaultLibraryFileName = "MediaLibrary.dat";
            private const string DefaultThumbnailFolder = "Thumbnail";
            private const string KeyThumbSize = "ThumbnailSize";
            private const string KeyVideoPath = "VideoStorePath";
            private const string KeyAudioPath = "AudioStorePath";
            private const string KeyAppPath = "AppStorePath";
            private const string DefaultVideosPath = "Videos";
            private const string DefaultAudioPath = "Music";
            private const string DefaultAppsPath = "Apps";
            private const string DefaultImagesPath = "Images";
            /// <summary>
            /// Value-type indexer wrapper created once with a back reference, so every copy of it
            /// reaches the same LibrarySection.
            /// </summary>
            private LibrarySection.StorePathClass storePath;

            public LibrarySection(ZalrelinConfig config) : base(config, "Library")
            {
                this.storePath = new LibrarySection.StorePathClass(this);
            }

            /// <summary>
            /// An unset or empty value falls back to MediaLibrary.dat. Relative names are joined to
            /// ConfigDir and rooted paths kept: lib.dat becomes &lt;ConfigDir&gt;\lib.dat, while a
            /// full path such as C:\data\lib.dat is returned unchanged.
            /// </summary>
            public string LibraryFileName
            {
                get
                {
                    string str = base.ReadValue("LibraryFileName", "MediaLibrary.dat");
                    if (string.IsNullOrEmpty(str))
                    {
                        str = "MediaLibrary.dat";
                    }
                    if (!Path.IsPathRooted(str))
                    {
                        str = Path.Combine(base.Config.ConfigDir, str);
                    }
                    return str;
                }
            }

            /// <summary>
            /// Same rule as LibraryFileName with Thumbnail as the default name, so the default
            /// folder is &lt;ConfigDir&gt;\Thumbnail.
            /// </summary>
            public string ThumbnailFolder
            {
                get
                {
                    string str = base.ReadValue("ThumbnailFolder", "Thumbnail");
                    if (string.IsNullOrEmpty(str))
                    {
                        str = "Thumbnail";
                    }
                    if (!Path.IsPathRooted(str))
                    {
                        str = Path.Combine(base.Config.ConfigDir, str);
                    }
                    return str;
                }
            }

            /// <summary>
            /// Parses the stored text with SizeConverter; for example 640, 480 gives 640x480, while
            /// unset, empty or unparsable text keeps 320x240. ConvertFromString uses the current
            /// culture's list separator, so text written under a culture with another separator
            /// falls back to the default.
            /// </summary>
            public Size ThumbnailSize
            {
                get
                {
                    Size size = new Size(320, 240);
                    string str = base.ReadValue("ThumbnailSize", string.Empty);
                    if (!string.IsNullOrEmpty(str))
                    {
                        SizeConverter converter = new SizeConverter();
                        // Any exception from parsing is swallowed and the default size kept.
                        try
                        {
                            size = (Size) converter.ConvertFromString(str);
                        }
                        catch
                        {
                        }
                    }
                    return size;
                }
            }

            /// <summary>
            /// Unset or empty gives &lt;MyDocuments&gt;\&lt;company&gt;\&lt;product&gt;\Videos; the
            /// folder is not created.
            /// </summary>
            public string VideosPath
            {
                get
                {
                    string str = base.ReadValue("VideoStorePath", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(ShellFolder.GetFolderPath(ShellFolder.SpecialFolder.MyDocuments), string.Format(@"{0}\{1}\{2}", MyApp.CompanyName, MyApp.ProductName, "Videos"));
                    }
                    return str;
                }
                set
                {
                    this.WriteValue("VideoStorePath", value);
                }
            }

            /// <summary>
            /// Unset or empty gives &lt;MyDocuments&gt;\&lt;company&gt;\&lt;product&gt;\Music.
            /// </summary>
            public string AudioPath
            {
                get
                {
                    string str = base.ReadValue("AudioStorePath", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(ShellFolder.GetFolderPath(ShellFolder.SpecialFolder.MyDocuments), string.Format(@"{0}\{1}\{2}", MyApp.CompanyName, MyApp.ProductName, "Music"));
                    }
                    return str;
                }
                set
                {
                    this.WriteValue("AudioStorePath", value);
                }
            }

            /// <summary>
            /// Unset or empty gives &lt;MyDocuments&gt;\&lt;company&gt;\&lt;product&gt;\Apps.
            /// </summary>
            public string AppsPath
            {
                get
                {
                    string str = base.ReadValue("AppStorePath", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(ShellFolder.GetFolderPath(ShellFolder.SpecialFolder.MyDocuments), string.Format(@"{0}\{1}\{2}", MyApp.CompanyName, MyApp.ProductName, "Apps"));
                    }
                    return str;
                }
                set
                {
                    this.WriteValue("AppStorePath", value);
                }
            }

            public string ImagesPath
            {
                get
                {
                    // An empty or missing value means <documents>\<company>\<product>\Images.
                    string str = base.ReadValue("ImageStorePath", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(ShellFolder.GetFolderPath(ShellFolder.SpecialFolder.MyDocuments), string.Format(@"{0}\{1}\{2}", MyApp.CompanyName, MyApp.ProductName, DefaultImagesPath));
                    }
                    return str;
                }
                set
                {
                    this.WriteValue("ImageStorePath", value);
                }
            }

            public LibrarySection.StorePathClass StorePath
            {
                get
                {
                    return this.storePath;
                }
            }

            /// <summary>
            /// Struct that gives indexer syntax StorePath[type] over the library folders. A
            /// default-constructed instance holds no library, and its indexer throws
            /// NullReferenceException, so use the instance from LibrarySection.StorePath.
            /// </summary>
            public struct StorePathClass
            {
                private ZalrelinConfig.LibrarySection lib;

                public StorePathClass(ZalrelinConfig.LibrarySection lib)
                {
                    this.lib = lib;
                }

                public string this[ZALRELIN.Device.MediaType mediaType]
                {
                    get
                    {
                        // Audio, Video, Apps and Photo map to their library folders; every other
                        // media type falls through to the download folder of DownloadSection.
                        switch (mediaType)
                        {
                            case MediaType.Audio:
                                return this.lib.AudioPath;

                            case MediaType.Video:
                                return this.lib.VideosPath;

                            case MediaType.Apps:
                                return this.lib.AppsPath;

                            case MediaType.Photo:
                                return this.lib.ImagesPath;
                        }
                        return this.lib.Config.Download.DownloadPath;
                    }
                }
            }
        }

        /// <summary>
        /// Media conversion settings. Enum values are stored by name and parsed back, with text
        /// that fails to parse giving a fixed default; OutputDir and OutputResolution are derived
        /// from stored values.
        /// </summary>
        public class ConverterSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyDefaultVideoFormat = "DefaultVideoFormat";
            private const string KeyDefaultAudioFormat = "DefaultAudioFormat";
            private const string KeyResolution = "Resolution";
            private const string KeyOutputDir = "OutputDir";
            private const string KeyWriteLog = "WriteLog";
            private const string KeyVideoQuality = "VideoQuality";
            private const string KeyAutoConvert = "AutoConvert";
            private const string KeyMaxSimultaneousConverts = "MaxSimultaneousConverts";

            public ConverterSection(ZalrelinConfig config) : base(config, "Converter")
            {
            }

            /// <summary>
            /// &lt;MyAppDataPath&gt;/ConverterTemp, returned by OutputDir while no folder is
            /// stored; not created here.
            /// </summary>
            public string DefaultOutputDir
            {
                get
                {
                    string path = Path.Combine(ZalrelinConfig.MyAppDataPath, "ConverterTemp");
                    return path;
                }
            }

            /// <summary>
            /// Reads true when unset.
            /// </summary>
            public bool AutoConvert
            {
                get
                {
                    return this.ReadBool("AutoConvert", true);
                }
                set
                {
                    this.WriteBool("AutoConvert", value);
                }
            }

            public string DefaultVideoFormat
            {
                get
                {
                    return this.ReadValue("DefaultVideoFormat", "MP4");
                }
                set
                {
                    this.WriteValue("DefaultVideoFormat", value);
                }
            }

            public string DefaultAudioFormat
            {
                get
                {
                    return this.ReadValue("DefaultAudioFormat", "MP3");
                }
                set
                {
                    this.WriteValue("DefaultAudioFormat", value);
                }
            }

            /// <summary>
            /// Stored as the enum name. Enum.Parse is case-sensitive here, so normal in lower case
            /// fails and the catch returns Normal; a numeric string such as 7 parses without error
            /// even if no member has that value.
            /// </summary>
            public VideoQuality Quality
            {
                get
                {
                    string s = this.ReadValue("VideoQuality", "Normal");
                    try
                    {
                        return (VideoQuality)Enum.Parse(typeof(VideoQuality), s);
                    }
                    catch
                    {
                        return VideoQuality.Normal;
                    }
                }
                set
                {
                    // Writes value.ToString(), which is the member name for defined values and the
                    // digits for undefined ones.
                    this.WriteValue("VideoQuality", value.ToString());
                }
            }

            /// <summary>
            /// Same parsing rule as Quality, with Auto as the fallback.
            /// </summary>
            public VideoResolution Resolution
            {
                get
                {
                    string s = this.ReadValue("Resolution", "Auto");
                    try
                    {
                        return (VideoResolution)Enum.Parse(typeof(VideoResolution), s);
                    }
                    catch
                    {
                        return VideoResolution.Auto;
                    }
                }
                set
                {
                    this.WriteValue("Resolution", value.ToString());
                }
            }

            /// <summary>
            /// Auto and Keep both give Size.Empty; HVGA gives 480x320, WVGA 800x480, and every
            /// other value, including undefined numbers, 320x240. Each comparison reads and parses
            /// the stored setting again.
            /// </summary>
            public Size OutputResolution
            {
                get
                {
                    if (this.Resolution == VideoResolution.Auto)
                    {
                        return Size.Empty;
                    }
                    if (this.Resolution == VideoResolution.Keep)
                    {
                        return Size.Empty;
                    }
                    if (this.Resolution == VideoResolution.HVGA)
                    {
                        return new Size(480, 320);
                    }
                    if (this.Resolution == VideoResolution.WVGA)
                    {
                        return new Size(800, 480);
                    }
                    return new Size(320, 240);
                }
            }

            /// <summary>
            /// True when no OutputDir is stored or it is empty, which is exactly when OutputDir
            /// returns DefaultOutputDir.
            /// </summary>
            public bool IsDefaultOutputDir
            {
                get
                {
                    string text = this.ReadValue("OutputDir", string.Empty);
                    return string.IsNullOrEmpty(text);
                }
            }

            public string OutputDir
            {
                get
                {
                    string text = this.ReadValue("OutputDir", string.Empty);
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                    return this.DefaultOutputDir;
                }
                set
                {
                    this.WriteValue("OutputDir", value);
                }
            }

            public bool WriteLog
            {
                get
                {
                    return this.ReadBool("WriteLog", false);
                }
                set
                {
                    this.WriteBool("WriteLog", value);
                }
            }

            /// <summary>
            /// Fastest allows one task per logical processor, for example 8 on a machine reporting
            /// eight processors; every other setting allows 1.
            /// </summary>
            public int MaxSimultaneousTasks
            {
                get
                {
                    if (this.MaxSimultaneousConverts == MaxSimultaneousConverts.Fastest)
                    {
                        return Environment.ProcessorCount;
                    }
                    return 1;
                }
            }

            /// <summary>
            /// Stored as the enum's integer, default 1; the cast accepts any integer, and any value
            /// other than Fastest gives one task.
            /// </summary>
            public MaxSimultaneousConverts MaxSimultaneousConverts
            {
                get
                {
                    return (MaxSimultaneousConverts)this.ReadInt("MaxSimultaneousConverts", 1);
                }
                set
                {
                    this.WriteInt("MaxSimultaneousConverts", (int)value);
                }
            }
        }

        /// <summary>
        /// Task persistence and transfer flags, kept in the Taskmanagement group with a lower-case
        /// m.
        /// </summary>
        public class TaskSection : ZalrelinConfig.ConfigSection
        {
            private const string KeyAutoTransferTask = "AutoTransfer";
            private const string KeyTaskPersistentPath = "TaskPersistentPath";
            private const string KeyQuitTaskDontAskAgain = "QuitTaskDontAskAgain";

            public TaskSection(ZalrelinConfig config) : base(config, "Taskmanagement")
            {
            }

            /// <summary>
            /// Reads true when unset.
            /// </summary>
            public bool AutoTransferTask
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "AutoTransfer", true);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "AutoTransfer", value);
                }
            }

            /// <summary>
            /// Stored path, else TaskPersistent.dat in the shared AppConfig's ConfigDir rather than
            /// this section's owner; AppConfig must be set, or the default path throws
            /// NullReferenceException.
            /// </summary>
            public string TaskPersistentPath
            {
                get
                {
                    string str = base.Config.ReadValue(base.Section, "TaskPersistentPath", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Path.Combine(ZalrelinConfig.AppConfig.ConfigDir, "TaskPersistent.dat");
                    }
                    return str;
                }
                set
                {
                    base.Config.WriteValue(base.Section, "TaskPersistentPath", value);
                }
            }

            /// <summary>
            /// Reads false when unset.
            /// </summary>
            public bool QuitTaskDontAskAgain
            {
                get
                {
                    return this.ReadBool("QuitTaskDontAskAgain", false);
                }
                set
                {
                    this.WriteBool("QuitTaskDontAskAgain", value);
                }
            }
        }

        /// <summary>
        /// Notification switches, one boolean key each, all reading true until turned off.
        /// </summary>
        public class NotificationSection : ZalrelinConfig.ConfigSection
        {
            private string KeyAutoStartService;
            private string KeyUSBInsert;
            private string KeyLowBattery;
            private string KeyFullBattery;
            private string KeySMS;
            private string KeySMSPreview;
            private string KeyCallIn;

            public NotificationSection(ZalrelinConfig config) : base(config, "Notification")
            {
                this.KeyAutoStartService = "AutoStartService";
                this.KeyUSBInsert = "USBInsert";
                this.KeyLowBattery = "LowBattery";
                this.KeyFullBattery = "FullBattery";
                this.KeySMS = "SMS";
                this.KeySMSPreview = "SMSPreview";
                this.KeyCallIn = "CallIn";
            }

            public bool AutoStartService
            {
                get
                {
                    return base.ReadBool(this.KeyAutoStartService, true);
                }
                set
                {
                    base.WriteBool(this.KeyAutoStartService, value);
                }
            }

            public bool USBInsert
            {
                get
                {
                    return base.ReadBool(this.KeyUSBInsert, true);
                }
                set
                {
                    base.WriteBool(this.KeyUSBInsert, value);
                }
            }

            public bool LowBattery
            {
                get
                {
                    return base.ReadBool(this.KeyLowBattery, true);
                }
                set
                {
                    base.WriteBool(this.KeyLowBattery, value);
                }
            }

            public bool FullBattery
            {
                get
                {
                    return base.ReadBool(this.KeyFullBattery, true);
                }
                set
                {
                    base.WriteBool(this.KeyFullBattery, value);
                }
            }

            public bool CallIn
            {
                get
                {
                    return base.ReadBool(this.KeyCallIn, true);
                }
                set
                {
                    base.WriteBool(this.KeyCallIn, value);
                }
            }

            public bool SMS
            {
                get
                {
                    return base.ReadBool(this.KeySMS, true);
                }
                set
                {
                    base.WriteBool(this.KeySMS, value);
                }
            }

            public bool SMSPreview
            {
                get
                {
                    return base.ReadBool(this.KeySMSPreview, true);
                }
                set
                {
                    base.WriteBool(this.KeySMSPreview, value);
                }
            }
        }

        /// <summary>
        /// Last transfer time and a record of which device pairs have already transferred.
        /// </summary>
        public class PhoneTransferSection : ZalrelinConfig.ConfigSection
        {
            private string LastPhoneTransferTimekey;

            public PhoneTransferSection(ZalrelinConfig config) : base(config, "PhoneTransfer")
            {
                this.LastPhoneTransferTimekey = "LastPhoneTransferTime";
            }

            /// <summary>
            /// Reads the current time when unset. Written as fixed-pattern text with seconds, so
            /// sub-second parts are lost.
            /// </summary>
            public DateTime LastPhoneTransferTime
            {
                get
                {
                    return this.ReadDateTime(this.LastPhoneTransferTimekey, DateTime.Now);
                }
                set
                {
                    this.WriteValue(this.LastPhoneTransferTimekey, value.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }

            /// <summary>
            /// Records the pair under one key made of the first id, an underscore and the second
            /// id; for example A1 and B2 write A1_B2 = true. The order is not normalised;
            /// IsPhoneTransfered checks both orders instead.
            /// </summary>
            public void SaveTransferedHistory(string phone1PSN, string phone2PSN)
            {
                this.WriteBool(phone1PSN + "_" + phone2PSN, true);
            }

            /// <summary>
            /// True if either ordering was saved, so (B2, A1) finds a record saved as (A1, B2). Ids
            /// containing underscores can map different pairs to one key: (A_B, C) and (A, B_C)
            /// both use A_B_C.
            /// </summary>
            public bool IsPhoneTransfered(string phone1PSN, string phone2PSN)
            {
                return (this.ReadBool(phone1PSN + "_" + phone2PSN, false) || this.ReadBool(phone2PSN + "_" + phone1PSN, false));
            }
        }

        /// <summary>
        /// Name-to-URL list of resource sites, one key per site name. A dictionary snapshot is
        /// loaded at construction; AddSite and EditSite reload it first, but AddSite and DeleteSite
        /// change only the file, so Sites can be out of date until the next reload.
        /// </summary>
        public class ResSitesSection : ZalrelinConfig.ConfigSection
        {
            private Dictionary<string, string> sites;

            public ResSitesSection(ZalrelinConfig config) : base(config, "ResSites")
            {
                this.LoadSites();
            }

            /// <summary>
            /// Refuses duplicates: returns false and writes nothing when the name is already a key,
            /// otherwise writes the entry and returns true.
            /// </summary>
            public bool AddSite(string siteName, string siteUrl)
            {
                this.LoadSites();
                bool exists = this.sites.ContainsKey(siteName);
                if (!exists)
                {
                    this.WriteValue(siteName, siteUrl);
                }
                return !exists;
            }

            /// <summary>
            /// Deletes the key from the file only; the cached dictionary keeps the old entry.
            /// </summary>
            public void DeleteSite(string siteName)
            {
                this.DeleteKey(siteName);
            }

            /// <summary>
            /// Rebuilds the whole list in its original order with the old entry replaced, then
            /// writes it back. Example: with a=1 and b=2, EditSite(a, c, 9) saves c=9, b=2, while
            /// EditSite(a, b, 9) returns false and saves nothing because b exists. If oldSiteName
            /// is not present, the list is written back unchanged and true is returned.
            /// </summary>
            public bool EditSite(string oldSiteName, string newSiteName, string siteUrl)
            {
                this.LoadSites();
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> pair in this.sites)
                {
                    if (pair.Key == oldSiteName)
                    {
                        if (newSiteName == oldSiteName)
                        {
                            dictionary.Add(newSiteName, siteUrl);
                            continue;
                        }
                        // Checks the set as it was before the edit, so renaming onto any existing
                        // name other than itself is rejected.
                        if (!this.sites.ContainsKey(newSiteName))
                        {
                            dictionary.Add(newSiteName, siteUrl);
                            continue;
                        }
                        return false;
                    }
                    dictionary.Add(pair.Key, pair.Value);
                }
                // The cache is replaced before saving, so it matches what was just written.
                this.sites = dictionary;
                this.SaveSites();
                return true;
            }

            /// <summary>
            /// Replaces the snapshot with a fresh read of the whole group.
            /// </summary>
            private void LoadSites()
            {
                this.sites = base.Config.ReadSection(base.Section);
            }

            private void SaveSites()
            {
                base.Config.WriteSectionItems(base.Section, this.sites);
            }

            /// <summary>
            /// Returns the cached snapshot, loading only if none exists. The same dictionary object
            /// is handed out each time, and this property never writes changes made to it back to
            /// the file.
            /// </summary>
            public Dictionary<string, string> Sites
            {
                get
                {
                    if (this.sites == null)
                    {
                        this.LoadSites();
                    }
                    return this.sites;
                }
            }

            /// <summary>
            /// Reads URLs straight from the file on every call, so unlike Sites it reflects AddSite
            /// and DeleteSite immediately.
            /// </summary>
            public string[] SitesUrl
            {
                get
                {
                    return base.Config.ReadSectionValues(base.Section);
                }
            }
        }

        /// <summary>
        /// Append-only history of URLs keyed by increasing integers. The next key is tracked in
        /// memory by this instance, and existing keys are scanned only once, on the first AddSite.
        /// </summary>
        public class ResSiteHistorySection : ZalrelinConfig.ConfigSection
        {
            /// <summary>
            /// -1 means the keys have not been scanned yet.
            /// </summary>
            private int maxKeyId;

            public ResSiteHistorySection(ZalrelinConfig config) : base(config, "ResSiteHistory")
            {
                this.maxKeyId = -1;
            }

            /// <summary>
            /// Scans on first use, then increments and writes. Example: existing keys 0, 3 and x
            /// give a maximum of 3, so the next URL is stored under 4; with no numeric keys the
            /// maximum becomes 0 and the first URL goes under 1. The same URL can be added many
            /// times under different keys.
            /// </summary>
            public void AddSite(string siteUrl)
            {
                if (this.maxKeyId < 0)
                {
                    this.InitMaxKeyId();
                }
                this.maxKeyId++;
                this.WriteValue(this.maxKeyId.ToString(), siteUrl);
            }

            /// <summary>
            /// Finds the key holding this URL through a value-to-name map of the group and deletes
            /// it; an unknown URL does nothing. With duplicate URLs only the key the map returns is
            /// removed, and the counter is not lowered, so numbers are not reused by this instance.
            /// </summary>
            public void DeleteSite(string url)
            {
                Dictionary<string, string> dictionary = base.Config.ReadSectionFlipNameValue(base.Section);
                string str = null;
                if (dictionary.TryGetValue(url, out str))
                {
                    this.DeleteKey(str);
                }
            }

            private string[] LoadSiteHistory()
            {
                return base.Config.ReadSectionValues(base.Section);
            }

            /// <summary>
            /// Takes the largest non-negative integer key; non-numeric keys fail TryParse and
            /// negative numbers never exceed -1, so both are ignored.
            /// </summary>
            private int InitMaxKeyId()
            {
                string[] strArray = base.Config.ReadSectionNames(base.Section);
                foreach (string str in strArray)
                {
                    int keyId;
                    if (int.TryParse(str, out keyId) && keyId > this.maxKeyId)
                    {
                        this.maxKeyId = keyId;
                    }
                }
                // Leaves the counter at 0 or more, so AddSite never scans again for this instance.
                if (this.maxKeyId < 0)
                {
                    this.maxKeyId = 0;
                }
                return this.maxKeyId;
            }

            /// <summary>
            /// Reads the stored URLs afresh on each access.
            /// </summary>
            public string[] SiteHistory
            {
                get
                {
                    return this.LoadSiteHistory();
                }
            }
        }

        /// <summary>
        /// Device-id-to-account map with the same load, add and rename logic as ResSitesSection:
        /// AddDevice refuses an existing id, EditDevice rebuilds and saves the whole group in
        /// order, and the cached dictionary changes only through Load and EditDevice.
        /// </summary>
        public class DeviceIdHistorySection : ZalrelinConfig.ConfigSection
        {
            private Dictionary<string, string> ids;

            public DeviceIdHistorySection(ZalrelinConfig config) : base(config, "DeviceIdHistory")
            {
                // This section is not created by ZalrelinConfig. Whoever creates it owns the
                // instance.
                this.Load();
            }

            public bool AddDevice(string deviceId, string account)
            {
                this.Load();
                bool exists = this.ids.ContainsKey(deviceId);
                if (!exists)
                {
                    base.WriteValue(deviceId, account);
                }
                return !exists;
            }

            /// <summary>
            /// Deletes the key equal to the argument; keys are the device ids written by AddDevice.
            /// The cached dictionary is left as it was.
            /// </summary>
            public void DeleteDevice(string account)
            {
                base.DeleteKey(account);
            }

            /// <summary>
            /// Example: with d1=x, EditDevice(d1, d2, y) saves d2=y; if d2 already exists the call
            /// returns false and nothing changes. An id not present rewrites the group unchanged
            /// and returns true.
            /// </summary>
            public bool EditDevice(string oldDeviceId, string newDeviceId, string account)
            {
                this.Load();
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> pair in this.ids)
                {
                    if (pair.Key == oldDeviceId)
                    {
                        if (newDeviceId == oldDeviceId)
                        {
                            dictionary.Add(newDeviceId, account);
                            continue;
                        }
                        if (!this.ids.ContainsKey(newDeviceId))
                        {
                            dictionary.Add(newDeviceId, account);
                            continue;
                        }
                        return false;
                    }
                    dictionary.Add(pair.Key, pair.Value);
                }
                this.ids = dictionary;
                this.Save();
                return true;
            }

            private void Load()
            {
                this.ids = base.Config.ReadSection(base.Section);
            }

            private void Save()
            {
                base.Config.WriteSectionItems(base.Section, this.ids);
            }

            public Dictionary<string, string> Devices
            {
                get
                {
                    if (this.ids == null)
                    {
                        this.Load();
                    }
                    return this.ids;
                }
            }

            /// <summary>
            /// Accounts read directly from the file, one per stored device id.
            /// </summary>
            public string[] DeviceAccounts
            {
                get
                {
                    return base.Config.ReadSectionValues(base.Section);
                }
            }
        }

        /// <summary>
        /// Plain string map keyed by serial number; GetSerialNumber returns the stored value or an
        /// empty string when none exists.
        /// </summary>
        public class DevicePSNListSection : ZalrelinConfig.ConfigSection
        {
            public DevicePSNListSection(ZalrelinConfig config) : base(config, "DevicePSNList")
            {
            }

            public string GetSerialNumber(string serialNumber)
            {
                return base.ReadValue(serialNumber, string.Empty);
            }

            public void SetSerialNumber(string serialNumber, string serialNumberValue)
            {
                base.WriteValue(serialNumber, serialNumberValue);
            }
        }

        /// <summary>
        /// Same key-value shape as DevicePSNListSection but in its own group, so one serial can
        /// hold a different value in each group.
        /// </summary>
        public class DevConnectFailSection : ZalrelinConfig.ConfigSection
        {
            public DevConnectFailSection(ZalrelinConfig config) : base(config, "DevConnectFail")
            {
            }

            public string GetSerialNumber(string serialNumber)
            {
                return base.ReadValue(serialNumber, string.Empty);
            }

            public void SetSerialNumber(string serialNumber, string serialNumberValue)
            {
                base.WriteValue(serialNumber, serialNumberValue);
            }
        }

        /// <summary>
        /// Same shape again in the DevConnectSucess group, independent of the failure group.
        /// </summary>
        public class DevConnectSucessSection : ZalrelinConfig.ConfigSection
        {
            public DevConnectSucessSection(ZalrelinConfig config) : base(config, "DevConnectSucess")
            {
            }

            public string GetSerialNumber(string serialNumber)
            {
                return base.ReadValue(serialNumber, string.Empty);
            }

            public void SetSerialNumber(string serialNumber, string serialNumberValue)
            {
                base.WriteValue(serialNumber, serialNumberValue);
            }
        }

        /// <summary>
        /// Two independent flags, both false until set; the key of the first is spelled with a
        /// lower-case t, which must be kept to read existing files.
        /// </summary>
        public class UserDataCollectSection : ZalrelinConfig.ConfigSection
        {
            private const string BeforeCopyToiTunes = "BeforeCopytoiTunes";
            private const string AfterCopyToiTunes = "AfterCopyToiTunes";

            public UserDataCollectSection(ZalrelinConfig config) : base(config, "UserDataCollection")
            {
            }

            public bool IsBeforeCopyToiTunes
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "BeforeCopytoiTunes", false);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "BeforeCopytoiTunes", value);
                }
            }

            public bool IsAfterCopyToiTunes
            {
                get
                {
                    return base.Config.ReadBool(base.Section, "AfterCopyToiTunes", false);
                }
                set
                {
                    base.Config.WriteBool(base.Section, "AfterCopyToiTunes", value);
                }
            }
        }
    }
}
