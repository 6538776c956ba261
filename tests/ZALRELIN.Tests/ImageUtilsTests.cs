/*
 * Checks how ImageUtils places an image in a box for each stretch mode, and how it draws and
 * encodes the result.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class ImageUtilsTests
    {
        [Fact]
        public void FitsEachModeIntoTheBox()
        {
            var box = new Rectangle(0, 0, 100, 100);
            var wide = new Size(200, 100);
            Assert.Equal(new Rectangle(0, 0, 200, 100), ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.Normal, box, wide));
            Assert.Equal(box, ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.Stretch, box, wide));
            // Center keeps the 200x100 size and offsets it by (100-200)/2 = -50; Zoom scales by
            // 0.5 to 100x50 and centres that at y 25.
            Assert.Equal(new Rectangle(-50, 0, 200, 100), ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.Center, box, wide));
            Assert.Equal(new Rectangle(0, 25, 100, 50), ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.Zoom, box, wide));
            // PanScan scales a 400x200 image by 0.5 to fill the box height, giving 200x100, and
            // centres it at x -50.
            Assert.Equal(new Rectangle(-50, 0, 200, 100), ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.PanScan, box, new Size(400, 200)));
            // PanScan shrinks only when the image is larger both ways.
            Assert.Equal(new Rectangle(-50, 25, 200, 50), ImageUtils.ImageRectangleFromSizeMode(StretchSizeMode.PanScan, box, new Size(200, 50)));
        }

        [Fact]
        public void StretchesAndEncodes()
        {
            using (var source = new Bitmap(20, 10))
            {
                using (var g = Graphics.FromImage(source))
                    g.Clear(Color.Red);
                using (Bitmap zoomed = ImageUtils.StretchImage(source, new Size(10, 10), StretchSizeMode.Zoom))
                {
                    Assert.Equal(new Size(10, 10), zoomed.Size);
                    // Zooming 20x10 into 10x10 gives a 10x5 picture centred vertically, so the top
                    // row stays transparent while the centre is red.
                    Assert.Equal(0, zoomed.GetPixel(5, 0).A);
                    Assert.Equal(Color.Red.ToArgb(), zoomed.GetPixel(5, 5).ToArgb());
                    byte[] png = ImageUtils.GetImageData(zoomed, ImageFormat.Png);
                    using (var decoded = Image.FromStream(new MemoryStream(png)))
                        Assert.Equal(new Size(10, 10), decoded.Size);
                }
            }
        }
    }
}
