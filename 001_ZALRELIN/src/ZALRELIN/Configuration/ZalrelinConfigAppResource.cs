/*
 * Exposes the System section of an XML configuration file as typed properties. The constructor
 * loads the file through the base class and creates one SystemSectionEx bound to the new instance.
 * Each section object forwards its reads to that instance under its own section name, so
 * properties read the loaded document on every access instead of caching values.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Configuration
{
    public class ZalrelinConfigAppResource : IniConfigEx
    {
        /// <summary>
        /// Binds a section name to a configuration object so that subclasses can read keys by name
        /// alone; a key that is absent or empty yields the given default.
        /// </summary>
        public class ConfigSectionEx
        {
            private ZalrelinConfigAppResource config;
            private String section;

            public ConfigSectionEx(ZalrelinConfigAppResource config, String section)
            {
                this.config = config;
                this.section = section;
            }
            protected String ReadValue(String key, String defaultValue)
            {
                return config.ReadValue(section, key, defaultValue);
            }
            protected bool ReadBool(String key, bool defaultValue)
            {
                return config.ReadBool(section, key, defaultValue);
            }
            protected Int32 ReadInt(String key, int defaultValue)
            {
                return config.ReadInt(section, key, defaultValue);
            }
            public String Section
            {
                get
                {
                    return section;
                }
            }
            public ZalrelinConfigAppResource Config
            {
                get { return config; }
            }
        }

        /// <summary>
        /// Reads the fixed System section; each property returns an empty string when its key is
        /// missing or empty.
        /// </summary>
        public class SystemSectionEx : ConfigSectionEx
        {
            public SystemSectionEx(ZalrelinConfigAppResource config, Int32 defalutProductId
                , string productShortName, string productFullName)
                : base(config, "System")
            {
            }
             const String KeyBusinesslimitDeviceEmail = "BusinesslimitDeviceEmail";
            public String BusinesslimitDeviceEmail
            {
                get
                {
                    return ReadValue(KeyBusinesslimitDeviceEmail, String.Empty);
                }
            }
             const String KeyBusinesslimitDeviceNum = "BusinesslimitDeviceNum";
            public String BusinesslimitDeviceNum
            {
                get
                {
                    return ReadValue(KeyBusinesslimitDeviceNum, String.Empty);
                }
            }
        }
        public static ZalrelinConfigAppResource AppConfigAppResource;
        private SystemSectionEx systemSectionEx;

        public ZalrelinConfigAppResource(String FileName, MobilePlatformID defaultPlatform, 
            int productId, string productShortName, string productFullName)
            : base(FileName)
        {
            // The base constructor has already loaded the file, so the section is created against
            // a ready document.
            systemSectionEx = new SystemSectionEx(this, productId, productShortName, productFullName);
        }

        public SystemSectionEx System
        {
            get { return systemSectionEx; }
        }
    }
}
