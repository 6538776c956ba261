/*
 * Checks that convert settings survive a save to an XML element and a load back, and that encoder
 * presets follow the converter quality held in the app config. Build takes no config argument, yet
 * its output follows config.Converter.Quality and the default formats. So
 * EncoderPresetsFollowTheSettings first creates a config in a temporary folder through
 * AppStart.NewConfig.
 */
using System.Drawing;
using System.Xml;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Conversion;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void SettingsRoundTripThroughXml()
        {
            var settings = new ConvertSettings
            {
                OutputLocation = "/out", OpenFolderOnComplete = true, DeleteOriginalFile = false,
                AddToITunes = true, Merge = true, MergedFilename = "all.mp4"
            };
            var doc = new XmlDocument();
            XmlElement node = doc.CreateElement("Convert");
            settings.SaveToXml(node);
            // Saving twice still leaves a single child element, so SaveToXml replaces what an
            // earlier save wrote instead of appending to it.
            settings.SaveToXml(node);
            Assert.Equal(1, node.ChildNodes.Count);

            var read = new ConvertSettings(node);
            Assert.Equal("/out", read.OutputLocation);
            Assert.True(read.OpenFolderOnComplete);
            Assert.False(read.DeleteOriginalFile);
            Assert.True(read.AddToITunes);
            Assert.True(read.Merge);
            Assert.Equal("all.mp4", read.MergedFilename);
            Assert.IsType<EPEncodeParams>(read.EncodeParams);

            // The copy constructor gives the copy its own encode parameters, while the constructor
            // taking an EPEncodeParams keeps the very instance passed in.
            var copy = new ConvertSettings(read);
            Assert.NotSame(read.EncodeParams, copy.EncodeParams);
            Assert.Equal("all.mp4", copy.MergedFilename);
            var shared = new EPEncodeParams();
            Assert.Same(shared, new ConvertSettings(shared).EncodeParams);

            // Merge is required on read: without the attribute the constructor throws a
            // FormatException or a subtype rather than using a default.
            node.RemoveAttribute("Merge");
            Assert.ThrowsAny<System.FormatException>(() => new ConvertSettings(node));
        }

        [Fact]
        public void EncoderPresetsFollowTheSettings()
        {
            using (var dir = new TempDir())
            {
                ZalrelinConfig config = AppStart.NewConfig(dir.File("settings.xml"));
                config.Converter.Quality = VideoQuality.High;

                // A portrait 1080x1920 size comes back as a target 1920 wide and 1080 high, so the
                // expected width and height are swapped against the input.
                EPEncodeParams video = EPEncodeParams.Build(new Size(1080, 1920), MediaType.Video, MobilePlatformID.Android);
                Assert.Equal(Syromex.Multimedia.MediaUtils.MakeFourCC("AVC "), video.FileFourCC);
                Assert.Equal(0x34363248u, video.VideoEncoder);
                Assert.Equal(9331200, video.VideoBitrate);
                Assert.Equal(1920, video.VideoWidth);
                Assert.Equal(1080, video.VideoHeight);
                Assert.Equal(EPVideoResizeStyle.KeepVideoRatio, video.ResizeStyle);
                Assert.Equal(config.Converter.DefaultVideoFormat, video.FormatExt);
                Assert.False(video.KeepOriginalResolution);

                // Lowering Quality on the shared config changes later Build results: with no size
                // the width drops to 320, and a 10x10 source gets the fixed 90000 asserted below.
                config.Converter.Quality = VideoQuality.Low;
                EPEncodeParams small = EPEncodeParams.Build(Size.Empty, MediaType.Video, MobilePlatformID.Android);
                Assert.Equal(320, small.VideoWidth);
                Assert.Equal(115200, small.VideoBitrate);
                Assert.Equal(90000, EPEncodeParams.Build(new Size(10, 10), MediaType.Video, MobilePlatformID.Android).VideoBitrate);

                EPEncodeParams audio = EPEncodeParams.Build(Size.Empty, MediaType.Audio, MobilePlatformID.iOS);
                Assert.Equal("MP3 ", Syromex.Multimedia.MediaUtils.StringFromFourCC(audio.AudioEncoder));
                Assert.Equal(0u, audio.VideoEncoder);
                Assert.Equal(config.Converter.DefaultAudioFormat, EPEncodeParams.BuildAudioEncodeParams(MobilePlatformID.iOS).FormatExt);
                Assert.Equal(0u, EPEncodeParams.Build(Size.Empty, MediaType.Photo, MobilePlatformID.iOS).FileFourCC);

                var doc = new XmlDocument();
                XmlElement node = doc.CreateElement("EncodeParams");
                video.SaveToXml(node);
                // The encoder is written as its four-character text, not as a number, and FromXml
                // parses that text back to the same value.
                Assert.Equal("H264", node.GetAttribute("VideoEncoder"));
                EPEncodeParams back = EPEncodeParams.FromXml(node);
                Assert.Equal(video.VideoEncoder, back.VideoEncoder);
                Assert.Equal(video.FrameRate, back.FrameRate);
                Assert.Equal(video.ResizeStyle, back.ResizeStyle);
                XmlElement audioNode = doc.CreateElement("EncodeParams");
                audio.SaveToXml(audioNode);
                // An audio preset has VideoEncoder 0, and that zero must also survive the XML
                // round trip.
                Assert.Equal(0u, EPEncodeParams.FromXml(audioNode).VideoEncoder);

                // Changing the clone's width leaves the original at 1920, so Clone does not share
                // state for these fields.
                var clone = (EPEncodeParams)video.Clone();
                clone.VideoWidth = 1;
                Assert.Equal(1920, video.VideoWidth);
                clone.KeepOriginalResolution = true;
                Assert.True(clone.KeepOriginalResolution);
            }
        }
    }
}
