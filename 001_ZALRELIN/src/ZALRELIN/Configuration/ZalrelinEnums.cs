/*
 * NameOrderConfig adds Auto = 0 before the two NameOrder values, so its numbers run one higher
 * than NameOrder's.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;

namespace ZALRELIN.Configuration
{
    #region enum NameOrderConfig
    public enum NameOrder
    {
        GivenFamilyName = 0,
        FamilyGivenName
    }

    public enum NameOrderConfig
    {
        Auto = 0,
        GivenFamilyName = 1,
        FamilyGivenName = 2
    }
    #endregion
}
