/*
 * Fits an image into a target rectangle under a chosen StretchSizeMode and renders or serializes
 * images. StretchImage asks ImageRectangleFromSizeMode where the image should go inside a newSize
 * canvas. It then draws the image there onto a new transparent 32-bit ARGB bitmap.
 * ImageRectangleFromSizeMode is pure geometry and may return a rectangle larger than the client or
 * with negative offsets, which cropping at draw time handles. GetImageData saves an image in a
 * given format into memory and returns the bytes.
 */
using System;

using System.IO;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ZALRELIN.Common
{
	/// <summary>
	/// 图片处理工具类
	/// </summary>
	public static class ImageUtils
	{
		/// <summary>
		/// dpi匹配方式图像大小调整
		/// </summary>
		/// <param name="image"></param>
		/// <param name="newSize"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static Bitmap StretchImage(Image image, Size newSize, StretchSizeMode mode)
		{
			// The placement is computed in canvas coordinates starting at 0,0, so the returned
			// rectangle can be drawn directly.
			Rectangle rcFit = ImageRectangleFromSizeMode(mode, new Rectangle(0, 0, newSize.Width, newSize.Height), image.Size);
			Bitmap bmp = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format32bppArgb);

			using (Graphics g = Graphics.FromImage(bmp))
			{
				// Clearing to transparent leaves any canvas area the image does not cover, such as
				// the bands in Zoom mode, fully transparent.
				g.Clear(Color.Transparent);
				g.InterpolationMode = InterpolationMode.High;
				g.DrawImage(image, rcFit);
			}
			// The caller receives a new Bitmap and is responsible for disposing it.
			return bmp;
		}

		/// <summary>
		/// dpi匹配方式图像调整后的大小
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="client"></param>
		/// <param name="imageSize"></param>
		/// <returns></returns>
		public static Rectangle ImageRectangleFromSizeMode(StretchSizeMode mode, Rectangle client, Size imageSize)
		{
			Rectangle rcResult = client;
			switch (mode)
			{
				case StretchSizeMode.Normal:
					{
						// Normal keeps the client's origin and uses the image's own size, without
						// scaling.
						rcResult.Size = imageSize;
					}
					break;
				// Stretch returns the client rectangle unchanged, so the image fills it and its
				// aspect ratio is ignored.
				case StretchSizeMode.Stretch:
					break;
				case StretchSizeMode.Center:
					{
						// Centering with no scaling, e.g. client 100x100 and image 40x20 give
						// X=30, Y=40. An image larger than the client gets negative offsets and is
						// cropped evenly.
						rcResult.X += (rcResult.Width - imageSize.Width) / 2;
						rcResult.Y += (rcResult.Height - imageSize.Height) / 2;
						rcResult.Size = imageSize;
					}
					break;
				case StretchSizeMode.Zoom:
					{
						Rectangle imageRect = rcResult;

						// The smaller ratio keeps the whole image visible. For example, client
						// 200x100 and image 400x100 give factor 0.5, a 200x50 rectangle at X=0,
						// Y=25.
						double factor = Math.Min((double)imageRect.Width / imageSize.Width, (double)imageRect.Height / imageSize.Height);

						rcResult.Width = (int)(imageSize.Width * factor);
						rcResult.Height = (int)(imageSize.Height * factor);
						rcResult.X = imageRect.Left + (imageRect.Width - rcResult.Width) / 2;
						rcResult.Y = imageRect.Top + (imageRect.Height - rcResult.Height) / 2;
					}
					break;
				case StretchSizeMode.PanScan:
					{
						Rectangle imageRect = rcResult;

						// Scales down only when the image exceeds the client in both dimensions,
						// using the larger ratio so that the client is filled and one side
						// overflows. Otherwise the image keeps its natural size. For example,
						// client 100x100 and image 400x200 give factor 0.5, a 200x100 rectangle at
						// X=-50, Y=0.
						double factor = imageSize.Width > imageRect.Width && imageSize.Height > imageRect.Height
							? Math.Max((double)imageRect.Width / imageSize.Width, (double)imageRect.Height / imageSize.Height)
							: 1.0f;

						// Rounds rather than truncating as Zoom does, so sizes may differ by one
						// pixel between the two modes.
						rcResult.Width = (int)Math.Round(imageSize.Width * factor);
						rcResult.Height = (int)Math.Round(imageSize.Height * factor);
						rcResult.X = imageRect.X + (imageRect.Width - rcResult.Width) / 2;
						rcResult.Y = imageRect.Y + (imageRect.Height - rcResult.Height) / 2;
					}
					break;
			}
			return rcResult;
		}

		/// <summary>
		/// 获取图片的数据
		/// </summary>
		/// <returns></returns>
		public static byte[] GetImageData(Image image, ImageFormat format)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				try
				{
					image.Save(stream, format);
				}
				catch (Exception)
				{
				}
				// If Save threw, the exception is dropped and whatever had been written so far is
				// returned, possibly an empty array.
				return stream.ToArray();
			}
		}

	}
}
