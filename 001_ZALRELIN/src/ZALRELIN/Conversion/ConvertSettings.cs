/*
 * Holds the options for one conversion run and the encoder parameters that go with them, and
 * stores both in XML. ConvertSettings can start empty, copy another IConvertSettings (cloning its
 * encode parameters), or be read from an element whose attributes match what SaveToXml writes. The
 * encode parameters go into a child element named EncodeParams, which EPEncodeParams reads and
 * writes with the same attribute names. EPEncodeParams.Build picks defaults from the app
 * configuration: H264/AAC for video, with a bitrate derived from the frame size, or MP3 for audio.
 */
using System;
using System.Xml;
using ZALRELIN.Serialization;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
/// <summary>
/// Every path except the XML constructor gives EncodeParams a value. The XML constructor leaves it
/// null when the EncodeParams child is absent, and SaveToXml then fails on its
/// EncodeParams.SaveToXml call.
/// </summary>
public class ConvertSettings
    :IConvertSettings
{
	public ConvertSettings()
	{
		// An empty EPEncodeParams means SaveToXml always has an object to write, with every
		// numeric value zero and every string null.
		EncodeParams = new EPEncodeParams();
	}

	public ConvertSettings(IEncodeParams encodeParams)
	{
        // The reference is stored as given, not copied, so later changes through the caller's
        // object show up here.
        EncodeParams = encodeParams;
	}

    public ConvertSettings(IConvertSettings source)
    {
        // The source's parameters must implement ICloneable or this cast throws
        // InvalidCastException. For EPEncodeParams the clone is a memberwise copy, so the new
        // settings can be edited without touching the source's parameter fields.
        EncodeParams        = (IEncodeParams)((System.ICloneable)source.EncodeParams).Clone();
        OutputLocation        = source.OutputLocation;
        OpenFolderOnComplete= source.OpenFolderOnComplete;
        DeleteOriginalFile  = source.DeleteOriginalFile;
        AddToITunes         = source.AddToITunes;
        Merge               = source.Merge;
        MergedFilename      = source.MergedFilename;
    }

    public ConvertSettings(XmlElement node)
    {
        // GetAttribute returns an empty string for a missing attribute. The string settings then
        // become empty, while bool.Parse on the next lines throws FormatException, so all four
        // boolean attributes must be present.
        OutputLocation = node.GetAttribute("OutputLocation");
        OpenFolderOnComplete = bool.Parse(node.GetAttribute("OpenFolderOnComplete"));
        DeleteOriginalFile = bool.Parse(node.GetAttribute("DeleteOriginalFile"));
        AddToITunes = bool.Parse(node.GetAttribute("AddToITunes"));
        Merge = bool.Parse(node.GetAttribute("Merge"));
        // The attribute is spelled MergedFileName, not like the property; SaveToXml uses the same
        // spelling, and the two must stay matched.
        MergedFilename = node.GetAttribute("MergedFileName");

        XmlElement encodeNode = (XmlElement) XmlUtils.FindChildNode(node, "EncodeParams");
        if (encodeNode != null)
        {
            EncodeParams = EPEncodeParams.FromXml(encodeNode);
        }
    }
    

    /// <summary>
    /// Writes the attribute names the XML constructor reads, and booleans as True/False, which
    /// bool.Parse accepts back.
    /// </summary>
    public void SaveToXml(XmlElement node)
    {
        node.SetAttribute("OutputLocation", OutputLocation);
        node.SetAttribute("OpenFolderOnComplete", OpenFolderOnComplete.ToString());
        node.SetAttribute("DeleteOriginalFile", DeleteOriginalFile.ToString());
        node.SetAttribute("AddToITunes", AddToITunes.ToString());
        node.SetAttribute("Merge", Merge.ToString());
        node.SetAttribute("MergedFileName", MergedFilename);

        {
            XmlElement xmlEncoder = XmlUtils.CheckAddChildElement(node, "EncodeParams");
            EncodeParams.SaveToXml(xmlEncoder);
        }
    }

    public IEncodeParams EncodeParams
    {
        get;
        // Outside code cannot swap the parameter object after construction; it can only change the
        // object's own fields.
        protected set;
    }

    public string OutputLocation
    {
        get;
        set;
    }

    public bool OpenFolderOnComplete
    {
        get;
        set;
    }

    public bool DeleteOriginalFile
    {
        get;
        set;
    }

    public bool AddToITunes
    {
        get;
        set;
    }

    public bool Merge
    {
        get;
        set;
    }

    public string MergedFilename
    {
        get;
        set;
    }
}

public sealed class EPEncodeParams
    : IEncodeParams
    , System.ICloneable
{
    public uint FileFourCC
    {
        get;set;
    }

    public string FormatExt
    {
        get;set;
    }

    public string FormatName;
    public string FormatIcon;
    public string ProfileIcon;

    public int SampleRate
    {
        get;set;
    }

    /// <summary>
    /// Reports true only when a video encoder is set and either dimension is zero. For example,
    /// H264 with 0x480 gives true, and an audio-only setup with VideoEncoder 0 gives false. Setting
    /// true zeroes both dimensions; setting false changes nothing.
    /// </summary>
    public bool KeepOriginalResolution
    {
        get 
        {
            return this.VideoEncoder != 0 && 
                 ( this.VideoWidth == 0 || this.VideoHeight == 0 );
        }

        set 
        {
            if ( value )
            {
                this.VideoWidth = 0;
                this.VideoHeight = 0;
            }
        }
    }

    public EPVideoResizeStyle ResizeStyle
    {
        get;set;
    }

    public EPVideoInterpolationStyle Interpolation
    {
        get;set;
    }

    public int VideoWidth
    {
        get;set;
    }

    public int VideoHeight
    {
        get;set;
    }

    public int AudioBitrate
    {
        get;set;
    }

    public int Channel
    {
        get;set;
    }

    public double FrameRate
    {
        get;set;
    }

    public int VideoBitrate
    {
        get;set;
    }

    public uint AudioEncoder
    {
        get;set;
    }

    public uint VideoEncoder
    {
        get;set;
    }

    public EPTVNorm TVNorm
    {
        get;set;
    }

    public EPMPEGFormat MPEGFormat
    {
        get;set;
    }

    public bool VideoVBR
    {
 	    get;set;
    }

    public bool AudioVBR
    {
 	    get;set;
    }

    public EPEncodeParams()
	{ }

    /// <summary>
    /// Reached only through FromXml. Each numeric, boolean and FourCC attribute must be present and
    /// parseable, or Parse throws. int.Parse and double.Parse use the current culture, as do the
    /// ToString calls in SaveToXml, so FrameRate round-trips only under the same culture. Enum
    /// values are cast without range checks.
    /// </summary>
    private EPEncodeParams( XmlElement node )
    {
        this.FileFourCC = Syromex.Multimedia.MediaUtils.MakeFourCC( node.GetAttribute( "FileFourCC" ) );
        this.SampleRate	= int.Parse( node.GetAttribute( "SampleRate" ) );
        this.ResizeStyle = (EPVideoResizeStyle) int.Parse( node.GetAttribute( "ResizeStyle" ) );
        this.Interpolation = (EPVideoInterpolationStyle) int.Parse( node.GetAttribute( "Interpolation" ) );
        this.VideoWidth	= int.Parse( node.GetAttribute( "VideoWidth" ) );
        this.VideoHeight = int.Parse( node.GetAttribute( "VideoHeight" ) );
        this.AudioBitrate = int.Parse( node.GetAttribute( "AudioBitrate" ) );
        this.Channel = int.Parse( node.GetAttribute( "Channel" ) );
        this.FrameRate = double.Parse( node.GetAttribute( "FrameRate" ) );
        this.VideoBitrate = int.Parse( node.GetAttribute( "VideoBitrate" ) );
        this.AudioEncoder = Syromex.Multimedia.MediaUtils.MakeFourCC( node.GetAttribute( "AudioEncoder" ) );
        this.VideoEncoder = Syromex.Multimedia.MediaUtils.MakeFourCC( node.GetAttribute( "VideoEncoder" ) );
        // TVNorm and MPEGFormat are stored under VideoNorm and VideoFormat; SaveToXml must keep
        // these names.
        this.TVNorm = (EPTVNorm) int.Parse( node.GetAttribute( "VideoNorm" ) );
        this.MPEGFormat = (EPMPEGFormat) int.Parse( node.GetAttribute( "VideoFormat" ) );
        this.VideoVBR = bool.Parse( node.GetAttribute( "VideoVBR" ) );
        this.AudioVBR = bool.Parse( node.GetAttribute( "AudioVBR" ) );
        this.FormatExt = node.GetAttribute( "FormatExt" );
        this.FormatName = node.GetAttribute( "FormatName" );
        this.FormatIcon =  node.GetAttribute( "FormatIcon" );
        this.ProfileIcon = node.GetAttribute( "ProfileIcon" );
    }


    public static EPEncodeParams Build(System.Drawing.Size videoSize, MediaType outputMediaType, MobilePlatformID platform)
    {
        // Audio output is delegated. Any media type other than audio or video gets an all-zero
        // parameter set.
        if (outputMediaType == MediaType.Audio)
            return BuildAudioEncodeParams(platform);
        if (outputMediaType != MediaType.Video)
        {
            return new EPEncodeParams();
        }
        string formatExt = ZALRELIN.Configuration.ZalrelinConfig.AppConfig.Converter.DefaultVideoFormat;
        EPEncodeParams param;
        param = new EPEncodeParams();
        param.FileFourCC = Syromex.Multimedia.MediaUtils.MakeFourCC("AVC ");
        param.VideoEncoder = Syromex.Multimedia.MediaUtils.MakeFourCC("H264");

        var scale = 1.0;
        // High scales the bitrate by 1.5 and Low by 0.5. Normal, and any value not listed here,
        // keeps 1.0.
        switch (ZALRELIN.Configuration.ZalrelinConfig.AppConfig.Converter.Quality)
        {
            case ZALRELIN.Configuration.VideoQuality.High:
                scale = 1.5;
                break;
            case ZALRELIN.Configuration.VideoQuality.Normal:
                break;
            case ZALRELIN.Configuration.VideoQuality.Low:
                scale = 0.5;
                break;
        }
        var frameRate = 24.0;
        // An empty size falls back to 240x320, so the bitrate formula always has a frame to
        // measure.
        if (videoSize.IsEmpty)
            videoSize = new System.Drawing.Size(240, 320);
        var pixelsPerFrame = videoSize.Height * videoSize.Width * 1.5;
        // Bitrate is pixels x 1.5 x fps x scale / 12, with a floor of 90000. For 240x320 at Normal
        // this gives 76800 x 1.5 x 24 / 12 = 230400. At 1920x1080 on High it comes to 3110400 x 24
        // x 1.5 / 12 = 9331200.
        int videoBitrate =  (int) System.Math.Max(90000, pixelsPerFrame * frameRate * scale / 12);

        param.VideoBitrate = videoBitrate;
        param.ResizeStyle = EPVideoResizeStyle.KeepVideoRatio;
        param.FrameRate = frameRate;
        // Orients the output as landscape, with width the larger side: a 240x320 source becomes
        // 320x240. Square sizes pass through unchanged.
        if (videoSize.Height > videoSize.Width)
        {
            param.VideoWidth = videoSize.Height;
            param.VideoHeight = videoSize.Width;
        }
        else
        {
            param.VideoWidth = videoSize.Width;
            param.VideoHeight = videoSize.Height;
        }

        // The video preset pairs H264 with AAC stereo at 44100 Hz and 128000 bps.
        param.AudioEncoder = Syromex.Multimedia.MediaUtils.MakeFourCC("AAC ");
        param.SampleRate = 44100;
        param.Channel = 2;
        param.AudioBitrate = 128000;
        param.FormatExt = formatExt;
        return param;
    }

    /// <summary>
    /// Only audio fields are set, so VideoEncoder stays 0 and KeepOriginalResolution reports false.
    /// </summary>
    public static EPEncodeParams BuildAudioEncodeParams(MobilePlatformID platform)
    {
        EPEncodeParams param = new EPEncodeParams();
        string formatExt = ZALRELIN.Configuration.ZalrelinConfig.AppConfig.Converter.DefaultAudioFormat;
        param.FileFourCC = Syromex.Multimedia.MediaUtils.MakeFourCC("MP3 ");
        param.SampleRate = 44100;
        param.Channel = 2;
        param.AudioBitrate = 128000;
        param.AudioEncoder = Syromex.Multimedia.MediaUtils.MakeFourCC("MP3 ");
        param.FormatExt = formatExt;
        return param;
    }

    public static EPEncodeParams FromXml(System.Xml.XmlElement node)
    {
        EPEncodeParams param = new EPEncodeParams(node);
        return param;
    }

    /// <summary>
    /// Mirrors the private XML constructor. FourCC values are written back as strings via
    /// StringFromFourCC so MakeFourCC can read them, and enums are written as their integer values.
    /// </summary>
    public void SaveToXml(XmlElement node)
    {
        node.SetAttribute("FileFourCC"      , Syromex.Multimedia.MediaUtils.StringFromFourCC(FileFourCC));
        node.SetAttribute("SampleRate"      , SampleRate.ToString());
        node.SetAttribute("ResizeStyle"     , ((int)ResizeStyle).ToString());
        node.SetAttribute("Interpolation"   , ((int)Interpolation).ToString());
        node.SetAttribute("VideoWidth"      , VideoWidth.ToString());
        node.SetAttribute("VideoHeight"     , VideoHeight.ToString());
        node.SetAttribute("AudioBitrate"    , AudioBitrate.ToString());
        node.SetAttribute("Channel"         , Channel.ToString());
        node.SetAttribute("FrameRate"       , FrameRate.ToString());
        node.SetAttribute("VideoBitrate"    , VideoBitrate.ToString());
        node.SetAttribute("AudioEncoder"    , Syromex.Multimedia.MediaUtils.StringFromFourCC(AudioEncoder));
        node.SetAttribute("VideoEncoder"    , Syromex.Multimedia.MediaUtils.StringFromFourCC(VideoEncoder));
        node.SetAttribute("VideoNorm"       , ((int)TVNorm).ToString());
        node.SetAttribute("VideoFormat"     , ((int)MPEGFormat).ToString());
        node.SetAttribute("VideoVBR"        , VideoVBR.ToString());
        node.SetAttribute("AudioVBR"        , AudioVBR.ToString());
        node.SetAttribute("FormatExt"       , FormatExt);
        node.SetAttribute("FormatName"      , FormatName);
        node.SetAttribute("FormatIcon"      , FormatIcon);
        node.SetAttribute("ProfileIcon"     , ProfileIcon);
    }

    #region ICloneable 成员

    /// <summary>
    /// MemberwiseClone copies the numeric, boolean and enum fields, and shares only strings, which
    /// cannot be changed in place. This is what the ConvertSettings copy constructor relies on.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    
    #endregion
}
}
