// Stand-in for CIPIMAGE, the COM image library of the IP phone SDK (not to be had here): the
// members CiscoImage calls, converting a GIF into the CIP data of a CiscoIPPhoneImage (2 bits a
// pixel, 3 the darkest, four pixels a byte with the first in the low bits, as hex) with
// System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace CIPIMAGE
{
    public interface ImageProcessor
    {
        void LoadGIFFromBuffer(byte[] buffer);
        void GetImageInfo(ref int width, ref int height, ref int colorScreenType, ref int screenSize, ref int backColorIndex);
        void ColorToGray();
        void ReducePaletteColors(int colors);
        void RGBToPalette();
        string SaveCIPDataToBuffer();
    }

    public class ImageProcessorClass : ImageProcessor
    {
        private int width_, height_;
        private Color[] pixels_;
        private byte[] levels_;

        public void LoadGIFFromBuffer(byte[] buffer)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream(buffer)))
            {
                width_ = bitmap.Width;
                height_ = bitmap.Height;
                pixels_ = new Color[width_ * height_];
                for (int y = 0; y < height_; y++)
                    for (int x = 0; x < width_; x++)
                        pixels_[y * width_ + x] = bitmap.GetPixel(x, y);
            }
        }

        /// <summary>
        /// colorScreenType is 1 when some pixel has colour, screenSize the number of distinct
        /// colours, backColorIndex the index of the first pixel's colour among them (in order of
        /// appearance).
        /// </summary>
        public void GetImageInfo(ref int width, ref int height, ref int colorScreenType, ref int screenSize, ref int backColorIndex)
        {
            HashSet<int> colors = new HashSet<int>();
            colorScreenType = 0;
            foreach (Color pixel in pixels_)
            {
                colors.Add(pixel.ToArgb());
                if (pixel.R != pixel.G || pixel.G != pixel.B)
                    colorScreenType = 1;
            }
            width = width_;
            height = height_;
            screenSize = colors.Count;
            backColorIndex = 0;
        }

        public void ColorToGray()
        {
            for (int i = 0; i < pixels_.Length; i++)
            {
                int grey = gray(pixels_[i]);
                pixels_[i] = Color.FromArgb(grey, grey, grey);
            }
        }

        /// <summary>
        /// Rounds each pixel's grey to the nearest of colors evenly spaced levels.
        /// </summary>
        public void ReducePaletteColors(int colors)
        {
            for (int i = 0; i < pixels_.Length; i++)
            {
                int grey = (int)Math.Round(Math.Round(gray(pixels_[i]) * (colors - 1) / 255.0) * 255.0 / (colors - 1));
                pixels_[i] = Color.FromArgb(grey, grey, grey);
            }
        }

        /// <summary>
        /// Maps each pixel to one of the four CIP levels, 0 white to 3 black.
        /// </summary>
        public void RGBToPalette()
        {
            levels_ = new byte[pixels_.Length];
            for (int i = 0; i < pixels_.Length; i++)
                levels_[i] = (byte)(3 - (int)Math.Round(gray(pixels_[i]) * 3 / 255.0));
        }

        public string SaveCIPDataToBuffer()
        {
            StringBuilder data = new StringBuilder();
            for (int i = 0; i < levels_.Length; i += 4)
            {
                int packed = 0;
                for (int j = 0; j < 4 && i + j < levels_.Length; j++)
                    packed |= levels_[i + j] << (2 * j);
                data.Append(packed.ToString("X2"));
            }
            return data.ToString();
        }

        private static int gray(Color pixel)
        {
            return (int)Math.Round(0.299 * pixel.R + 0.587 * pixel.G + 0.114 * pixel.B);
        }
    }
}
