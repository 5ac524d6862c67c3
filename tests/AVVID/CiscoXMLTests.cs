/*
 * Checks the phone XML objects' output, CiscoImage rendering for each template, the GIF to CIP hex
 * conversion, and how model numbers map to phone types and capabilities. read parses an object's
 * ToString so a test can pick out elements; where the exact text matters, the string is compared
 * whole. pictureFile writes a solid red 40x20 PNG to a new temporary path, and the image tests
 * then search the rendered result for red pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using AVVID.CiscoXML;
using Xunit;

namespace Tests.AVVID
{
    public class CiscoXMLTests
    {
        /// <summary>
        /// The argument's ToString must be well-formed XML with a single root; the root element is
        /// returned for querying.
        /// </summary>
        private static XmlElement read(object phoneXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(phoneXml.ToString());
            return document.DocumentElement;
        }

        [Fact]
        public void PhoneXmlObjectsGiveTheirXml()
        {
            CiscoIPPhoneText text = new CiscoIPPhoneText("Alert", "Now", "Fire drill");
            text.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));
            XmlElement textXml = read(text);
            Assert.Equal("Fire drill", textXml["Text"].InnerText);
            // The XPath picks the SoftKeyItem whose Name child is Exit and reads its Position.
            Assert.Equal("3", textXml.SelectSingleNode("SoftKeyItem[Name='Exit']/Position").InnerText);

            CiscoIPPhoneInput input = new CiscoIPPhoneInput("Find", "Name?", "http://host/find");
            // The whole string is compared, so the output must have no XML declaration and no
            // whitespace between elements.
            Assert.Equal("<CiscoIPPhoneInput><Title>Find</Title><Prompt>Name?</Prompt><URL>http://host/find</URL></CiscoIPPhoneInput>", input.ToString());

            CiscoIPItemCollection menu = new CiscoIPItemCollection();
            menu.add(new CiscoIPMenuItem("One", "http://host/1"));
            menu.add(new CiscoIPMenuItem("Two", "http://host/2"));
            Assert.Equal(2, menu.count);
            // The collection's ToString joins its items in the order they were added, with no
            // enclosing element.
            Assert.Equal("<MenuItem><Name>One</Name><URL>http://host/1</URL></MenuItem><MenuItem><Name>Two</Name><URL>http://host/2</URL></MenuItem>", menu.ToString());

            // The execute object puts its URL into an attribute of ExecuteItem, not into a child
            // element.
            Assert.Equal("http://host/page", read(new CiscoIPPhoneExecute("http://host/page"))["ExecuteItem"].GetAttribute("URL"));

            CiscoIPPhoneImage image = new CiscoIPPhoneImage("Call-Alert", "", 0, 0, 133, 65, 2, "FF00");
            image.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Update", "http://host/u", "1"));
            XmlElement imageXml = read(image);
            // The Width and Data arguments given to the constructor come back as the matching
            // child elements.
            Assert.Equal("133", imageXml["Width"].InnerText);
            Assert.Equal("FF00", imageXml["Data"].InnerText);
            Assert.Equal("Update", imageXml["SoftKeyItem"]["Name"].InnerText);
        }

        private static string pictureFile()
        {
            // A GUID file name gives each theory case its own file, so the cases never share or
            // overwrite a picture.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (Bitmap picture = new Bitmap(40, 20))
            {
                using (Graphics g = Graphics.FromImage(picture))
                    g.Clear(Color.Red);
                picture.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Theory]
        [InlineData(ImageTemplate.ImageUpperRight)]
        [InlineData(ImageTemplate.ImageLeft)]
        [InlineData(ImageTemplate.ImageOnly)]
        [InlineData(ImageTemplate.Watermark)]
        [InlineData(ImageTemplate.TextOnly)]
        public void EachTemplateRendersAPhoneSizedImage(ImageTemplate template)
        {
            // For the 7970 the output is 298x168 whatever the template.
            byte[] png = CiscoImage.createImage("Evacuate now", pictureFile(), template, PhoneType.PhoneType7970, true, true, ImageFormat.Png);
            using (Bitmap image = new Bitmap(new MemoryStream(png)))
            {
                Assert.Equal(new Size(298, 168), image.Size);
                // The picture (red) is drawn unless the template is text only; it is stretched into
                // its area and centred there.
                bool red = false;
                // Checks every other pixel in both directions, a quarter of the image; the picture
                // covers far more than one 2x2 cell, so it cannot fall between the samples.
                for (int x = 0; x < image.Width; x += 2)
                    for (int y = 0; y < image.Height; y += 2)
                        red |= image.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
                // Red is expected for four of the five templates; TextOnly must show none.
                Assert.Equal(template != ImageTemplate.TextOnly, red);
            }
        }

        [Fact]
        public void TextOnlyWrapsTheTextWithinTheScreen()
        {
            // 30 copies of "Evacuate" joined by spaces come to 8 x 30 + 29 = 269 characters, far
            // wider than the screen.
            string text = string.Join(" ", Enumerable.Repeat("Evacuate", 30));
            byte[] png = CiscoImage.createImage(text, null, ImageTemplate.TextOnly, PhoneType.PhoneType7970, false, false, ImageFormat.Png);
            using (Bitmap image = new Bitmap(new MemoryStream(png)))
            {
                // One line is about 20 pixels high: wrapped, the text reaches further down.
                bool below = false;
                // Rows 60 to 79 lie below the first three lines of text, so any non-white pixel
                // there means the text wrapped onto further lines.
                for (int x = 0; x < image.Width; x++)
                    for (int y = 60; y < 80; y++)
                        below |= image.GetPixel(x, y).ToArgb() != Color.White.ToArgb();
                Assert.True(below);
            }
        }

        [Fact]
        public void APhoneWithoutImagesIsRefused()
        {
            // An unknown phone type is refused with a plain Exception carrying exactly this
            // message.
            Assert.Equal("This phone type cannot display XML images", Assert.Throws<Exception>(() =>
                CiscoImage.createImage("x", null, ImageTemplate.TextOnly, PhoneType.PhoneTypeUnknown, false, false, ImageFormat.Gif)).Message);
        }

        [Fact]
        public void AGifBecomesCipDataForAGreyPhone()
        {
            // gifToCip depends on the SDK being reported as installed.
            Assert.True(CiscoImage.ipPhoneSDKInstalled());
            PhoneCapabilities phone = new PhoneCapabilities(PhoneType.PhoneType7960);
            byte[] gif = CiscoImage.createImage("Fire", pictureFile(), ImageTemplate.ImageLeft, PhoneType.PhoneType7960, true, false, ImageFormat.Gif);

            // The result is hex text, two characters a byte: 133 x 65 = 8645 pixels give 2161 full
            // bytes plus 1 for the leftover pixel, so 2162 bytes and 4324 characters.
            string cip = CiscoImage.gifToCip(gif);

            // 133x65 pixels, four to a byte, with one more byte for the last pixel.
            Assert.Equal((133 * 65 / 4 + 1) * 2, cip.Length);
            // Four colours at two bits a pixel is why four pixels fit in a byte.
            Assert.Equal(4, phone.colorNumber);
            // The picture on the left is a mid grey (2 a pixel: 0xAA), the text half is white.
            Assert.Equal("AAAAAAAA", cip.Substring(2, 8));
            // The last byte holds only the final pixel and reads 00.
            Assert.Equal("00", cip.Substring(cip.Length - 2));
            // Only upper-case hex digits are allowed, with no separators.
            Assert.Matches("^[0-9A-F]+$", cip);

            // 8x8 pixels fill 16 bytes exactly.
            MemoryStream square = new MemoryStream();
            using (Bitmap picture = new Bitmap(8, 8))
                picture.Save(square, ImageFormat.Gif);
            // 64 pixels divide evenly by 4, so no extra byte is added: 16 bytes and 32 characters,
            // where the formula used above would give 17.
            Assert.Equal(32, CiscoImage.gifToCip(square.ToArray()).Length);
        }

        [Fact]
        public void ModelNumbersMapToPhoneTypesAndTheirScreens()
        {
            Assert.Equal(PhoneType.PhoneType7960, PhoneTypeUtils.getPhoneTypeFromModelNumber(7, PhoneType.PhoneTypeUnknown));
            Assert.Equal(PhoneType.PhoneType7975, PhoneTypeUtils.getPhoneTypeFromModelNumber(437, PhoneType.PhoneTypeUnknown));
            // An unknown model number gives back the default passed in, here PhoneTypeCisco.
            Assert.Equal(PhoneType.PhoneTypeCisco, PhoneTypeUtils.getPhoneTypeFromModelNumber(999999, PhoneType.PhoneTypeCisco));

            PhoneCapabilities grey = new PhoneCapabilities(PhoneType.PhoneType7960);
            Assert.Equal(ColorType.GrayScale, grey.colorType);
            Assert.True(grey.canDisplayXMLImage);
            Assert.False(grey.canDisplayPNGImage);
            PhoneCapabilities wireless = new PhoneCapabilities(PhoneType.PhoneType7921);
            Assert.True(wireless.isCiscoWireless);
            Assert.True(wireless.isCiscoPTT);
            // The wireless phone reports 65536 colours, against the four of the grey 7960 above.
            Assert.Equal(65536, wireless.colorNumber);
        }
    }
}
