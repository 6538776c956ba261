/*
 * Converts a time in a named zone to UTC; the bool result reports success.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZALRELIN.Common
{
    public interface ITimeZoneConvert
    {
        bool ConvertTimeToUTC(DateTime time, string timezone, out DateTime utcTime);
    }    
}
