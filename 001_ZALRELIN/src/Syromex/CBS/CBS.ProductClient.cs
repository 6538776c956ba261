/*
 * Wraps a native product-services library and two companion native libraries (crash reporting and
 * experience-data collection) behind static methods that the managed program can call. Init or
 * Start must succeed first: each writes the shared startSuccess flag, and most wrappers check that
 * flag, returning false, -1 or doing nothing when it is false. Most wrappers also catch any
 * exception from the native call, such as a missing library or entry point, and turn it into the
 * same failure value. Registration checks report back through a native callback,
 * RegCheckResultHandler, which raises CheckComplete. Install-package queries copy native-filled
 * StringBuilder buffers into the caller's ref strings.
 */
using System;                                                                                                   
using System.Text;
using System.Runtime.InteropServices;
using Syromex.WSDATA;

namespace Syromex.CBS
{
	public class ProductClient
	{
        /// <summary>
        /// Brand choice for StartExpDataCollect, which turns each defined value (0, 1, 2) into a
        /// fixed brand string before the native call.
        /// </summary>
        public enum USExpBrandType
        {
            ExpBrandSyromex = 0,
            ExpBranddormeTia,
            ExpBrandElvador
        }

        /// <summary>
        /// Native start-up call whose bool result Init stores in startSuccess; the strings are
        /// passed as UTF-16 pointers.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSHPInit", CharSet = CharSet.Unicode)]
        static extern bool InitInno(int productID, [MarshalAs(UnmanagedType.LPWStr)] string productVersion, [MarshalAs(UnmanagedType.LPWStr)] string productEmail);

        [DllImport("CBSProductClient", EntryPoint = "CBSHPUnInit")]
        static extern bool UnInitInno();

        [DllImport("CBSProductClient", EntryPoint = "CBSHPStart")]
        static extern bool StartInno();

        [DllImport("CBSProductClient", EntryPoint = "CBSHPStop")]
        static extern bool StopInno();

        /// <summary>
        /// Crash-module entry points use stdcall and record the last Win32 error; their wrappers
        /// call them directly, with no startSuccess check and no try block.
        /// </summary>
        [DllImport("wscrashcli", EntryPoint = "InitCrashModule", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int InitCrashModuleInno(Int32 pid, string ver, string cmd ,string para, string dir);

        [DllImport("wscrashcli", EntryPoint = "UnInitCrashModule", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int UnInitCrashModuleInno();

        [DllImport("CBSProductClient", EntryPoint = "CBSSetDataCollectPID")]
        static extern void SetDataCollectPIDInno(Int32 dataCollectPID);

        [DllImport("CBSProductClient", EntryPoint = "CBSChangPID")]
        static extern void ChangPIDInno(Int32 langChangedPID);

        [DllImport("CBSProductClient", EntryPoint = "CBSHPLocalRegister", CharSet = CharSet.Unicode)]
        static extern bool LocalRegisterInno([MarshalAs(UnmanagedType.LPWStr)]string email, [MarshalAs(UnmanagedType.LPWStr)]string regCode);

        [DllImport("CBSProductClient", EntryPoint = "CBSHPAntiEmailRecordStopTime")]
        static extern void RecordStopTimeInno();

        [DllImport("CBSProductClient", EntryPoint = "CBSCommIncreaseDataCollectEx", CharSet = CharSet.Unicode)]
        static extern void CommIncreaseDataCollectInno([MarshalAs(UnmanagedType.LPWStr)]string target, [MarshalAs(UnmanagedType.LPWStr)]string key);

        [DllImport("CBSProductClient", EntryPoint = "CBSAutoCreatedIncreaseDataCollectEx", CharSet = CharSet.Unicode)]
        static extern void AutoCreatedIncreaseDataCollectInno([MarshalAs(UnmanagedType.LPWStr)] string target, [MarshalAs(UnmanagedType.LPWStr)] string key);

        [DllImport("CBSProductClient", EntryPoint = "CBSCustomStringDataCollectEx", CharSet = CharSet.Unicode)]
        static extern void CustomStringDataCollectInno([MarshalAs(UnmanagedType.LPWStr)] string target, [MarshalAs(UnmanagedType.LPWStr)] string value);

        [DllImport("CBSProductClient", EntryPoint = "CBSUploadCollectData")]
        static extern void UploadCollectDataInno();

        [DllImport("usExp", EntryPoint = "CollectExpData", CharSet = CharSet.Unicode)]
        static extern bool CollectExpDataInno(string ExpName, string ExpMessage, long lUnixTime);

        [DllImport("usExp", EntryPoint = "StartExpDataCollect", CharSet = CharSet.Unicode)]
        static extern int StartExpDataCollectInno(string ConfigPath, string BrandName);

        [DllImport("usExp", EntryPoint = "StopExpDataCollect", CharSet = CharSet.Unicode)]
        static extern int StopExpDataCollectInno();

        /// <summary>
        /// Called only through CaptureExceptionData, which requires startSuccess.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSCaptureExceptionData", CharSet = CharSet.Unicode)]
        static extern bool CBSCaptureExceptionDataInno(Int32 productpid, String version, [MarshalAs(UnmanagedType.LPWStr)] string szExLogFile, [MarshalAs(UnmanagedType.LPWStr)] string szCrashFile, [MarshalAs(UnmanagedType.LPWStr)] string szFeedBackFile, [MarshalAs(UnmanagedType.LPWStr)] string szResourceFile, [MarshalAs(UnmanagedType.LPWStr)] string szErrorType, int nErrorTime);  

        /// <summary>
        /// The StringBuilder arguments are output buffers the native side writes into; the wrappers
        /// size them up front.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSGetNewInstallPackage", CharSet = CharSet.Unicode)]
        static extern bool GetNewInstallPackageInno(Int32 productpid, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder installpath, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder version, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder whatsnew, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder email, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder regkeycode);

        /// <summary>
        /// Same as the call above, plus a PackType value passed by reference in both directions.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSGetNewInstallPackageEx", CharSet = CharSet.Unicode)]
        static extern bool GetNewInstallPackageExInno(Int32 productpid, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder installpath, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder version, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder whatsnew, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder email, [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder regkeycode, ref long PackType);
        
        /// <summary>
        /// Registers the managed delegate that native code calls back when a registration check
        /// finishes.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSHPSetAntiEmailBreakerFinishCallBack", CharSet = CharSet.Unicode)]
        static extern void SetAntiEmailBreakerFinishCallBack(RegCheckCallBack checkCallBack);

        [DllImport("CBSProductClient", EntryPoint = "CBSHPAntiEmailBreaker", CharSet = CharSet.Unicode)]
        static extern bool RegCheckInner([MarshalAs(UnmanagedType.LPWStr)] string Email, [MarshalAs(UnmanagedType.LPWStr)] string LangID, RegCheckType CheckType);


        [DllImport("CBSProductClient", EntryPoint = "CBSGetEnableDataCollect")]
        static extern bool GetEnableDataCollect();

        [DllImport("CBSProductClient", EntryPoint = "CBSSetEnableDataCollect")]
        static extern void SetEnableDataCollect(bool enable);

        [DllImport("CBSProductClient", EntryPoint = "CBSGetProductSuitEnable")]
        static extern bool GetProductSuitEnable();

        /// <summary>
        /// Fills all six values at once, heights and widths for the registered and unregistered
        /// pages plus their URLs; both URL properties call it with the cached fields.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSGetProductSuit", CharSet = CharSet.Unicode)]
        public static extern void GetProductSuit(ref long RegPageHeight, ref long RegPageWidth, [MarshalAs(UnmanagedType.LPWStr)] ref string RegPageURL, ref long UnRegPageHeight, ref long UnRegPageWidth, [MarshalAs(UnmanagedType.LPWStr)] ref string UnRegPageURL);


        [DllImport("CBSProductClient", EntryPoint = "CBSGetEnableTips")]
        static extern bool GetEnableShowTips();

        [DllImport("CBSProductClient", EntryPoint = "CBSSetEnableTips")]
        static extern void SetEnableShowTips(bool enable);

        /// <summary>
        /// The usage-count calls below all take a product id and an email; their wrappers return -1
        /// when not started or on any exception.
        /// </summary>
        [DllImport("CBSProductClient", EntryPoint = "CBSGetUsableCount", CharSet = CharSet.Unicode)]
        static extern Int32 CBSGetUsableCountInno(Int32 nPID, String Email);

        [DllImport("CBSProductClient", EntryPoint = "CBSSetUsedRecord", CharSet = CharSet.Unicode)]
        static extern Int64 CBSSetUsedRecordInno(Int32 nPID, String Email);

        [DllImport("CBSProductClient", EntryPoint = "CBSSetPreUsedRecords", CharSet = CharSet.Unicode)]
        static extern Int32 CBSSetPreUsedRecordsInno(Int32 nPID, String Email, Int32 nCount, ref Int32 nUsableCount);

        [DllImport("CBSProductClient", EntryPoint = "CBSGetSumCount", CharSet = CharSet.Unicode)]
        static extern Int32 CBSGetSumCountInno(Int32 nPID, String Email);

      
        /// <summary>
        /// Raised from RegCheckResultHandler with whatever result and message the native side
        /// reports; no subscriber means the result is dropped.
        /// </summary>
        public static event RegCheckCallBack CheckComplete;
        /// <summary>
        /// Shared gate read by most wrappers; only Init and Start write it, and each call
        /// overwrites the previous value.
        /// </summary>
        private static bool startSuccess = false;
        /// <summary>
        /// Held in a static field so the delegate passed to native code stays reachable for as long
        /// as the class is loaded and is not collected while native code may still call it.
        /// </summary>
        private static RegCheckCallBack callBackHandler = new RegCheckCallBack(RegCheckResultHandler);
        /// <summary>
        /// Cache for GetProductSuit output; every read of either URL property refreshes all six of
        /// these fields.
        /// </summary>
        private static string m_unRegProductSuitURL = null;
        private static string m_regProductSuitURL = null;
        private static long m_unRegProductSuitHeight = 0;
        private static long m_unRegProductSuitWidth = 0;
        private static long m_regProductSuitHeight = 0;
        private static long m_regProductSuitWidth = 0;
        
      
        /// <summary>
        /// productEmail defaults to an empty string; any exception, for example when the native
        /// library cannot be loaded, becomes false and clears startSuccess.
        /// </summary>
        public static bool Init(int productID, string productVersion, string productEmail = "")
        {
            try
            {
                startSuccess = InitInno(productID, productVersion, productEmail);
                return startSuccess;
            }
            catch
            {
                startSuccess = false;
                return startSuccess;
            }
        }

        /// <summary>
        /// Calls the native uninit only when startSuccess is set, otherwise returns false;
        /// exceptions are not caught here, and the flag is left unchanged.
        /// </summary>
        public static bool UnInit()
        {
            if (startSuccess)
            {
                return UnInitInno();
            }
            return false;
        }

        /// <summary>
        /// Overwrites startSuccess, so a successful Init followed by a failed Start leaves the flag
        /// false and disables every guarded wrapper.
        /// </summary>
        public static bool Start()
        {
            try
            {
                startSuccess = StartInno();
                return startSuccess;
            }
            catch
            {
                startSuccess = false;
                return startSuccess;
            }
        }

        /// <summary>
        /// Like UnInit, only calls native code when startSuccess is set and does not catch
        /// exceptions or clear the flag.
        /// </summary>
        public static bool Stop()
        {
            if (startSuccess)
            {
                return StopInno();
            }
            return false;
        }

        /// <summary>
        /// Forwards directly to the crash module, independent of Init or Start, so any native load
        /// failure propagates to the caller.
        /// </summary>
        public static int InitCrashModule(int pid, string ver, string cmd, string para, string dir)
        {
            return InitCrashModuleInno(pid, ver, cmd, para, dir);
        }
        public static int UnInitCrashModule()
        {
            return UnInitCrashModuleInno();
        }

         
        /// <summary>
        /// Silently does nothing when not started, and swallows any exception from the native call.
        /// </summary>
        public static void SetDataCollectPID(Int32 dataCollectPID)
        {
            try
            {
                if (startSuccess)
                {
                    SetDataCollectPIDInno(dataCollectPID);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same pattern as SetDataCollectPID: a no-op when not started, with exceptions swallowed.
        /// </summary>
        public static void ChangPID(Int32 langChangedPID)
        {
            try
            {
                if (startSuccess)
                {
                    ChangPIDInno(langChangedPID);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the native result only when started; otherwise, or on any exception, returns
        /// false.
        /// </summary>
        public static bool LocalRegister(string email, string regCode)
        {
            try
            {
                if (startSuccess)
                {
                    return LocalRegisterInno(email, regCode);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Guarded by startSuccess but without a try block, so native exceptions reach the caller.
        /// </summary>
        public static void RecordStopTime()
        {
            if (startSuccess)
            {
                RecordStopTimeInno();
            }

        }

        /// <summary>
        /// Registers callBackHandler just before each check, so the native side always holds the
        /// handler that forwards to CheckComplete; the return value is the native call's immediate
        /// result, and false when not started or on an exception.
        /// </summary>
        public static bool RegCheck(string Email, string LangID, RegCheckType CheckType)
        {
            try
            {
                if (startSuccess)
                {
                    SetAntiEmailBreakerFinishCallBack(callBackHandler);
                    return RegCheckInner(Email, LangID, CheckType);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shorthand that fixes the language to "English" and the check type to CheckOnStart.
        /// </summary>
        public static bool RegCheck(string Email)
        {
            return RegCheck(Email, "English", RegCheckType.CheckOnStart);
        }

        /// <summary>
        /// Invoked by native code through callBackHandler; the null check skips raising the event
        /// when no handler is subscribed.
        /// </summary>
        private static void RegCheckResultHandler(RegCheckResult CheckResult, string Message)
        {
            if (CheckComplete != null)
                CheckComplete(CheckResult, Message);
        }

        /// <summary>
        /// No-op when not started; any native exception is swallowed.
        /// </summary>
        public static void CommIncreaseDataCollect(string target, string key)
        {
            try
            {
                if (startSuccess)
                {
                    CommIncreaseDataCollectInno(target, key);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same guard and exception handling as CommIncreaseDataCollect.
        /// </summary>
        public static void AutoCreatedIncreaseDataCollect(string target, string key)
        {
            try
            {
                if (startSuccess)
                {
                    AutoCreatedIncreaseDataCollectInno(target, key);
                }
            }
            catch { }
        }

        /// <summary>
        /// Unlike the neighbouring data-collect wrappers, this one calls native code without
        /// checking startSuccess; it still swallows exceptions.
        /// </summary>
        public static void CustomStringDataCollect(string target, string value)
        {
            try
            {
                CustomStringDataCollectInno(target, value);
            }
            catch { }
        }

 
        /// <summary>
        /// Guarded by startSuccess, but not wrapped in a try block.
        /// </summary>
        public static void UploadCollectData()
        {
            if (startSuccess)
            {
                UploadCollectDataInno();
            }
        }

        /// <summary>
        /// A null or empty collectData returns false without a native call; otherwise the text goes
        /// to the experience library with a time of 0. This path needs no startSuccess.
        /// </summary>
        public static bool CollectExpData(Int32 productpid,[MarshalAs(UnmanagedType.LPWStr)] string Version, [MarshalAs(UnmanagedType.LPWStr)] string ExpName, string collectData)
        {
            try
            {
                if (!string.IsNullOrEmpty(collectData))
                {
                    return CollectExpDataInno(ExpName, collectData, 0);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The payload is ExpData.GetContent(); a null ExpData returns false, and any exception,
        /// including one from GetContent, also gives false.
        /// </summary>
        public static bool CollectExpData([MarshalAs(UnmanagedType.LPWStr)] string ExpName, Syromex.WSDATA.WSDataUnit ExpData, long lUnixTime)
        {
            try
            {
                if (ExpData != null)
                {
                    return CollectExpDataInno(ExpName, ExpData.GetContent(), lUnixTime);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the enum to a brand string before calling the experience library; a value outside
        /// the three cases, for example (USExpBrandType)7, returns 0 with no native call. An
        /// exception also gives 0. There is no startSuccess check.
        /// </summary>
        public static int StartExpDataCollect([MarshalAs(UnmanagedType.LPWStr)] string ConfigPath, USExpBrandType BrandType)
        {
            try
            {
                string BrandNameString = String.Empty;
                switch (BrandType)
                {
                    case USExpBrandType.ExpBrandSyromex:
                        BrandNameString = "Syromex";
                        break;
                    case USExpBrandType.ExpBranddormeTia:
                        BrandNameString = "dormeTia";
                        break;
                    case USExpBrandType.ExpBrandElvador:
                        BrandNameString = "Elvador";
                        break;
                    default:
                        {
                            return 0;
                        }
                }
                return StartExpDataCollectInno(ConfigPath, BrandNameString);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the native result, or 0 if the call throws.
        /// </summary>
        public static int StopExpDataCollect()
        {
            try
            {
                return StopExpDataCollectInno();
            }
            catch
            {
                return 0;
            }
        }
  
     
        /// <summary>
        /// Forwards every argument unchanged when started; returns false when not started or on any
        /// exception.
        /// </summary>
        public static bool CaptureExceptionData(Int32 productpid,
                                                [MarshalAs(UnmanagedType.LPWStr)] string version, 
                                                [MarshalAs(UnmanagedType.LPWStr)] string szExLogFile, 
                                                [MarshalAs(UnmanagedType.LPWStr)] string szCrashFile, 
                                                [MarshalAs(UnmanagedType.LPWStr)] string szFeedBackFile, 
                                                [MarshalAs(UnmanagedType.LPWStr)] string szResourceFile, 
                                                [MarshalAs(UnmanagedType.LPWStr)] string szErrorType, 
                                                Int32 nErrorTime)
        {
            try
            {
                if (startSuccess)
                {
                    return CBSCaptureExceptionDataInno(productpid, version, szExLogFile, szCrashFile, szFeedBackFile, szResourceFile, szErrorType, nErrorTime);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The buffers hold 260, 64, 4096, 64 and 260 characters. The ref strings are assigned only
        /// when the native call returns true; on false, when not started, or on an exception, the
        /// caller's values are left as they were.
        /// </summary>
        public static bool GetNewInstallPackage(Int32 productpid, ref string installpath, ref string version, ref string whatsnew, ref string email, ref string regkeycode)
        {
            try
            {
                if (startSuccess)
                {
                    StringBuilder Inno_installpath = new StringBuilder(260);
                    StringBuilder Inno_version = new StringBuilder(64);
                    StringBuilder Inno_whatsnew = new StringBuilder(4096);
                    StringBuilder Inno_email = new StringBuilder(64);
                    StringBuilder Inno_regkeycode = new StringBuilder(260);

                    if (GetNewInstallPackageInno(productpid, Inno_installpath, Inno_version, Inno_whatsnew, Inno_email, Inno_regkeycode))
                    {
                        installpath = Inno_installpath.ToString();
                        version = Inno_version.ToString();
                        whatsnew = Inno_whatsnew.ToString();
                        email = Inno_email.ToString();
                        regkeycode = Inno_regkeycode.ToString();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same buffer handling as GetNewInstallPackage, but PackType goes straight to native code
        /// by reference, so it may change even when the call returns false.
        /// </summary>
        public static bool GetNewInstallPackageEx(Int32 productpid, ref string installpath, ref string version, ref string whatsnew, ref string email, ref string regkeycode, ref long PackType)
        {
            try
            {
                if (startSuccess)
                {
                    StringBuilder Inno_installpath = new StringBuilder(260);
                    StringBuilder Inno_version = new StringBuilder(64);
                    StringBuilder Inno_whatsnew = new StringBuilder(4096);
                    StringBuilder Inno_email = new StringBuilder(64);
                    StringBuilder Inno_regkeycode = new StringBuilder(260);

                    if (GetNewInstallPackageExInno(productpid, Inno_installpath, Inno_version, Inno_whatsnew, Inno_email, Inno_regkeycode, ref PackType))
                    {
                        installpath = Inno_installpath.ToString();
                        version = Inno_version.ToString();
                        whatsnew = Inno_whatsnew.ToString();
                        email = Inno_email.ToString();
                        regkeycode = Inno_regkeycode.ToString();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads and writes the native setting directly, with no startSuccess check and no try
        /// block.
        /// </summary>
        public static bool EnableDataCollect
        {
            get { return GetEnableDataCollect(); }
            set { SetEnableDataCollect(value); }
        }

        /// <summary>
        /// Direct native query, with no startSuccess check and no try block.
        /// </summary>
        public static bool ProductSuitEnable
        {
            get
            {
                return GetProductSuitEnable();
            }
        }

        /// <summary>
        /// Each read re-queries native code and refreshes all six cached fields before returning
        /// the registered-page URL.
        /// </summary>
        public static string RegProductSuitURL
        {
            get
            {
                GetProductSuit(ref m_regProductSuitHeight, ref m_regProductSuitWidth, ref m_regProductSuitURL, ref m_unRegProductSuitHeight, ref m_unRegProductSuitWidth, ref m_unRegProductSuitURL);
                return m_regProductSuitURL;
            }
        }

        /// <summary>
        /// Shares the refresh with RegProductSuitURL; reading either property updates the cached
        /// values for both.
        /// </summary>
        public static string UnRegProductSuitURL
        {
            get
            {
                GetProductSuit(ref m_regProductSuitHeight, ref m_regProductSuitWidth, ref m_regProductSuitURL, ref m_unRegProductSuitHeight, ref m_unRegProductSuitWidth, ref m_unRegProductSuitURL);
                return m_unRegProductSuitURL;
            }
        }

        /// <summary>
        /// Direct pass-through to the native tips setting, with no startSuccess check.
        /// </summary>
        public static bool EnableShowTips
        {
            get { return GetEnableShowTips(); }
            set { SetEnableShowTips(value); }
        }

        /// <summary>
        /// Returns the native count when started; -1 when not started or when the call throws.
        /// </summary>
        public static int GetUsableCount(Int32 nPID, [MarshalAs(UnmanagedType.LPWStr)] string Email)
        {
            try
            {
                if (startSuccess)
                {
                    return CBSGetUsableCountInno(nPID, Email);
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns a 64-bit native result, with -1 for not started or an exception.
        /// </summary>
        public static Int64 SetUsedRecord(Int32 nPID, [MarshalAs(UnmanagedType.LPWStr)] string Email)
        {
            try
            {
                if (startSuccess)
                {
                    return CBSSetUsedRecordInno(nPID, Email);
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// nUsableCount is passed by reference to native code only when started; on the -1 paths it
        /// keeps the caller's value.
        /// </summary>
        public static int SetPreUsedRecords(Int32 nPID, [MarshalAs(UnmanagedType.LPWStr)] string Email, Int32 nCount, ref Int32 nUsableCount)
        {
            try
            {
                if (startSuccess)
                {
                    return CBSSetPreUsedRecordsInno(nPID, Email, nCount, ref nUsableCount);
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Same guard and -1 failure value as GetUsableCount.
        /// </summary>
        public static int GetSumCount(Int32 nPID, [MarshalAs(UnmanagedType.LPWStr)] string Email)
        {
            try
            {
                if (startSuccess)
                {
                    return CBSGetSumCountInno(nPID, Email);
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}
