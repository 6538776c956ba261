/*
 * Registration-check result codes and a callback that receives a result with a message, plus enums
 * for language, customization and jump behaviour.
 */
using System.Runtime.InteropServices;

namespace Syromex.CBS
{
    public enum RegCheckResult
    {
        OK = 0,
        Warning = 1,
        Error = 2,
        Quit = 3,
        Refund = 4
    }

    public delegate void RegCheckCallBack(RegCheckResult CheckResult, [MarshalAs(UnmanagedType.LPWStr)] string Message);

    /// <summary>
    /// Implicit values run from ENG = 0 to ESN = 17, so reordering the members changes their
    /// numbers.
    /// </summary>
    public enum LanguageCode
    {
        ENG,
        CHS,
        CHT,
        ZHH,
        FRA,
        ESP,
        ESM,
        DEU,
        JPN,
        PTG,
        RUS,
        ITA,
        PLK,
        ARG,
        HEB,
        KOR,
        NLD,
        ESN
    }

    public enum CustomizeType
    {
        None = 0,
        Normal = 1,
        DR = 2,
    }

    public enum CBSJumpType
    {
        Disable = 0,
        Jump = 1,
        Hide = 2
    }
}
