/*
 * Gives typed access to one INI-style user data file through IniConfig by splitting it into fixed,
 * named sections. The constructor builds one ConfigSection subclass per section, each holding the
 * shared UserDataConfig and its section name. Every read or write a section makes is forwarded to
 * the owning config with that section name added. Several sections act as sets of device serial
 * numbers, storing each number as both key and value and testing membership with a non-empty read.
 * The rest expose scalar settings whose getters fall back to a default when the key is absent.
 */
using System;
using System.IO;

namespace ZALRELIN.Configuration
{
    public class UserDataConfig : IniConfig
    {

        /// <summary>
        /// Static, so each of these values is one per process, shared by every UserDataConfig
        /// instance and separate from the file contents.
        /// </summary>
        public static int CleanFunctionStatus = 0;
        public static UserDataConfig DataCollectConfig = null;
        public static bool IsRight = false;

        /// <summary>
        /// base(filename) runs before the body, so the underlying file binding exists before any
        /// section is attached. Most sections only keep a reference and a section name.
        /// CommonSection is the exception: its constructor creates the default photo folder, so
        /// constructing a UserDataConfig can create a directory.
        /// </summary>
        public UserDataConfig(string filename)
            : base(filename)
        {
            wipedDevicesSection = new WipedDevicePsnListSection(this);
            localEmailSection = new LocalGuidSection(this);
            regeditSection = new RegisterSection(this);
            deviceWhiteList = new WhiteListSection(this);
            cleanSection = new RubbishCleanSection(this);
            screenLockDevice = new ScreenLockDeviceSection(this);
            connectSucceedDevice = new ConnectSucceedDeviceSection(this);
            commonSection = new CommonSection(this);
        }

        /// <summary>
        /// Each section object is created once in the constructor, and its property returns that
        /// same instance, so all callers share it.
        /// </summary>
        WipedDevicePsnListSection wipedDevicesSection;

        public WipedDevicePsnListSection WipedDevicesSection
        {
            get
            {
                return wipedDevicesSection;
            }
        }

        LocalGuidSection localEmailSection;

        public LocalGuidSection LocalEmailSection
        {
            get
            {
                return localEmailSection;
            }
        }

        RegisterSection regeditSection;

        public RegisterSection RegeditSection
        {
            get
            {
                return regeditSection;
            }
        }

        WhiteListSection deviceWhiteList;

        public WhiteListSection DeviceWhiteList
        {
            get
            {
                return deviceWhiteList;
            }
        }

        RubbishCleanSection cleanSection;

        public RubbishCleanSection CleanSection
        {
            get
            {
                return cleanSection;
            }
        }

        ConnectSucceedDeviceSection connectSucceedDevice;

        public ConnectSucceedDeviceSection ConnectSucceedDevice
        {
            get
            {
                return connectSucceedDevice;
            }
        }

        ScreenLockDeviceSection screenLockDevice;

        public ScreenLockDeviceSection ScreenLockDevice
        {
            get
            {
                return screenLockDevice;
            }
        }

        CommonSection commonSection;

        public CommonSection DefaultSection
        {
            get
            {
                return this.commonSection;
            }
        }

        /// <summary>
        /// Base for every section: it binds a section name to the owning config so subclasses pass
        /// only keys. The section string is the name written to the file, so renaming it in a
        /// subclass constructor would make keys saved earlier unreachable.
        /// </summary>
        public class ConfigSection
        {
            private UserDataConfig config;
            private string section;
            public ConfigSection(UserDataConfig config, string section)
            {
                this.config = config;
                this.section = section;
            }

            /// <summary>
            /// Each helper passes this.section as the first argument to the matching UserDataConfig
            /// method. Parsing, defaults for absent keys and persistence happen there, not here.
            /// </summary>
            protected string ReadValue(string key, string defaultValue)
            {
                return this.config.ReadValue(this.section, key, defaultValue);
            }
            protected void WriteValue(string key, string value)
            {
                this.config.WriteValue(this.section, key, value);
            }
            protected bool ReadBool(string key, bool defaultValue)
            {
                return this.config.ReadBool(this.section, key, defaultValue);
            }
            protected void WriteBool(string key, bool value)
            {
                this.config.WriteBool(this.section, key, value);
            }
            protected void DeleteKey(string key)
            {
                this.config.DeleteKey(this.section, key);
            }
            protected DateTime ReadDateTime(string key, DateTime defaultValue)
            {
                return this.config.ReadDateTime(this.section, key, defaultValue);
            }
            protected void WriteDateTime(string key, DateTime value)
            {
                this.config.WriteDateTime(this.section, key, value);
            }
            protected float ReadFloat(string key, float defaultValue)
            {
                return this.config.ReadFloat(this.section, key, defaultValue);
            }
            protected void WriteFloat(string key, float value)
            {
                this.config.WriteFloat(this.section, key, value);
            }
            protected int ReadInt(string key, int defaultValue)
            {
                return this.config.ReadInt(this.section, key, defaultValue);
            }
            protected void WriteInt(string key, int value)
            {
                this.config.WriteInt(this.section, key, value);
            }
        }

        /// <summary>
        /// 已擦除设备序列号文件段
        /// </summary>
        public class WipedDevicePsnListSection : ConfigSection
        {
            /// <summary>
            /// Serial numbers are stored with the serial as both key and value. GetSerialNumber
            /// returns the serial for a recorded device and an empty string otherwise, so
            /// membership is tested with an emptiness check.
            /// </summary>
            public WipedDevicePsnListSection(UserDataConfig config)
                : base(config, "WipedDevicePsnListSection")
            { }

            public string GetSerialNumber(string serialNumber)
            {
                return ReadValue(serialNumber, "");
            }

            /// <summary>
            /// Writing the same serial twice overwrites one key, so the set never holds duplicates.
            /// </summary>
            public void SetSerialNumber(string serialNumber)
            {
                WriteValue(serialNumber, serialNumber);
            }
        }

        /// <summary>
        /// 维修设备白名单文件段
        /// </summary>
        public class WhiteListSection : ConfigSection
        {
            public WhiteListSection(UserDataConfig config)
                : base(config, "WhiteListSection")
            { }

            public string GetDevPSN(string serialNumber)
            {
                return ReadValue(serialNumber, "");
            }

            /// <summary>
            /// 记录设备名
            /// </summary>
            public void RecordDevName(string serialNumber)
            {
                WriteValue(serialNumber, serialNumber);
            }

            /// <summary>
            /// 从设备白名单中移除
            /// </summary>
            public void RemoveFromWhiteList(string serialNumber)
            {
                // Checks presence first, so DeleteKey is only called for a serial that is
                // currently listed; an absent serial leaves the file untouched.
                if (string.IsNullOrEmpty(GetDevPSN(serialNumber)) == false)
                {
                    this.DeleteKey(serialNumber);
                }
            }

        }

        /// <summary>
        /// 保存本地电子邮箱地址段
        /// </summary>
        public class LocalGuidSection : ConfigSection
        {
            /// <summary>
            /// These key strings, not the property names, identify the stored values; EmailValue is
            /// a key name despite its wording.
            /// </summary>
            const string EmailKey = "IsEmailKey";
            const string EmailValue = "EmailValue";

            public LocalGuidSection(UserDataConfig config)
                : base(config, "LocalEmailSection")
            { }

            public bool IsEmail
            {
                get
                {
                    // An absent key reads as true, so a fresh file treats IsEmail as enabled until
                    // false is written.
                    return ReadBool(EmailKey, true);
                }
                set
                {
                    WriteBool(EmailKey, value);
                }
            }

            public string Email
            {
                get
                {
                    return ReadValue(EmailValue, string.Empty);
                }
                set
                {
                    WriteValue(EmailValue, value);
                }

            }
        }

        /// <summary>
        /// 保存注册文件段，用来记录授权码
        /// </summary>
        public class RegisterSection : ConfigSection
        {
            const string CodeKey = "Code";

            public RegisterSection(UserDataConfig config)
                : base(config, "RegisterSection")
            { }

            public string Code
            {
                get
                {
                    return ReadValue(CodeKey, string.Empty);
                }
                set
                {
                    WriteValue(CodeKey, value);
                }
            }

        }


        /// <summary>
        /// 保存清理中转站文件信息的文件段
        /// </summary>
        public class RubbishCleanSection : ConfigSection
        {
            private const string LastUseTime = "LastUseTime";
            private const string WipedStorageKey = "WipedStorage";

            public RubbishCleanSection(UserDataConfig config)
                : base(config, "RubbishCleanSection")
            { }

            public DateTime LastUsedTime
            {
                get
                {
                    // DateTime.MinValue comes back when nothing was stored, which lets callers
                    // tell a missing time from a recorded timestamp.
                    return ReadDateTime(LastUseTime, DateTime.MinValue);
                }
                set
                {
                    WriteDateTime(LastUseTime, value);
                }
            }

            public float WipedStorage
            {
                get
                {
                    // Reads as 0 when the key is absent.
                    return ReadFloat(WipedStorageKey, 0);
                }
                set
                {
                    WriteFloat(WipedStorageKey, value);
                }
            }

        }

        public class ScreenLockDeviceSection : ConfigSection
        {
            public ScreenLockDeviceSection(UserDataConfig config)
                : base(config, "ScreenLockDeviceSection")
            { }

            /// <summary>
            /// True when the serial has no stored entry or an empty one. SetSerialNumber writes the
            /// serial as its own value, so a later NotExists call for it returns false.
            /// </summary>
            public bool NotExists(string serialNumber)
            {
                return string.IsNullOrEmpty(this.ReadValue(serialNumber, string.Empty));
            }

            public void SetSerialNumber(string serialNumber)
            {
                this.WriteValue(serialNumber, serialNumber);
            }
        }

        public class ConnectSucceedDeviceSection : ConfigSection
        {
            public ConnectSucceedDeviceSection(UserDataConfig config)
                : base(config, "ConnectSucceedDeviceSection")
            { }

            /// <summary>
            /// Same membership scheme as ScreenLockDeviceSection but in its own file section, so a
            /// serial can be present in one and absent in the other.
            /// </summary>
            public bool NotExists(string serialNumber)
            {
                return string.IsNullOrEmpty(this.ReadValue(serialNumber, string.Empty));
            }

            public void SetSerialNumber(string serialNumber)
            {
                this.WriteValue(serialNumber, serialNumber);
            }
        }

        public class CommonSection : ConfigSection
        {
            /// <summary>
            /// Default folder computed per instance. It is only a fallback: a stored PhotoPath
            /// value wins when present.
            /// </summary>
            private string photoPath;
            private const string PhotoPathKey = "PhotoPath";
            /// <summary>
            /// Stored key names differ from property names (CompressRS for CompressSpace,
            /// AppReleaseSpace for AppUninstallSpace); changing these constants would orphan values
            /// already saved.
            /// </summary>
            private const string CompressSpaceKey = "CompressRS";
            private const string ShowSampleFormKey = "ShowSampleForm";
            private const string ShowSampleFormTimesKey = "ShowSampleFormTimes";
            private const string AppUnsintallSpaceKey = "AppReleaseSpace";
            private const int ShowSampleFormDefaultTimesValue = 3;
            private const string ShowThirtyDaysTipKey = "Show30DaysTip";

            public CommonSection(UserDataConfig config)
                : base(config, "CommonSection")
            {
                // Default folder under the user's Documents: DaldaLor\Photos\iAppSmart Backup,
                // built in three Path.Combine steps.
                photoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DaldaLor");
                photoPath = Path.Combine(photoPath, "Photos");
                this.photoPath = Path.Combine(photoPath, "iAppSmart Backup");
                // Any exception from Directory.Exists or CreateDirectory is swallowed, so
                // construction does not fail on this step, and photoPath may name a folder that
                // does not exist.
                try
                {
                    if (!Directory.Exists(this.photoPath))
                    {
                        Directory.CreateDirectory(this.photoPath);
                    }
                }
                catch { }
            }

            public string PhotoBackupPath
            {
                get
                {
                    // For example, with no PhotoPath key the result is
                    // <Documents>\DaldaLor\Photos\iAppSmart Backup. Once a path is written, that
                    // value is returned instead.
                    return ReadValue(PhotoPathKey, photoPath);
                }
                set
                {
                    // Only records the string; unlike the constructor's default, it neither
                    // creates nor checks the folder.
                    WriteValue(PhotoPathKey, value);
                }
            }

            /// <summary>
            /// 压缩文件后腾出来的空间大小
            /// </summary>
            public float CompressSpace
            {
                get
                {
                    return ReadFloat(CompressSpaceKey, 0);
                }
                set
                {
                    WriteFloat(CompressSpaceKey, value);
                }
            }

            /// <summary>
            /// 是否自动显示示例表格页面
            /// </summary>
            public bool IsShowSampleForm
            {
                get
                {
                    return ReadBool(ShowSampleFormKey, true);
                }
                set
                {
                    WriteBool(ShowSampleFormKey, value);
                }
            }

            /// <summary>
            /// 显示示例表格的次数，默认为3
            /// </summary>
            public int ShowSampleFormTimes
            {
                get
                {
                    // The setter writes its value without a range check, so zero or negative
                    // counts are stored as they are.
                    return ReadInt(ShowSampleFormTimesKey, ShowSampleFormDefaultTimesValue);
                }
                set
                {
                    WriteInt(ShowSampleFormTimesKey, value);
                }

            }

            /// <summary>
            /// 卸载App后清理出来的空间
            /// </summary>
            public float AppUninstallSpace
            {
                get
                {
                    return ReadFloat(AppUnsintallSpaceKey, 0);
                }
                set
                {
                    WriteFloat(AppUnsintallSpaceKey, value);
                }
            }

            /// <summary>
            /// 是否需要显示已手机重启过30天的提示
            /// </summary>
            public bool IsShowThirtyDaysTip
            {
                get
                {
                    // Defaults to true when unset, so the tip counts as pending until false is
                    // written.
                    return ReadBool(ShowThirtyDaysTipKey, true);
                }
                set
                {
                    WriteBool(ShowThirtyDaysTipKey, value);
                }
            }
        }

    }
}
