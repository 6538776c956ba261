/*
 * Checks two static helpers: lookups between file names, extensions, MIME strings, uniform type
 * identifiers and media categories, and conversions between DateTime and seconds counted from
 * several epochs or ISO 8601 text. Each fact calls the helpers directly and compares the results
 * with fixed values. Several conversions give back local times, so the epoch facts build UTC dates
 * and compare after ToUniversalTime.
 */
using System;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class MimeAndDateTests
    {
        [Fact]
        public void MimeCategoryAndUtiFromFileName()
        {
            // The folder part and the upper-case extension are expected not to matter: only the
            // extension of the last segment picks the type, and it is matched without regard to
            // case.
            Assert.Equal("image/jpeg", MimeTypes.MimeTypeByFileName("a/b/Photo.JPG"));
            Assert.Equal(MediaType.Photo, MimeTypes.MediaTypeByFileName("x.jpg"));
            Assert.Equal("public.jpg", MimeTypes.UTIByExtension(".JPG"));
            Assert.Equal("com.compuserve.gif", MimeTypes.UTIByMimeType("image/gif"));
            Assert.Equal("public.png", MimeTypes.UTIByMimeType("image/png"));
            Assert.Equal("mp3", MimeTypes.ExtensionByMimeType("audio/mpeg"));
        }

        [Fact]
        public void UnknownNamesAndMimeFallbacks()
        {
            // Unknown extensions and a null name fall back to Unset rather than throwing or
            // returning null.
            Assert.Equal(MediaType.Unset, MimeTypes.MediaTypeByFileName("x.unknownext"));
            Assert.Equal(MediaType.Unset, MimeTypes.MediaTypeByFileName(null));
            Assert.Null(MimeTypes.MimeTypeByExtension("unknownext"));
            // Expected mappings: text/plain in any case to SMS, text/html to PCM, an arbitrary
            // application subtype to Apps, and an unknown top level such as model to Unset.
            Assert.Equal(MediaType.SMS, MimeTypes.MediaTypeByMimeType("TEXT/PLAIN"));
            Assert.Equal(MediaType.PCM, MimeTypes.MediaTypeByMimeType("text/html"));
            Assert.Equal(MediaType.Apps, MimeTypes.MediaTypeByMimeType("application/x-foo"));
            Assert.Equal(MediaType.Unset, MimeTypes.MediaTypeByMimeType("model/x"));
            Assert.Equal(MimeTypes.PNGImage, MimeTypes.MimeTypeByMediaType(MediaType.Photo));
            // A category with no MIME type gives the empty string, not null, unlike the extension
            // lookup above.
            Assert.Equal("", MimeTypes.MimeTypeByMediaType(MediaType.Contact));
        }

        [Fact]
        public void EpochConversions()
        {
            // 500 seconds after the 2001 epoch is 8 minutes 20 seconds past midnight, which is
            // this date. The other epochs are checked only as round trips, so only the pairing of
            // each conversion with its inverse is pinned, not their offsets.
            var utc = new DateTime(2001, 1, 1, 0, 8, 20, DateTimeKind.Utc);
            Assert.Equal(utc, DateTimeUtils.DateTimeFrom2001(500).ToUniversalTime());
            Assert.Equal(500.0, utc.ToEpoch2001());
            Assert.Equal(utc, DateTimeUtils.DateTimeFrom1970(utc.ToEpoch1970()).ToUniversalTime());
            Assert.Equal(utc, DateTimeUtils.DateTimeFrom1904(utc.ToEpoch1904()).ToUniversalTime());
            Assert.Equal(utc, DateTimeUtils.DateTimeFrom1970M(utc.ToEpoch1970M()).ToUniversalTime());
            // The plain Epoch pair counts whole seconds from 1970 and keeps UTC, so its results
            // are compared without ToUniversalTime; 86400 seconds is exactly one day.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), DateTimeUtils.DateTimeFromEpoch(86400));
            Assert.Equal(86400L, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToEpoch());
        }

        [Fact]
        public void EpochEdgeRules()
        {
            // Zero from 1970 maps to DateTime.MinValue rather than to the epoch itself, and a
            // default DateTime converts back to 0, so zero acts as a no-date marker in both
            // directions.
            Assert.Equal(DateTime.MinValue, DateTimeUtils.DateTimeFrom1970(0));
            Assert.Equal(0.0, new DateTime().ToEpoch1970());
            // Above 1e9 SmartToDateTime counts from 1970, below from 2001.
            Assert.Equal(new DateTime(2001, 9, 9, 1, 46, 41, DateTimeKind.Utc), DateTimeUtils.SmartToDateTime(1000000001).ToUniversalTime());
            // 1 is under the threshold, so it is read as one second past the 2001 epoch.
            Assert.Equal(new DateTime(2001, 1, 1, 0, 0, 1, DateTimeKind.Utc), DateTimeUtils.SmartToDateTime(1).ToUniversalTime());
            // A large negative 2001 value is read as milliseconds.
            Assert.Equal(new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(-1e8), DateTimeUtils.DateTimeFrom2001(-1e11).ToUniversalTime());
        }

        [Fact]
        public void IsoText()
        {
            var utc = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            // ToWasString writes UTC in ISO 8601 with a Z suffix and no fractional seconds.
            Assert.Equal("2020-05-06T07:08:09Z", utc.ToWasString());
            Assert.Equal(utc, DateTimeUtils.DateTimeFromString("2020-05-06T07:08:09Z", DateTime.MinValue).ToUniversalTime());
            // A string of digits is also accepted and read as seconds from 1970; 1588748889 is the
            // same instant as the ISO text above.
            Assert.Equal(utc, DateTimeUtils.DateTimeFromString("1588748889", DateTime.MinValue).ToUniversalTime());
            // Text that cannot be parsed returns the caller's default instead of throwing.
            Assert.Equal(DateTime.MaxValue, DateTimeUtils.DateTimeFromString("not a date", DateTime.MaxValue));
            DateTime parsed;
            // The Try form reports success through its return value instead of falling back to a
            // default.
            Assert.True(DateTimeUtils.TryDateTimeFromString("2020-05-06T07:08:09Z", System.Globalization.DateTimeStyles.AssumeUniversal, out parsed));
            Assert.Equal(utc, parsed.ToUniversalTime());
            Assert.False(DateTimeUtils.TryDateTimeFromString("nope", System.Globalization.DateTimeStyles.None, out parsed));
        }
    }
}
