/*
 * Loads a customization XML file through native WSUtilities.dll calls, then exposes per-language
 * string and boolean settings as static properties. Init loads the file and sets the current
 * language, and on success LoadDefaultInfosInno reads every setting into a static field using
 * StringInfo and BoolInfo. Both readers query the native side with m_currentLang's enum name as
 * the language key. Setting LanguageCode to a different value repeats that load, so all cached
 * values follow the current language. Until a successful load, the fields keep their initializers:
 * empty strings, true flags, CustomizeType.None and CBSJumpType.Jump.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Syromex.CBS
{
    public class CustomizeClient
    {
        #region private constant
        /// <summary>
        /// Character capacity of the buffer StringInfo allocates, also passed to the native reader
        /// as the value size.
        /// </summary>
        private const int MAX_URL_LEN = 1024;
        /// <summary>
        /// Character capacity of the single buffer GetSupportLang reuses for every enumerated
        /// language name.
        /// </summary>
        private const int MAX_SETTING_LEN = 128;
        #endregion

        #region -----Dllimport functions-----
        /// <summary>
        /// Must succeed before the readers below return configured values; Init calls it first and
        /// only loads settings when it returns true.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool LoadCustomizeXMLFileW([MarshalAs(UnmanagedType.LPTStr)]string fileName);
        /// <summary>
        /// StringInfo passes string.Empty with size 0 for the type pair and reads only the value
        /// buffer.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool ReadCustomizeInfoW([MarshalAs(UnmanagedType.LPTStr)]string name,  [MarshalAs(UnmanagedType.LPTStr)] string language,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder value, long valueSize, [MarshalAs(UnmanagedType.LPTStr)] string type, long typeSize);
        /// <summary>
        /// BoolInfo calls this directly on every request, so boolean reads are not cached unless
        /// LoadDefaultInfosInno stores them.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool ReadCustomizeBoolInfoW([MarshalAs(UnmanagedType.LPTStr)]string name, [MarshalAs(UnmanagedType.LPTStr)]string language);
        #endregion
        
        //Themes一些DLL导出函数。
        #region ------themes dllimport------
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CustomizeNameEnumeratorW(int entorType, [MarshalAs(UnmanagedType.LPTStr)]string valueType, [MarshalAs(UnmanagedType.LPTStr)]string language);
        /// <summary>
        /// GetSupportLang calls this repeatedly with one buffer and stops at the first false
        /// return.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumerateCustomizeNameW(IntPtr enumerator, [MarshalAs(UnmanagedType.LPTStr)]StringBuilder value, long valueSize);
        /// <summary>
        /// Called once after enumeration ends to release the handle from CustomizeNameEnumeratorW.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern void ReleaseCustomizeNameEnumerator(IntPtr enumerator);
        #endregion

        //Themes一些枚举值定义
        #region ---Themes enumdefinition---------
        /// <summary>
        /// Customize xml配置文件中的languages标签的使用方式:
        /// LanguageName:只返回languages标签的各项名称;
        /// SettingName:返回各个语言项中包含的所有设定值;
        /// URLName:返回各个语言项中包含的URL值。
        /// </summary>
        private enum NameEnumertorType
        {
            /// <summary>
            /// The enum is cast to int for CustomizeNameEnumeratorW, so the member order sets the
            /// values 0, 1 and 2 the native side receives; only LanguageName is used here.
            /// </summary>
            LanguageName,
            SettingName,
            URLName,
        }
        #endregion

        #region ------定义--------
        /// <summary>
        /// Language key for every native read, as its enum name (ENG becomes "ENG"); Init and
        /// SetLanguage overwrite it.
        /// </summary>
        static LanguageCode m_currentLang = LanguageCode.ENG; //当前语言      
        static string m_OrderPage = string.Empty;             //购买页面
        static string m_InstallJumpPage = string.Empty;       //Install跳转页
        static string m_UninstallJumpPage = string.Empty;     //Uninstall跳转页
        static string m_RegisterJumpPage = string.Empty;      //注册跳转页
        static string m_UpdateJumpPage = string.Empty;        //升级检查跳转页
        static string m_HomePage = string.Empty;              //此产品官网主页
        static string m_ProductPage = string.Empty;           //产品介绍页面
        static string m_SupportPage = string.Empty;           //用户支持主页
        static string m_ContactPage = string.Empty;           //联系方式页面
        static string m_HelpOnlinePage = string.Empty;         //Help文件在线版URL
        static string m_AID = string.Empty;                   //组AID
        static string m_PID = string.Empty;                   //产品PID
        /// <summary>
        /// The boolean defaults stay true only until LoadDefaultInfosInno replaces them with
        /// whatever BoolInfo returns.
        /// </summary>
        static bool m_EnabelAD = true;                        //是否开启广告
        static bool m_EnableUpdate = true;                    //是否开启升级检查
        static bool m_TipsEnable = true;                      //是否开启Tips
        static bool m_EnableProductSuit = true;               //是否开启产品显示
        static string m_BuyBusinessMobileTransPage = string.Empty; //购买转移专业版的URL
        static string m_ScanFailedPage = string.Empty; //扫描失败url
        static string m_AndroidScanPage = string.Empty; //Android扫描URL
        static string m_PersonalLicence = string.Empty; //个人版授权协议URL
        static string m_YearlyUnlimitedLicense = string.Empty; //年度无限版授权协议URL

        /// <summary>
        /// Stays None until a load parses the CustomizeType setting, and becomes None again if that
        /// setting is anything but DR or Normal.
        /// </summary>
        static CustomizeType m_CustomizeType = CustomizeType.None;    //运营类型
        static CBSJumpType m_CBSJumpType = CBSJumpType.Jump;          //CBS跳转方式
        #endregion

        #region 主函数

        /// <summary>
        /// 初始化客户端。
        /// </summary>
        /// <param name="customizeConfigFile">customize配置文件</param>
        /// <param name="defLanguageCode">安装程序默认语言(if not defined in config, default value (ENGLISH) is assigned)</param>
        /// <returns></returns>
        public static bool Init(string customizeConfigFile, LanguageCode defLanguageCode)
        {
            // Loads the file before anything else, because every later read depends on the native
            // side having it.
            bool ret = LoadCustomizeXMLFileW(customizeConfigFile);
            // The language is stored even when loading failed, so later StringInfo and BoolInfo
            // calls still use it.
            m_currentLang = defLanguageCode;
            if (ret)
            {
                // Called directly instead of through SetLanguage, so the settings are read even
                // when defLanguageCode equals the previous language.
                LoadDefaultInfosInno(m_currentLang);
            }
            return ret;
        }

        /// <summary>
        /// 读取通用字符串信息
        /// </summary>
        /// <param name="itemName">要读取的子项名称</param>
        /// <returns>返回子项名称对应的数据</returns>
        public static string StringInfo(string itemName)
        {
            // A new buffer of MAX_URL_LEN characters is made per call, so concurrent callers do
            // not share output space.
            StringBuilder strBuilder = new StringBuilder(MAX_URL_LEN);
            string strLang = m_currentLang.ToString();
            // The buffer size is passed as MAX_URL_LEN to match the capacity set above.
            bool ret = ReadCustomizeInfoW(itemName, strLang, strBuilder, MAX_URL_LEN, string.Empty, 0);
            if (ret)
            {
                return strBuilder.ToString();
            }
            // A failed read yields string.Empty, never null, so the cached fields and the Equals
            // calls in the converters below always get a string.
            return string.Empty;
        }

        /// <summary>
        /// 读取通用布尔信息。
        /// </summary>
        /// <param name="itemName">要读取的子项名称</param>
        /// <returns>返回子项名称对应的数据</returns>
        public static bool BoolInfo(string itemName)
        {
            // Not cached: each call queries the native library with the current language.
            return ReadCustomizeBoolInfoW(itemName, m_currentLang.ToString());
        }

        #endregion

        #region -------Themes------
        /// <summary>
        /// 获取所有支持的语言
        /// </summary>
        public static List<string> SupportLanguage
        {
            get
            {
                // Builds a new list on every get by running a full native enumeration, so callers
                // that need it repeatedly should keep the result.
                return GetSupportLang();
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 当前语言
        /// </summary>
        public static LanguageCode LanguageCode
        {
            get { return m_currentLang; }
            // Assigning goes through SetLanguage, which reloads all cached settings only when the
            // language actually changes.
            set { SetLanguage(value); }
        }

        /// <summary>
        /// 对应的产品的PID
        /// </summary>
        public static string PID
        {
            get 
            {
                // Trimmed on each read; the stored field keeps any surrounding whitespace from the
                // configuration.
                return m_PID.Trim();
            }
        }

        /// <summary>
        /// 购买页面
        /// </summary>
        public static string OrderPage
        {
            get
            {
                return m_OrderPage.Trim();
            }
        }

        /// <summary>
        /// Install跳转页
        /// </summary>
        public static string InstallJumpPage
        {
            get
            {
                return m_InstallJumpPage.Trim();
            }
        }

        /// <summary>
        /// Uninstall跳转页
        /// </summary>
        public static string UninstallJumpPage
        {
            get
            {
                return m_UninstallJumpPage.Trim();
            }
        }

        /// <summary>
        /// 注册跳转页
        /// </summary>
        public static string RegisterJumpPage
        {
            get
            {
                return m_RegisterJumpPage.Trim();
            }
        }

        /// <summary>
        /// 升级检查跳转页
        /// </summary>
        public static string UpdateJumpPage
        {
            get
            {
                return m_UpdateJumpPage.Trim();
            }
        }

        /// <summary>
        /// 此产品的官方主页
        /// </summary>
        public static string HomePage
        {
            get
            {
                return m_HomePage.Trim();
            }
        }

        /// <summary>
        /// 产品介绍页面
        /// </summary>
        public static string ProductPage
        {
            get
            {
                return m_ProductPage.Trim();
            }
        }

        /// <summary>
        /// 用户支持主页
        /// </summary>
        public static string SupportPage
        {
            get
            {
                return m_SupportPage.Trim();
            }
        }

        /// <summary>
        /// 联系方式页面
        /// </summary>
        public static string ContactPage
        {
            get
            {
                return m_ContactPage.Trim();
            }
        }

        /// <summary>
        /// Help文件在线版URL
        /// </summary>
        public static string HelpOnlinePage
        {
            get
            {
                return m_HelpOnlinePage.Trim();
            }
        }

        /// <summary>
        /// Customize Type
        /// </summary>
        public static CustomizeType CustomizeType
        {
            get
            {
                // Parsed once per load by StringToCustomizeType, not read from the configuration
                // on each get.
                return m_CustomizeType;
            }
        }

        /// <summary>
        /// CBS Jump 方式
        /// </summary>
        public static CBSJumpType CBSJumpType
        {
            get
            {
                // Parsed once per load by StringToCBSJumpType; a missing setting comes back as
                // Hide, not the Jump initializer.
                return m_CBSJumpType;
            }
        }

        /// <summary>
        /// 组AID
        /// </summary>
        public static string AID
        {
            get
            {
                return m_AID.Trim();
            }
        }



        /// <summary>
        /// 是否开启广告
        /// </summary>
        public static bool EnabelAD
        {
            get
            {
                return m_EnabelAD;
            }
        }

        /// <summary>
        /// 是否开启升级检查
        /// </summary>
        public static bool EnableUpdate
        {
            get
            {
                return m_EnableUpdate;
            }
        }

        /// <summary>
        /// 是否开启tips
        /// </summary>
        public static bool TipsEnable
        {
            get
            {
                return m_TipsEnable;
            }
        }

        /// <summary>
        /// 是否开启产品显示
        /// </summary>
        public static bool EnableProductSuit
        {
            get
            {
                return m_EnableProductSuit;
            }
        }

        /// <summary>
        /// 购买转移专业版URL
        /// </summary>
        public static string BuyBusinessMobileTransPage
        {
            get
            {
                // This property and the four after it return the stored value without Trim, unlike
                // the URL properties above.
                return m_BuyBusinessMobileTransPage;                 
            }
        }
        /// <summary>
        /// 扫描失败URL
        /// </summary>
        public static string ScanFailedPage
        {
            get {
                return m_ScanFailedPage;
            }
        }
        /// <summary>
        /// Android扫描URL
        /// </summary>
        public static string AndroidScanPage
        {
            get
            {
                return m_AndroidScanPage;
            }
        }
        /// <summary>
        /// 个人版授权协议URL
        /// </summary>
        public static string PersonalLicence
        {
            get
            {
                return m_PersonalLicence;
            }
        }
        /// <summary>
        /// 年度无限版授权协议URL
        /// </summary>
        public static string YearlyUnlimitedLicense
        {
            get
            {
                return m_YearlyUnlimitedLicense;
            }
        }
        #endregion

        #region -----加载/设置默认值-------

        /// <summary>
        /// Every read goes through StringInfo or BoolInfo, which key on m_currentLang, so that
        /// field must be set before this runs.
        /// </summary>
        private static void LoadDefaultInfosInno(LanguageCode languageCode)
        {
            m_OrderPage = StringInfo("OrderPage");
            m_InstallJumpPage = StringInfo("InstallJumpPage");
            m_UninstallJumpPage = StringInfo("UninstallJumpPage");
            m_RegisterJumpPage = StringInfo("RegisterJumpPage");
            m_UpdateJumpPage = StringInfo("UpdateJumpPage");
            m_HomePage = StringInfo("HomePage");
            m_ProductPage = StringInfo("ProductPage");
            m_SupportPage = StringInfo("SupportPage");
            m_ContactPage = StringInfo("ContactPage");
            m_HelpOnlinePage = StringInfo("HelpOnlinePage");
            m_AID = StringInfo("AID");
            m_PID = StringInfo("PID");
            // The configuration key here is "EnableAD", spelled differently from the field and the
            // EnabelAD property.
            m_EnabelAD = BoolInfo("EnableAD");
            m_EnableUpdate = BoolInfo("EnableUpdate");
            m_TipsEnable = BoolInfo("TipsEnable");
            m_EnableProductSuit = BoolInfo("EnableProductSuit");
            // An absent value reads as string.Empty and maps to Hide, because only "Jump" and
            // "Disable" are recognised.
            m_CBSJumpType = StringToCBSJumpType(StringInfo("CBSJumpType"));
            m_CustomizeType = StringToCustomizeType(StringInfo("CustomizeType"));
            // The key is "BusinessMobileTransPage", while the field and property carry a "Buy"
            // prefix.
            m_BuyBusinessMobileTransPage = StringInfo("BusinessMobileTransPage");
            m_ScanFailedPage = StringInfo("ScanFailedPage");
            m_AndroidScanPage = StringInfo("AndroidScanPage");
            m_YearlyUnlimitedLicense = StringInfo("YearlyUnlimitedLicense");
            m_PersonalLicence = StringInfo("PersonalLicence");
        }

        //设置语言。
        private static void SetLanguage(LanguageCode languageCode)
        {
            // Equal languages skip the reload, so reassigning the current language costs nothing.
            if (languageCode != m_currentLang)
            {
                m_currentLang = languageCode;
                LoadDefaultInfosInno(m_currentLang);
            }

        }
        #endregion

        //Themes相关函数
        #region -----Themes private helper functions-----
        /// <summary>
        /// 获取支持当前配置的语言列表。
        /// </summary>
        /// <returns>支持的语言列表。</returns>
        private static List<string> GetSupportLang()
        {
            List<string> lanList = new List<string>();
            StringBuilder name = new StringBuilder(MAX_SETTING_LEN);
            // Enumerates language names using the current language; the empty string is the
            // valueType argument, which this kind of enumeration does not need.
            IntPtr enumerator = CustomizeNameEnumeratorW((int)NameEnumertorType.LanguageName,string.Empty,m_currentLang.ToString());
            // The same StringBuilder is overwritten on each call, so ToString below copies each
            // name before the next call.
            while (EnumerateCustomizeNameW(enumerator,name, MAX_SETTING_LEN))
            {
                lanList.Add(name.ToString());
            }
            // The handle is released only after the loop ends normally.
            ReleaseCustomizeNameEnumerator( enumerator);
            return lanList;
        }

        #endregion

        #region -----Assistant functions-----

        private static CBSJumpType StringToCBSJumpType(string jumpType)
        {
            // Comparison ignores case, so "jump" and "JUMP" both give Jump, while any other text,
            // including "", gives Hide.
            if (jumpType.Equals("Jump", StringComparison.CurrentCultureIgnoreCase))
                return CBSJumpType.Jump;
            if (jumpType.Equals("Disable", StringComparison.CurrentCultureIgnoreCase))
                return CBSJumpType.Disable;
            return CBSJumpType.Hide;
           
        }

        private static CustomizeType StringToCustomizeType(string customizeType)
        {
            // "dr" or "Dr" gives DR and "normal" gives Normal; anything else, including an empty
            // setting, gives None.
            if (customizeType.Equals("DR", StringComparison.CurrentCultureIgnoreCase))
                return CustomizeType.DR;
            if (customizeType.Equals("Normal", StringComparison.CurrentCultureIgnoreCase))
                return CustomizeType.Normal;
            return CustomizeType.None;
        }

        public static LanguageCode StringToLanguageCode(string language)
        {
            LanguageCode lc = LanguageCode.ENG;
            try
            {                
                // Parsing ignores case, so "eng" gives ENG; Enum.Parse also accepts numeric text
                // such as "3" and converts it without checking that a member has that value.
                lc = (LanguageCode)Enum.Parse(typeof(LanguageCode), language, true);
                return lc;
            }
            catch
            {
                // Null, empty or unknown names make Enum.Parse throw, and the catch turns every
                // such failure into ENG.
                lc = LanguageCode.ENG;
                return lc;
            }
        }
        #endregion
    }
}
