/*
 * Conversion job settings: read-only encode parameters plus a settable output location, completion
 * actions, and Merge with its MergedFilename.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    public interface IConvertSettings
    {
        IEncodeParams EncodeParams { get; }
        String OutputLocation { get; set; }
        bool OpenFolderOnComplete { get; set; }
        bool DeleteOriginalFile { get; set; }
        bool AddToITunes { get; set; }
        bool Merge { get; set; }
        String MergedFilename { get; set; }
    }
}
