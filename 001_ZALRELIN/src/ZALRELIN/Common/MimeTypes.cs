/*
 * Maps between file extensions, MIME type strings, ZALRELIN.Device.MediaType categories and type
 * identifier strings, using static tables that are built once and only read afterwards. The
 * file-name methods take the extension with Path.GetExtension and pass it to the extension
 * methods, which trim spaces and leading dots and lowercase it before searching.
 * MediaTypeByExtension tries the direct extension table first and otherwise chains
 * MimeTypeByExtension into MediaTypeByMimeType. The static constructor inverts MimeTypeDictionary
 * into MimeTypeExtensionDictionary, which ExtensionByMimeType and UTIByMimeType depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    public static class MimeTypes
    {
        /// <summary>
        /// Extension-to-category table checked by MediaTypeByExtensionDict before any MIME-based
        /// guess; keys are lowercase and dotless because lookups normalize input that way.
        /// </summary>
        static Dictionary<string, ZALRELIN.Device.MediaType> mediaTypeExtensionDictionary = new Dictionary<string, ZALRELIN.Device.MediaType>()
        {
            {"ogg", ZALRELIN.Device.MediaType.Audio}, //  some audio ogg, some video ogg
            {"ipa", ZALRELIN.Device.MediaType.Apps},
            {"apk", ZALRELIN.Device.MediaType.Apps},
            {"pdf", ZALRELIN.Device.MediaType.EBook},
            {"epub", ZALRELIN.Device.MediaType.EBook},
            {"zip", ZALRELIN.Device.MediaType.Archive}            
        };

        /// <summary>
        /// Exact MIME matches that win over the classification by top-level type in
        /// MediaTypeByMimeType: "application/pdf" would otherwise reach the "application" branch
        /// and become Apps, but here yields EBook. Keys must be lowercase since the input is
        /// lowercased first.
        /// </summary>
        static Dictionary<string, ZALRELIN.Device.MediaType> mediaTypeByMimeTypeDictionary = new Dictionary<string, ZALRELIN.Device.MediaType>()
        {
            {"application/ogg", ZALRELIN.Device.MediaType.Audio},
            {"application/iphone", ZALRELIN.Device.MediaType.Apps},
            {"application/vnd.android.package-archive", ZALRELIN.Device.MediaType.Apps},
            {"application/pdf", ZALRELIN.Device.MediaType.EBook},
            {"application/epub+zip", ZALRELIN.Device.MediaType.EBook},
            {"application/zip", ZALRELIN.Device.MediaType.Archive},
            {"application/smil", ZALRELIN.Device.MediaType.SMS},
            {"application/smi", ZALRELIN.Device.MediaType.SMS},
            {"text/vcard", ZALRELIN.Device.MediaType.Contact},
            {"text/x-vcard", ZALRELIN.Device.MediaType.Contact}
        };

        /// <summary>
        /// Identifiers for MIME types whose identifier is not simply "public." plus the extension;
        /// both UTI methods consult this table first and build "public.&lt;extension&gt;" for
        /// everything else.
        /// </summary>
        static Dictionary<string, string> mimeTypeUTI = new Dictionary<string, string>()
        {
            {"image/gif", "com.compuserve.gif"},             
            {"image/x-icon", "com.microsoft.ico"},
            {"image/bmp", "com.microsoft.bmp"},
            {"video/quicktime", "com.apple.quicktime-movie"},
            {"text/vcard", "public.vcard"},
            {"application/vnd.openxmlformats-officedocument.presentationml.presentation", 
                "org.openxmlformats.presentationml.presentation"},            
            {"application/x-diskcopy", "dyn.age80k5ph"}
        };

        /// <summary>
        /// These are const so MediaTypeByMimeType can use them as switch case labels;
        /// MimeTypeByMediaType returns several of them as the representative type of a category.
        /// </summary>
        public const string PlainText = "text/plain";
        public const string MP4Video = "video/mp4";
        public const string MP3Audio = "audio/mpeg";
        public const string JPEGImage = "image/jpeg";
        public const string PNGImage = "image/png";
        public const string vCardText = "text/vcard";
        public const string AndroidvCardText = "text/x-vcard";
        public const string ePubBook = "application/epub+zip";
        public const string ZipArchive = "application/zip";
        public const string iPhoneApp = "application/iphone";
        public const string SmilText = "application/smil";
        public const string OctetStream = "application/octet-stream";

        /// <summary>
        /// Reverse of MimeTypeDictionary, MIME type to extension, filled by the static constructor;
        /// when several extensions share a MIME type only one of them is kept.
        /// </summary>
        static Dictionary<string, string> MimeTypeExtensionDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Primary extension-to-MIME table keyed by lowercase dotless extension; several extensions
        /// share one MIME type (jpg, jpeg and jpe all give "image/jpeg"), which matters when it is
        /// inverted.
        /// </summary>
        static Dictionary<string, string> MimeTypeDictionary = new Dictionary<string, string>()
        {
            {"3g2", "video/3gpp2"},
            {"3gp", "video/3gpp"},
            {"3gp2", "video/3gpp2"},
            {"3gpp", "video/3gpp"},
            {"mp4", "video/mp4"},
            {"mpe", "video/mpeg"},
            {"mpeg", "video/mpeg"},
            {"mpg", "video/mpeg"},
            {"avi", "video/x-msvideo"},
            {"m4u", "video/vnd.mpegurl"},
            {"mov", "video/quicktime"},
            {"mkv", "video/x-matroska"},
            {"flv", "video/x-flv"},
            {"movie", "video/x-sgi-movie"},
            {"m2t", "video/vnd.dlna.mpeg-tts"},
            {"m2ts", "video/vnd.dlna.mpeg-tts"},
            {"m2v", "video/mpeg"},
            {"mp2v", "video/mpeg"},
            {"wmv", "video/x-ms-wmv"},
            {"asf", "video/x-ms-asf"},
            {"f4v", "video/x-f4v"},
            {"mp3", "audio/mpeg"},  //  MP3Audio
            {"mp2", "audio/mpeg"},
            {"m4a", "audio/mp4a-latm"},
            {"mpa", "audio/mpeg"},
            {"m4b", "audio/x-m4b"},
            {"m4p", "audio/x-m4p"},
            {"m4r", "audio/x-m4r"},
            {"mpga", "audio/mpeg"},
            {"aac", "audio/aac"},
            {"ac3", "audio/ac3"},
            {"aif", "audio/x-aiff"},
            {"aifc", "audio/x-aiff"},
            {"aiff", "audio/x-aiff"},
            {"au", "audio/basic"},
            {"ra", "audio/x-pn-realaudio"},
            {"ram", "audio/x-pn-realaudio"},
            {"wav", "audio/x-wav"},
            {"wma", "audio/x-ms-wma"},
            {"snd", "audio/basic"},
            {"mid", "audio/midi"},
            {"midi", "audio/midi"},
            {"mka", "audio/x-matroska"},
            {"flac", "audio/x-flac"},
            {"amr", "audio/amr"},
            {"ogg", "application/ogg"}, //  some audio ogg, some video ogg
            {"bmp", "image/bmp"},
            {"gif", "image/gif"},
            {"jp2", "image/jp2"},
            {"jpeg", "image/jpeg"}, //  JPEGImage
            {"jpg", "image/jpeg"},            
            {"jpe", "image/jpeg"},
            {"png", "image/png"},       //  PNGImage
            {"tif", "image/tiff"},
            {"tiff", "image/tiff"},
            {"ico", "image/x-icon"},
            {"pic", "image/pict"},
            {"pict", "image/pict"},
            {"wbmp", "image/vnd.wap.wbmp"},
            {"txt", "text/plain"},
            {"htm", "text/html"},
            {"html", "text/html"},
            {"xml", "text/xml"},
            {"vcf", "text/vcard"},
            {"rtf", "text/rtf"},
            {"smi", "application/smil"},
            {"smil", "application/smil"},
            {"ipa", "application/iphone"},
            {"apk", "application/vnd.android.package-archive"},
            {"pdf", "application/pdf"},
            {"epub", "application/epub+zip"},
            {"zip", "application/zip"}
        };

        /// <summary>
        /// Field initializers run before this body, so both dictionaries exist here. The
        /// ContainsKey check keeps the first extension enumerated for each MIME type, so Add never
        /// meets a duplicate key; "video/mpeg", reached from mpe, mpeg, mpg, m2v and mp2v, stores
        /// just one of them.
        /// </summary>
        static MimeTypes()
        {
            foreach (var pair in MimeTypeDictionary)
            {
                if (!MimeTypeExtensionDictionary.ContainsKey(pair.Value))
                {
                    MimeTypeExtensionDictionary.Add(pair.Value, pair.Key);
                }
            }
        }

        /// <summary>
        /// Path.GetExtension keeps the dot, ".mp4" for "clip.mp4", which the extension lookups
        /// strip; a null or empty name gives Unset without touching the tables.
        /// </summary>
        public static ZALRELIN.Device.MediaType MediaTypeByFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string extension = Path.GetExtension(fileName);
                return MediaTypeByExtension(extension);
            }
            return ZALRELIN.Device.MediaType.Unset;
        }

        /// <summary>
        /// A name without an extension yields an empty extension and therefore string.Empty.
        /// </summary>
        public static string MimeTypeByFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string extension = Path.GetExtension(fileName);
                return MimeTypeByExtension(extension);
            }

            return string.Empty;
        }

        /// <summary>
        /// Normalizes " .MP4 " to "mp4" before the lookup. On a miss TryGetValue overwrites
        /// mimeType with null, so an unknown extension returns null and only null or empty input
        /// returns string.Empty.
        /// </summary>
        public static string MimeTypeByExtension(string extension)
        {
            string mimeType = string.Empty;

            if (!string.IsNullOrEmpty(extension))
            {
                string key = extension.Trim().TrimStart('.').ToLower();
                MimeTypeDictionary.TryGetValue(key, out mimeType);
            }

            return mimeType;
        }

        /// <summary>
        /// The lookup is case-sensitive and does not lowercase, so callers pass lowercase text as
        /// UTIByMimeType does; mimeType must not be null because a null dictionary key throws
        /// ArgumentNullException, and a miss returns null.
        /// </summary>
        public static string ExtensionByMimeType(string mimeType)
        {
            string extension = string.Empty;

            MimeTypeExtensionDictionary.TryGetValue(mimeType, out extension);

            return extension;
        }

        /// <summary>
        /// Traces: "video/mp4" gives Video, "application/octet-stream" gives Apps, "text/html"
        /// reaches the inner switch on the full string and gives PCM, and "text/plain" gives SMS. A
        /// null input, such as MimeTypeByExtension returns for an unknown extension, gives Unset.
        /// </summary>
        public static ZALRELIN.Device.MediaType MediaTypeByMimeType(string mimeType)
        {
            ZALRELIN.Device.MediaType mediaType = ZALRELIN.Device.MediaType.Unset;

            if (mimeType != null)
            {
                mimeType = mimeType.ToLower();

                if (mediaTypeByMimeTypeDictionary.TryGetValue(mimeType, out mediaType))
                {
                    return mediaType;
                }

                // Only strings with exactly one slash are classified; others keep the enum default
                // written by the failed table lookup.
                string[] components = mimeType.Split('/');
                if (components.Length == 2)
                {
                    string type = components[0];
                    switch (type)
                    {
                        case "image":
                            mediaType = ZALRELIN.Device.MediaType.Photo;
                            break;
                        case "video":
                            mediaType = ZALRELIN.Device.MediaType.Video;
                            break;
                        case "audio":
                            mediaType = ZALRELIN.Device.MediaType.Audio;
                            break;
                        case "vcard":
                            mediaType = ZALRELIN.Device.MediaType.Contact;
                            break;
                        case "application":
                            mediaType = ZALRELIN.Device.MediaType.Apps;
                            break;
                        case "text":
                            switch (mimeType)
                            {
                                case MimeTypes.PlainText:
                                    mediaType = ZALRELIN.Device.MediaType.SMS;
                                    break;
                                case MimeTypes.vCardText:
                                    mediaType = ZALRELIN.Device.MediaType.Contact;
                                    break;
                                default:
                                    mediaType = ZALRELIN.Device.MediaType.PCM;
                                    break;
                            }
                            break;
                        default:
                            mediaType = ZALRELIN.Device.MediaType.Unset;
                            break;
                    }
                }                               
            }


            return mediaType;
        }

        /// <summary>
        /// One representative MIME type per category, so a round trip is not exact: Photo gives
        /// "image/png" even for a JPEG, and categories without a case, such as Contact, give
        /// string.Empty.
        /// </summary>
        public static string MimeTypeByMediaType(ZALRELIN.Device.MediaType mediaType)
        {
            switch (mediaType)
            {
                case ZALRELIN.Device.MediaType.Video:
                    return MimeTypes.MP4Video;

                case ZALRELIN.Device.MediaType.Audio:
                    return MimeTypes.MP3Audio;

                case ZALRELIN.Device.MediaType.Photo:
                    return MimeTypes.PNGImage;

                case ZALRELIN.Device.MediaType.Apps:
                    return MimeTypes.iPhoneApp;

                case ZALRELIN.Device.MediaType.SMS:
                    return MimeTypes.PlainText;

                case ZALRELIN.Device.MediaType.EBook:
                    return MimeTypes.ePubBook;

                case ZALRELIN.Device.MediaType.Archive:
                    return MimeTypes.ZipArchive;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// "ogg" is found directly as Audio. When the direct result equals Unset, the extension is
        /// resolved through its MIME type, so "mp4" goes through "video/mp4" to Video.
        /// </summary>
        public static ZALRELIN.Device.MediaType MediaTypeByExtension(string extension)
        {
            ZALRELIN.Device.MediaType mediaType = MediaTypeByExtensionDict(extension);
            if (mediaType == ZALRELIN.Device.MediaType.Unset)
            {
                string mimeType = MimeTypeByExtension(extension);
                mediaType = MediaTypeByMimeType(mimeType);
            }
            return mediaType;
        }

        /// <summary>
        /// Null or empty input returns Unset without a lookup; otherwise the result is whatever
        /// TryGetValue writes, the enum's default value on a miss.
        /// </summary>
        static ZALRELIN.Device.MediaType MediaTypeByExtensionDict(string extension)
        {
            ZALRELIN.Device.MediaType mediaType = ZALRELIN.Device.MediaType.Unset;

            if (!string.IsNullOrEmpty(extension))
            {
                string key = extension.Trim().TrimStart('.').ToLower();
                mediaTypeExtensionDictionary.TryGetValue(key, out mediaType);
            }

            return mediaType;
        }

        /// <summary>
        /// Tries the explicit table, then builds "public." plus the extension from the reverse map:
        /// "image/gif" gives "com.compuserve.gif", "image/png" gives "public.png". If both miss,
        /// uti holds the null written by the failed TryGetValue.
        /// </summary>
        public static string UTIByMimeType(string mimeType)
        {
            string uti = string.Empty;

            if (!string.IsNullOrEmpty(mimeType))
            {
                mimeType = mimeType.ToLower();
                if (!mimeTypeUTI.TryGetValue(mimeType, out uti))
                {
                    var extension = ExtensionByMimeType(mimeType);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        uti = string.Format("public.{0}", extension);
                    }                    
                }
            }            

            return uti;
        }

        /// <summary>
        /// The normalized key is reused for the fallback: ".MOV" gives "video/quicktime" and then
        /// "com.apple.quicktime-movie", ".PNG" has no table entry and gives "public.png", and an
        /// unknown "xyz" gives "public.xyz" because a null MIME type also takes the fallback.
        /// </summary>
        public static string UTIByExtension(string extension)
        {
            string uti = string.Empty;
            if (!string.IsNullOrEmpty(extension))
            {
                string key = extension.Trim().TrimStart('.').ToLower();
                string mimeType = MimeTypeByExtension(key);
                if (string.IsNullOrEmpty(mimeType) || !mimeTypeUTI.TryGetValue(mimeType, out uti))
                {
                    uti = string.Format("public.{0}", key);
                }             
            }
            return uti;
        }
    }
}
