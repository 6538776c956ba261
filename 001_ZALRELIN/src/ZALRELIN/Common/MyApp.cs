/*
 * Runs a Win32 message loop on the calling thread and supplies application paths, company, product
 * and version details, each computed once and cached in static fields. Run records the thread id
 * and calls HandleMessage until the terminated flag is set. The flag is set either by Exit, which
 * also posts WM_QUIT to that thread, or by a WM_QUIT taken from the queue. When the queue is
 * empty, the loop raises Idle and blocks in WaitMessage. The metadata properties fall back from
 * assembly attributes to the file version resource, then to the entry type's namespace, sharing
 * one lock and the cached main type and version info.
 */
using System;
using System.Security.Permissions;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security;

namespace ZALRELIN.Common
{
    public static class MyApp
    {
        /// <summary>
        /// Guards the lazy caches below; Monitor locks are reentrant, so CompanyName can call
        /// ProductName and both can call GetAppFileVersionInfo and GetAppMainType while already
        /// holding it.
        /// </summary>
        private static object internalSyncObject = new object();
        /// <summary>
        /// Never reset, so once set, later calls to Run return without pumping any message.
        /// </summary>
        private static bool terminated = false;
        /// <summary>
        /// Written only by Run, so Exit needs Run to have started on the loop thread first for its
        /// WM_QUIT to reach that queue.
        /// </summary>
        private static int mainThreadId;
        private static string executablePath;
        private static string startupPath;
        private static string companyName;
        private static string productName;
        /// <summary>
        /// Stored as object and cast back to FileVersionInfo when returned.
        /// </summary>
        private static object appFileVersion;
        private static string productVersion;
        private static Type mainType;

        public static void Exit()
        {
            // The flag is set before posting, so the loop stops after the current HandleMessage;
            // the posted WM_QUIT also wakes a thread blocked in WaitMessage.
            terminated = true;
            NativeMethods.PostThreadMessage(mainThreadId, NativeMethods.WM_QUIT, 0, 0);
        }

        public static void HandleMessage()
        {
            NativeMethods.MSG msg = new NativeMethods.MSG();
            // Peeks without removing, only to learn whether a message is waiting and which window
            // it targets; GetMessage below removes it.
            if (NativeMethods.PeekMessage(ref msg, NativeMethods.NullHandleRef, 0, 0, NativeMethods.PM_NOREMOVE))
            {
                // Thread messages have no window and are handled as ANSI; window messages use the
                // character set of their target window.
                bool isUnicode = (msg.hwnd != IntPtr.Zero) && NativeMethods.IsWindowUnicode(new HandleRef(null, msg.hwnd));
                if (isUnicode)
                {
                    // Same null filter and zero range as the peek, so this retrieves the message
                    // just seen and does not block.
                    NativeMethods.GetMessageW(ref msg, NativeMethods.NullHandleRef, 0, 0);
                }
                else
                {
                    NativeMethods.GetMessageA(ref msg, NativeMethods.NullHandleRef, 0, 0);
                }
                // WM_QUIT is never translated or dispatched; it only ends the loop.
                if (msg.message != NativeMethods.WM_QUIT)
                {
                    NativeMethods.TranslateMessage(ref msg);
                    if (isUnicode)
                    {
                        NativeMethods.DispatchMessageW(ref msg);
                    }
                    else
                    {
                        NativeMethods.DispatchMessageA(ref msg);
                    }
                }
                else
                {
                    terminated = true;
                }
            }
            else
            {
                // Idle fires once per empty-queue pass, then WaitMessage blocks until new input
                // arrives, so the loop does not spin.
                OnIdle(EventArgs.Empty);
                NativeMethods.WaitMessage();
            }
        }

        public static void Run()
        {
            // Records the calling thread so Exit's PostThreadMessage reaches this loop's queue;
            // Run must therefore run on the thread whose messages it pumps.
            mainThreadId = NativeMethods.GetCurrentThreadId();
            // Each pass handles at most one message or one idle wait.
            while (!terminated)
            {
                HandleMessage();
            }
        }

        public static event ThreadExceptionEventHandler ThreadException;

        public static void OnThreadException(Exception e)
        {
            // Copies the delegate first so a handler removed on another thread cannot leave a null
            // between the check and the call.
            ThreadExceptionEventHandler te = ThreadException;
            if (te != null)
            {
                te(Thread.CurrentThread, new ThreadExceptionEventArgs(e));
            }
        }

        /// <summary>
        ///  This event is fired when the thread that the current application is running on falls to idle state
        /// </summary>
        public static event EventHandler Idle;

        public static void OnIdle(EventArgs e)
        {
            EventHandler handler = Idle;
            if (handler != null)
            {
                // The sender passed is the current Thread object, not MyApp.
                handler(Thread.CurrentThread, e);
            }
        }

        internal static string UnsafeGetFullPath(string fileName)
        {
            string name = fileName;
            // Grants path discovery on all files only for the GetFullPath call; the finally block
            // revokes the assertion even if GetFullPath throws.
            FileIOPermission assertPermission = new FileIOPermission(PermissionState.None);
            assertPermission.AllFiles = FileIOPermissionAccess.PathDiscovery;
            assertPermission.Assert();
            try
            {
                name = Path.GetFullPath(fileName);
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
            }
            return name;
        }

        public static string ExecutablePath
        {
            get
            {
                // Computed on the first get and reused afterwards; only the permission demand
                // below runs every time.
                if (executablePath == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();

                    if (entryAssembly == null)
                    {
                        // For some hosts, GetEntryAssembly() returns NULL, so under such a host, use the module file name
                        StringBuilder sb = new StringBuilder(NativeMethods.MAX_PATH);
                        // A null module handle makes GetModuleFileName return the path of the
                        // process executable, filling a MAX_PATH buffer.
                        NativeMethods.GetModuleFileName(NativeMethods.NullHandleRef, sb, sb.Capacity);
                        executablePath = UnsafeGetFullPath(sb.ToString());
                    }
                    else
                    {
                        string location = entryAssembly.EscapedCodeBase;
                        Uri locationUri = new Uri(location);

                        // in the shadow copied case, the value of location will be a file URI
                        if (locationUri.Scheme == "file")
                        {
                            executablePath = NativeMethods.GetLocalPath(location);
                        }
                        else
                        {
                            // in the non-shadow copy case, just return the EscapedCodeBase, 
                            // which is a URL (http, ftp, etc)
                            executablePath = locationUri.ToString();
                        }
                    }
                }

                // A stored local path such as C:\app\x.exe also parses with the "file" scheme, so
                // the demand below applies to both branches that give local paths.
                Uri pathUri = new Uri(executablePath);

                // Only file paths trigger a PathDiscovery demand, which throws a SecurityException
                // when callers lack that permission; web URLs are returned without it.
                if (pathUri.Scheme == "file")
                {
                    (new FileIOPermission(FileIOPermissionAccess.PathDiscovery, executablePath)).Demand();
                }

                return executablePath;
            }
        }

        public static string StartupPath
        {
            get
            {
                if (startupPath == null)
                {
                    // Uses the process module path directly instead of the entry assembly, so it
                    // returns a local directory even when ExecutablePath would be a URL.
                    StringBuilder sb = new StringBuilder(NativeMethods.MAX_PATH);
                    NativeMethods.GetModuleFileName(NativeMethods.NullHandleRef, sb, sb.Capacity);
                    startupPath = Path.GetDirectoryName(sb.ToString());
                }

                (new FileIOPermission(FileIOPermissionAccess.PathDiscovery, startupPath)).Demand();
                // The PathDiscovery demand above runs on every get, not only when the value is
                // first computed.
                return startupPath;
            }
        }

        public static string CompanyName
        {
            get
            {
                // The lookup runs under the shared lock, so two threads cannot compute the name at
                // once; the result is cached for later calls.
                lock (internalSyncObject)
                {
                    if (companyName == null)
                    {
                        #region 获取AssemblyInfoAttribute的Company
                        Assembly currentAssembly = Assembly.GetEntryAssembly();
                        if (currentAssembly != null)
                        {
                            object[] attrs = currentAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                            if ((attrs != null) && (attrs.Length > 0))
                            {
                                // Only the first AssemblyCompanyAttribute is used.
                                companyName = ((AssemblyCompanyAttribute)attrs[0]).Company;
                            }
                        }
                        #endregion
                        #region 获取CompanyName
                        // An empty attribute value also falls through to the file version
                        // resource.
                        if ((companyName == null) || (companyName.Length == 0))
                        {
                            companyName = GetAppFileVersionInfo().CompanyName;
                            if (companyName != null)
                            {
                                companyName = companyName.Trim();
                            }
                        }
                        #endregion
                        #region 获取命名空间的第一级为公司
                        if ((companyName == null) || (companyName.Length == 0))
                        {
                            // just use the namespace
                            Type appType = GetAppMainType();
                            // With no entry type, companyName stays as the earlier steps left it;
                            // if that is null, the next get repeats the whole search.
                            if (appType != null)
                            {
                                string nameSpace = appType.Namespace;
                                if (!string.IsNullOrEmpty(nameSpace))
                                {
                                    // The first namespace segment is used, so "ZALRELIN.Common"
                                    // gives "ZALRELIN", and a namespace with no dot is used whole.
                                    int firstDot = nameSpace.IndexOf(".");
                                    if (firstDot != -1)
                                    {
                                        companyName = nameSpace.Substring(0, firstDot);
                                    }
                                    else
                                    {
                                        companyName = nameSpace;
                                    }
                                }
                                else
                                {
                                    // fall back to ProductName
                                    companyName = ProductName;
                                }
                            }
                        }
                        #endregion
                    }
                }
                return companyName;
            }
        }

        public static string ProductName
        {
            get
            {
                lock (internalSyncObject)
                {
                    if (productName == null)
                    {
                        #region 获取AssemblyInfoAttribute的ProductName
                        // Follows the same three-step fallback as CompanyName, using the product
                        // attribute and the file's ProductName.
                        Assembly currentAssembly = Assembly.GetEntryAssembly();
                        if (currentAssembly != null)
                        {
                            object[] attrs = currentAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                            if ((attrs != null) && (attrs.Length > 0))
                            {
                                productName = ((AssemblyProductAttribute)attrs[0]).Product;
                            }
                        }
                        #endregion
                        #region 获取ProductName
                        if ((productName == null) || (productName.Length == 0))
                        {
                            productName = GetAppFileVersionInfo().ProductName;
                            if (productName != null)
                            {
                                productName = productName.Trim();
                            }
                        }
                        #endregion
                        #region 获取命名空间的第二级为产品名
                        if ((productName == null) || (productName.Length == 0))
                        {
                            // just use the namespace
                            Type appType = GetAppMainType();
                            if (appType != null)
                            {
                                string nameSpace = appType.Namespace;
                                if (!string.IsNullOrEmpty(nameSpace))
                                {
                                    // The last segment is used, so "ZALRELIN.Common" gives
                                    // "Common"; a trailing dot, as in "App.", fails the length
                                    // check and keeps "App." whole.
                                    int lastDot = nameSpace.LastIndexOf(".");
                                    if (lastDot != -1)
                                    {
                                        if (lastDot < nameSpace.Length - 1)
                                        {
                                            productName = nameSpace.Substring(lastDot + 1);
                                        }
                                        else
                                        {
                                            productName = nameSpace;
                                        }
                                    }
                                    else
                                    {
                                        productName = nameSpace;
                                    }
                                }
                                else
                                {
                                    // Types declared outside any namespace fall back to their own
                                    // type name.
                                    productName = appType.Name;
                                }
                            }
                        }
                        #endregion
                    }
                }
                return productName;
            }
        }

        public static string ProductVersion
        {
            get
            {
                lock (internalSyncObject)
                {
                    if (productVersion == null)
                    {
                        #region 获取AssemblyInfoAttribute的ProductVersion
                        Assembly currentAssembly = Assembly.GetEntryAssembly();
                        if (currentAssembly != null)
                        {
                            // The informational version attribute is tried first, then the file's
                            // ProductVersion.
                            object[] attrs = currentAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                            if ((attrs != null) && (attrs.Length > 0))
                            {
                                productVersion = ((AssemblyInformationalVersionAttribute)attrs[0]).InformationalVersion;
                            }
                        }
                        #endregion
                        #region 获取ProductVersion
                        if ((productVersion == null) || (productVersion.Length == 0))
                        {
                            productVersion = GetAppFileVersionInfo().ProductVersion;
                            if (productVersion != null)
                            {
                                productVersion = productVersion.Trim();
                            }
                        }
                        #endregion
                        #region 获取默认的ProductVersion
                        if ((productVersion == null) || (productVersion.Length == 0))
                        {
                            // The final fallback ensures the value is neither null nor empty after
                            // the first get, so the search never repeats.
                            productVersion = "1.0.0.0";
                        }
                        #endregion
                    }
                }
                return productVersion;
            }
        }

        /// <summary>
        /// Cached once under the shared lock; CompanyName, ProductName and ProductVersion all reach
        /// the same FileVersionInfo through here.
        /// </summary>
        private static FileVersionInfo GetAppFileVersionInfo()
        {
            lock (internalSyncObject)
            {
                if (appFileVersion == null)
                {
                    Type appType = GetAppMainType();
                    if (appType != null)
                    {
                        // the System app should almost always have permission to read the file version info.
                        FileIOPermission assertPermission = new FileIOPermission(PermissionState.None);
                        // Asserts read and path-discovery rights only around reading the version
                        // resource of the module that holds the entry type; RevertAssert in
                        // finally ends the assertion.
                        assertPermission.AllFiles = FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery;
                        assertPermission.Assert();
                        try
                        {
                            appFileVersion = FileVersionInfo.GetVersionInfo(appType.Module.FullyQualifiedName);
                        }
                        finally
                        {
                            CodeAccessPermission.RevertAssert();
                        }
                    }
                    else
                    {
                        // Without an entry type, reads the executable's version info through
                        // ExecutablePath, which carries that property's demand and no assertion.
                        appFileVersion = FileVersionInfo.GetVersionInfo(ExecutablePath);
                    }
                }
            }
            return (FileVersionInfo)appFileVersion;
        }

        private static Type GetAppMainType()
        {
            lock (internalSyncObject)
            {
                if (mainType == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    // Some hosts return no entry assembly; mainType then stays null, and callers
                    // take their non-type fallbacks.
                    if (entryAssembly != null)
                    {
                        // ReflectedType of the entry point is the type declaring the program's
                        // entry method, whose namespace and module feed the fallbacks above.
                        mainType = entryAssembly.EntryPoint.ReflectedType;
                    }
                }
            }
            return mainType;
        }
    }
}
