using System;
using CIPIMAGE;

namespace AVVID.CiscoXML
{
	/// <summary>
	/// A wrapper around the classes supplied with the Cisco IP Phone SDK
	/// </summary>
	public class CiscoImage
	{
        /// <summary>
        /// Is the IP phone SDK installed on this machine
        /// </summary>
        /// <returns></returns>
        public static bool ipPhoneSDKInstalled()
        {
            try
            {
                // Instantiation fails when the COM component is not registered, and this is the
                // test.
                ImageProcessor processor = new ImageProcessorClass();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

		/// <summary>
		/// Create an image that can be displayed on an IP Phone
		/// </summary>
		/// <param name="text">Text of the gif image</param>
        /// <param name="imageFilePath">file path to supporting image file (.png, .gif or .bmp)</param>
		/// <param name="gifTemplate">GIF template to use</param>
		/// <param name="phoneType">Model type of the phone which will view the gif</param>
		/// <param name="stretchImage">Whether the supporting image will be stretched to the phone screen size (maintains image proportions)</param>
        /// <param name="centerImage">Whether the supporting image will be centered in the phone screen</param>
        /// <param name="imageFormat">The image format of the gif file</param>
		/// <returns>Returns an image with the specified text and the supporting image from file</returns>
		public static byte[] createImage(string text, string imageFilePath, ImageTemplate gifTemplate, PhoneType phoneType, bool stretchImage, bool centerImage, System.Drawing.Imaging.ImageFormat imageFormat)
		{
			//Get hold of the capabilities of this phone type
			PhoneCapabilities capabilities = new PhoneCapabilities(phoneType);

			// check to see if phone can display images
			if(!capabilities.canDisplayXMLImage)
			{
				// Thrown before any drawing, so unsupported phones never get an image.
				throw new Exception("This phone type cannot display XML images");
			}

			System.Drawing.Bitmap bitmap;

            //Create a blank image surface
            if (imageFormat == System.Drawing.Imaging.ImageFormat.Gif)
			{
                bitmap = new System.Drawing.Bitmap(capabilities.screenWidth, capabilities.screenHeight);
			}
			else
			{
				bitmap = new System.Drawing.Bitmap(capabilities.screenWidth, capabilities.screenHeight);
			}

			//Create a graphics object that will allow us to draw on the bitmap
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);

			//Sort out the position of the iamge and the canvas
			System.Drawing.Rectangle fullRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
			// Gives a white background so undrawn areas are not transparent.
			graphics.FillRectangle(System.Drawing.Brushes.White, fullRectangle);
			// set font size
			System.Drawing.Font font;
			// These models get the larger font.
			if(phoneType == PhoneType.PhoneType7970 || phoneType == PhoneType.PhoneTypeIPCommunicator)
			{
				font = new System.Drawing.Font("Arial", 12);
			}
			else
			{
				font = new System.Drawing.Font("Arial", 7);
			}
			System.Drawing.Brush drawingBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

			// initialise rectangles
			System.Drawing.RectangleF textRectangle, imageRectangle;
			bool drawText = true;
			bool drawImage = true;
			
			//Calculate the areas on the image surface
			switch(gifTemplate)
			{
				case ImageTemplate.ImageOnly:
					textRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
					drawText = false;
					// The image fills the whole screen and no text is drawn.
					imageRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
					break;
				case ImageTemplate.ImageLeft:
					// Text takes the right half and the image the left half.
					textRectangle = new System.Drawing.RectangleF((float)capabilities.screenWidth * 0.5f, 0, (float)capabilities.screenWidth * 0.5f, capabilities.screenHeight);
					imageRectangle = new System.Drawing.RectangleF(0, 0, (float)capabilities.screenWidth *0.5f, capabilities.screenHeight);
					break;
				case ImageTemplate.TextOnly:
					textRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
					// Never drawn because drawImage is false. It is set only so the variable is
					// definitely assigned.
					imageRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
					drawImage = false;
					break;
				case ImageTemplate.Watermark:
					// Text and image share the full screen. The image is drawn first, so the text
					// lies over it.
					textRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
					imageRectangle = new System.Drawing.Rectangle(0, 0, capabilities.screenWidth, capabilities.screenHeight);
					break;
				case ImageTemplate.ImageUpperRight:
				default:
					textRectangle = new System.Drawing.RectangleF(0, 0, (float)capabilities.screenWidth*0.7f, capabilities.screenHeight);
					// The image takes the right 30% and top half; text takes the left 70%. On a
					// 298x168 screen the image area is about 89.4x84 starting at x=208.6.
					imageRectangle = new System.Drawing.RectangleF((float)capabilities.screenWidth*0.7f, 0, (float)capabilities.screenWidth*0.3f, capabilities.screenHeight/2);
					break;
			}

			// The image is drawn before the text so the text stays on top where they overlap.
			if(drawImage)
			{
				// Load the supporting image from file
				System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imageFilePath);
				// Starts at the image's own pixel size at the area's corner. Without stretch or
				// centre it may overflow the area and is clipped only by the bitmap edge.
				System.Drawing.RectangleF drawnImageRect = new System.Drawing.RectangleF(imageRectangle.X, imageRectangle.Y, bmp.Width, bmp.Height);

				if(stretchImage)
				{
					// Stretching goes before centring because centring uses the final size. The
					// other order leaves the stretched image off centre.
					drawnImageRect = proportionalStretch(drawnImageRect, imageRectangle);
				}
				if(centerImage)
				{
					drawnImageRect = center(drawnImageRect, imageRectangle);
				}

				//Draw the supporting image onto the image surface
				graphics.DrawImage(bmp, drawnImageRect);
				bmp.Dispose();
			}
			if(drawText)
			{
				//Draw the text onto the image surface
				graphics.DrawString(text, font, drawingBrush, textRectangle);
			}

			//Create a stream to allow us to save the bitmap
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            
            //Save the bitmap in the requested format
			bitmap.Save(stream, imageFormat);
			graphics.Dispose();
			font.Dispose();
			drawingBrush.Dispose();
			bitmap.Dispose();
			
			//Return the bitmap as a byte array
			return stream.ToArray();
		}

		/// <summary>
		/// Converts a gif image into a valid Cisco Image File (.cip) which can be cached on an IP Phone 
		/// Images MUST be in .gif format to convert to .cip format
		/// </summary>
		/// <param name="gifImage">Image file in .gif byte array format</param>
		/// <returns>An image in Cisco Image File (.cip) format</returns>
		public static string gifToCip(byte[] gifImage)
		{
			// create new image processor
			CIPIMAGE.ImageProcessor processor = new ImageProcessorClass();
			
			// load image into image processor
			processor.LoadGIFFromBuffer(gifImage);

			// check image type
			int imageWidth = 0, imageHeight = 0, colorScreenType = 0, screenSize = 0, backColorIndex = 0;
			// The trim below relies on imageWidth and imageHeight set here. They must hold the
			// loaded GIF's real size.
			processor.GetImageInfo( ref imageWidth, ref imageHeight, ref colorScreenType, ref screenSize, ref backColorIndex );
			// if greyscale
			if(colorScreenType == 1)
			{
				// Runs only when the screen type is 1.
				processor.ColorToGray();
			}
			// if more than 4 colours, reduce the palette
			if(screenSize > 4)
			{
				// Reduces the palette to at most four colours before palette conversion.
				processor.ReducePaletteColors(4);
			}
			// convert to palatable format
			processor.RGBToPalette();	
			// get cip data
			string cipData = processor.SaveCIPDataToBuffer();
			// trim excess
			if((imageWidth * imageHeight) % 4 != 0)
			{
				// Keeps one extra 4-pixel group, two characters each, when the pixel count is not
				// a multiple of four. For 10x10 that is (25+1)*2 = 52 characters.
				cipData = cipData.Substring(0, (((imageWidth * imageHeight)/4)+1) * 2);
			}
			else
			{
				// Each buffer character pair covers four pixels, so 8x8 keeps 64/4*2 = 32
				// characters.
				cipData = cipData.Substring(0, ((imageWidth * imageHeight)/4 * 2));
			}
			return cipData;
		}

		private static System.Drawing.RectangleF proportionalStretch(System.Drawing.RectangleF rectangleToStretch, System.Drawing.RectangleF area)
		{
			System.Drawing.RectangleF returnRect = rectangleToStretch;
			// A zero-height image or area gives an infinite or NaN ratio here, and the drawn
			// rectangle then has no usable size.
			float aspectRatio = rectangleToStretch.Width / rectangleToStretch.Height;
			// Fills the width when the image is wider in proportion than the area. For 200x100
			// into 100x100 the result is 100x50.
			if(aspectRatio > area.Width / area.Height)
			{
				returnRect.Width = area.Width;
				returnRect.Height = area.Width / aspectRatio;
			}
			else
			{
				returnRect.Height = area.Height;
				returnRect.Width = area.Height * aspectRatio;
			}
			return returnRect;
		}

		private static System.Drawing.RectangleF center(System.Drawing.RectangleF rectangleToCenter, System.Drawing.RectangleF area)
		{
			System.Drawing.RectangleF returnRect = rectangleToCenter;
			System.Drawing.PointF areaCenter = new System.Drawing.PointF(area.X + (area.Width / 2), area.Y + (area.Height / 2));
			System.Drawing.PointF originalCenter = new System.Drawing.PointF(rectangleToCenter.X + (rectangleToCenter.Width / 2), rectangleToCenter.Y + (rectangleToCenter.Height / 2));
			// Moves by the gap between the two centres and keeps the size. A 50x50 image at (0,0)
			// in a 100x100 area moves to (25,25).
			returnRect.X += (areaCenter.X - originalCenter.X);
			returnRect.Y += (areaCenter.Y - originalCenter.Y);
			return returnRect;
		}
	}
}
