/*
 * Checks how the vendor-facing clients answer: ProductClient's licence, update, usage-data and
 * crash-report calls, CustomizeClient's branding read from an XML file, SQLite copying through
 * SqliteHelper and CopySqlitedbHelper, and the AdbWinAPI calls for a USB interface. ProductClient
 * and CustomizeClient are used through static members. A handler left on an event or a changed
 * language would therefore carry into later tests, so the tests detach and reset them before
 * leaving. The ADB test needs exactly one enumerated interface on the machine. It reads that
 * interface's descriptors, then reopens it by name and by vendor and product ids.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Mono.Data.Sqlite;
using Syromex.CBS;
using Syromex.WSDATA;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Android.Common;

namespace ZALRELIN.Tests
{
    public class VendorClientTests
    {
        [Fact]
        public void LicenceClientRunsAndRefuses()
        {
            // Init and Start must succeed before the licence calls. LocalRegister is expected to
            // refuse whatever key it is given.
            Assert.True(ProductClient.Init(818, "1.0.0", "me@example.invalid"));
            Assert.True(ProductClient.Start());
            Assert.False(ProductClient.LocalRegister("me@example.invalid", "ANY-KEY-AT-ALL"));

            // result and message are set only by the handler, so the asserts right after RegCheck
            // prove that CheckComplete fired before RegCheck returned.
            RegCheckResult? result = null;
            string message = null;
            RegCheckCallBack onCheck = (r, m) => { result = r; message = m; };
            ProductClient.CheckComplete += onCheck;
            try
            {
                // RegCheck itself returns true, even though the handler then receives Error with a
                // message containing "refused".
                Assert.True(ProductClient.RegCheck("me@example.invalid"));
                Assert.Equal(RegCheckResult.Error, result);
                Assert.Contains("refused", message);
            }
            finally
            {
                // Detaching in finally keeps the static event from holding this handler when an
                // assertion fails.
                ProductClient.CheckComplete -= onCheck;
            }

            ProductClient.RecordStopTime();
            // Every usage count stays 0, and SetPreUsedRecords overwrites the ref argument, so 5
            // comes back as 0.
            Assert.Equal(0, ProductClient.GetUsableCount(818, "me@example.invalid"));
            Assert.Equal(0L, ProductClient.SetUsedRecord(818, "me@example.invalid"));
            int usable = 5;
            ProductClient.SetPreUsedRecords(818, "me@example.invalid", 3, ref usable);
            Assert.Equal(0, usable);
            Assert.Equal(0, ProductClient.GetSumCount(818, "me@example.invalid"));
            // Stop and UnInit end the sequence that Init and Start began, and both report success.
            Assert.True(ProductClient.Stop());
            Assert.True(ProductClient.UnInit());
        }

        [Fact]
        public void NoUpdateAndEmptySuitePages()
        {
            // Each test calls Start itself, so none depends on the order in which xUnit runs them.
            Assert.True(ProductClient.Start());
            string path = "p", version = "v", whatsNew = "w", email = "e", key = "k";
            long packType = 7;
            // Both update queries report no package. They must leave every ref argument as it was,
            // which the values "p", "v", "w", "e", "k" and 7 prove on the next lines.
            Assert.False(ProductClient.GetNewInstallPackage(818, ref path, ref version, ref whatsNew, ref email, ref key));
            Assert.False(ProductClient.GetNewInstallPackageEx(818, ref path, ref version, ref whatsNew, ref email, ref key, ref packType));
            Assert.Equal(new[] { "p", "v", "w", "e", "k" }, new[] { path, version, whatsNew, email, key });
            Assert.Equal(7, packType);
            // With no product suite enabled, both suite URLs are null.
            Assert.False(ProductClient.ProductSuitEnable);
            Assert.Null(ProductClient.RegProductSuitURL);
            Assert.Null(ProductClient.UnRegProductSuitURL);
        }

        [Fact]
        public void UsageDataAndCrashReportsAreAccepted()
        {
            Assert.True(ProductClient.Start());
            // These collect calls return nothing, so the test only proves they do not throw after
            // the product id is set and then changed.
            ProductClient.SetDataCollectPID(818);
            ProductClient.ChangPID(819);
            ProductClient.CommIncreaseDataCollect("target", "key");
            ProductClient.AutoCreatedIncreaseDataCollect("target", "key");
            ProductClient.CustomStringDataCollect("target", "value");
            ProductClient.UploadCollectData();
            using (var dir = new TempDir())
            {
                // With the same file, StartExpDataCollect returns 1 for ExpBrandElvador and 0 for
                // the cast value 9.
                Assert.Equal(1, ProductClient.StartExpDataCollect(dir.File("exp"), ProductClient.USExpBrandType.ExpBrandElvador));
                Assert.Equal(0, ProductClient.StartExpDataCollect(dir.File("exp"), (ProductClient.USExpBrandType)9));
                var unit = new WSDataUnit("exp");
                // The ampersand checks that text with XML-special characters is accepted. XmlTests
                // shows that GetContent escapes such text once.
                unit.Append("action", "open & close");
                // Collection succeeds for a unit with content and fails for a null unit or an
                // empty content string, in both overloads.
                Assert.True(ProductClient.CollectExpData("Usage", unit, 1600000000));
                Assert.False(ProductClient.CollectExpData("Usage", null, 0));
                Assert.True(ProductClient.CollectExpData(818, "1.0", "Usage", unit.GetContent()));
                Assert.False(ProductClient.CollectExpData(818, "1.0", "Usage", ""));
                // StopExpDataCollect returns 1 after a started collection. The crash module gives
                // 0 from init and uninit, and CaptureExceptionData returns true.
                Assert.Equal(1, ProductClient.StopExpDataCollect());
                Assert.Equal(0, ProductClient.InitCrashModule(818, "1.0", "cmd", "para", dir.Path));
                Assert.True(ProductClient.CaptureExceptionData(818, "1.0", "log", "crash", "feedback", "res", "type", 0));
                Assert.Equal(0, ProductClient.UnInitCrashModule());
            }
        }

        [Fact]
        public void BrandingSettings()
        {
            using (var dir = new TempDir())
            {
                // The ENG branch holds settings and urls, with spaces around the AID value. The
                // DEU branch holds only CBSJumpType and OrderPage.
                string file = dir.File("customize.xml");
                File.WriteAllText(file,
                    "<customize><languages>" +
                    "<ENG><setting name='AID'> 12 </setting><setting name='PID'>34</setting><setting name='EnableAD'>false</setting>" +
                    "<setting name='EnableUpdate'>true</setting><setting name='CBSJumpType'>Disable</setting><setting name='CustomizeType'>DR</setting>" +
                    "<url name='OrderPage'>https://example.invalid/buy</url><url name='BusinessMobileTransPage'>https://example.invalid/biz</url></ENG>" +
                    "<DEU><setting name='CBSJumpType'>jump</setting><url name='OrderPage'>https://example.invalid/kaufen</url></DEU>" +
                    "</languages></customize>");
                // A missing file makes Init return false without throwing.
                Assert.False(CustomizeClient.Init(dir.File("missing.xml"), LanguageCode.ENG));
                Assert.True(CustomizeClient.Init(file, LanguageCode.ENG));
                // AID reads "12" without the spaces, so setting values are trimmed.
                Assert.Equal("12", CustomizeClient.AID);
                Assert.Equal("34", CustomizeClient.PID);
                Assert.Equal("https://example.invalid/buy", CustomizeClient.OrderPage);
                Assert.Equal("https://example.invalid/biz", CustomizeClient.BuyBusinessMobileTransPage);
                Assert.False(CustomizeClient.EnabelAD);
                Assert.True(CustomizeClient.EnableUpdate);
                // TipsEnable and HomePage have no entry in the file, so they read false and ""
                // rather than throwing.
                Assert.False(CustomizeClient.TipsEnable);
                // "Disable" maps to CBSJumpType.Disable. Later the lower-case "jump" in DEU maps
                // to Jump, so the enum parsing ignores case.
                Assert.Equal(CBSJumpType.Disable, CustomizeClient.CBSJumpType);
                Assert.Equal(CustomizeType.DR, CustomizeClient.CustomizeType);
                Assert.Equal("", CustomizeClient.HomePage);
                // StringInfo and BoolInfo look a setting up by name, and BoolInfo gives false for
                // a name that is absent.
                Assert.Equal("34", CustomizeClient.StringInfo("PID"));
                Assert.False(CustomizeClient.BoolInfo("Nothing"));
                // SupportLanguage lists the language elements in the order they appear in the
                // file.
                Assert.Equal(new[] { "ENG", "DEU" }, CustomizeClient.SupportLanguage);

                // Changing the language after Init re-reads the values. DEU overrides OrderPage
                // and CBSJumpType. CustomizeType, which DEU does not set, becomes None instead of
                // falling back to ENG's DR.
                CustomizeClient.LanguageCode = LanguageCode.DEU;
                Assert.Equal(LanguageCode.DEU, CustomizeClient.LanguageCode);
                Assert.Equal("https://example.invalid/kaufen", CustomizeClient.OrderPage);
                Assert.Equal(CBSJumpType.Jump, CustomizeClient.CBSJumpType);
                Assert.Equal(CustomizeType.None, CustomizeClient.CustomizeType);
                // StringToLanguageCode ignores case and falls back to ENG for a code it does not
                // know.
                Assert.Equal(LanguageCode.FRA, CustomizeClient.StringToLanguageCode("fra"));
                Assert.Equal(LanguageCode.ENG, CustomizeClient.StringToLanguageCode("nope"));

                // A language the file does not hold reads the English branding.
                Assert.True(CustomizeClient.Init(file, LanguageCode.JPN));
                Assert.Equal("34", CustomizeClient.PID);
                Assert.Equal("https://example.invalid/buy", CustomizeClient.OrderPage);
                // Resetting to ENG keeps the static language from reaching other tests.
                CustomizeClient.LanguageCode = LanguageCode.ENG;
            }
        }

        [Fact]
        public void DatabaseCopierIsNotRegistered()
        {
            using (var dir = new TempDir())
            {
                string db = dir.File("a.db");
                using (var helper = new SqliteHelper(db))
                {
                    helper.ExecuteNonQuery("CREATE TABLE t (v TEXT)");
                    helper.ExecuteNonQuery("INSERT INTO t VALUES (@v)", new SqliteParameter("@v", "kept"));
                    // ClearAll on the open database returns -3 and leaves the row in place. For a
                    // source file that does not exist it returns 0.
                    Assert.Equal(-3, helper.ClearAll(db, dir.File("b.db")));
                    Assert.Equal("kept", helper.ExecuteScalar("SELECT v FROM t"));
                }
                Assert.Equal(0, new SqliteHelper(dir.File("x.db")).ClearAll(dir.File("none.db"), dir.File("b.db")));

                // Every copy operation fails here. The resource, dump and import helpers return
                // false, SchemaSqlitedb returns -3, and no dump file is written.
                ICopySqlitedb copy = CopySqlitedbHelper.CreateCopySqlitedb();
                Assert.False(CopySqlitedbHelper.CreateSqliteResource(copy, dir.Path));
                Assert.False(CopySqlitedbHelper.DumpSqlitedb(copy, db, dir.File("dump.sql")));
                Assert.False(CopySqlitedbHelper.ImportSqlScript(copy, dir.File("dump.sql"), db));
                Assert.Equal(-3, copy.SchemaSqlitedb(db, dir.File("schema.sql")));
                // Release is called on the copier before the check that no dump file exists.
                copy.Release();
                Assert.False(File.Exists(dir.File("dump.sql")));
            }
        }

        [Fact]
        public void AdbInterfaces()
        {
            // The enumeration handle is closed with AdbCloseHandle only after the reset and the
            // second walk below, since both need it open.
            IntPtr enumeration = AdbWinAPI.AdbEnumInterfaces(AdbWinAPI.AndroidUSBClassId, false, false, true);
            Assert.NotEqual(IntPtr.Zero, enumeration);
            var info = new AdbWinAPI.AdbInterfaceInfo();
            // size passes the buffer size in by ref and may come back changed. It starts at the
            // managed struct size.
            int size = Marshal.SizeOf(info);
            // The first call returns the interface, and its device_name is kept to reopen it
            // later. The next call returning false means exactly one interface was enumerated.
            Assert.True(AdbWinAPI.AdbNextInterface(enumeration, ref info, ref size));
            Assert.Equal(AdbWinAPI.AndroidUSBClassId, info.class_id);
            string name = info.device_name;
            Assert.False(AdbWinAPI.AdbNextInterface(enumeration, ref info, ref size));
            // The reset restarts the walk, so the overload that writes into raw unmanaged memory
            // receives the first interface again. finally frees that buffer whatever the call
            // does.
            Assert.True(AdbWinAPI.AdbResetInterfaceEnum(enumeration));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Assert.True(AdbWinAPI.AdbNextInterface(enumeration, buffer, ref size));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            Assert.True(AdbWinAPI.AdbCloseHandle(enumeration));

            IntPtr adb = AdbWinAPI.AdbCreateInterfaceByName(name);
            Assert.NotEqual(IntPtr.Zero, adb);
            var serial = new StringBuilder(64);
            // chars passes the StringBuilder capacity in by ref and can come back changed, so it
            // is set again before each call.
            int chars = serial.Capacity;
            Assert.True(AdbWinAPI.AdbGetSerialNumber(adb, serial, ref chars, false));
            var ansiSerial = new StringBuilder(64);
            chars = ansiSerial.Capacity;
            Assert.True(AdbWinAPI.AdbGetSerialNumberAnsi(adb, ansiSerial, ref chars, true));
            // The wide and ANSI serial readers must give the same text.
            Assert.Equal(serial.ToString(), ansiSerial.ToString());
            var interfaceName = new StringBuilder(256);
            chars = interfaceName.Capacity;
            Assert.True(AdbWinAPI.AdbGetInterfaceName(adb, interfaceName, ref chars, false));
            Assert.Equal(name, interfaceName.ToString());

            var device = new AdbWinAPI.USB_DEVICE_DESCRIPTOR();
            Assert.True(AdbWinAPI.AdbGetUsbDeviceDescriptor(adb, ref device));
            var usbInterface = new AdbWinAPI.USB_INTERFACE_DESCRIPTOR();
            Assert.True(AdbWinAPI.AdbGetUsbInterfaceDescriptor(adb, ref usbInterface));
            // The test expects interface class 0xFF, subclass 0x42 and protocol 0x01 for the found
            // interface.
            Assert.Equal(new byte[] { 0xFF, 0x42, 0x01 }, new[] { usbInterface.bInterfaceClass, usbInterface.bInterfaceSubClass, usbInterface.bInterfaceProtocol });
            var configuration = new AdbWinAPI.USB_CONFIGURATION_DESCRIPTOR();
            Assert.True(AdbWinAPI.AdbGetUsbConfigurationDescriptor(adb, ref configuration));
            // Descriptor type 2 is the USB standard's code for a configuration descriptor.
            Assert.Equal(2, configuration.bDescriptorType);
            Assert.True(AdbWinAPI.AdbCloseHandle(adb));

            // This reopens the interface from the device descriptor's vendor and product ids and
            // the interface number. It uses AndroidWinUSBClassId, whereas the enumeration used
            // AndroidUSBClassId.
            IntPtr byIds = AdbWinAPI.AdbCreateInterface(AdbWinAPI.AndroidWinUSBClassId, device.idVendor, device.idProduct, usbInterface.bInterfaceNumber);
            Assert.NotEqual(IntPtr.Zero, byIds);
            Assert.True(AdbWinAPI.AdbCloseHandle(byIds));
        }
    }
}
