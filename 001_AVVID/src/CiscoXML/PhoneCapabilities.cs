/*
 * Maps a PhoneType to fixed display capabilities: screen size, color depth and kind, image
 * support, and wireless and push-to-talk flags. Everything is set once in the constructor and
 * exposed only through read-only properties. Callers typically get the PhoneType from
 * PhoneTypeUtils.getPhoneTypeFromModelNumber.
 */
using System;

namespace AVVID.CiscoXML
{
	/// <summary>
	/// Summary description for PhoneCapabilities.
	/// </summary>
	public class PhoneCapabilities
	{
		private int screenWidth_ ;
		private int screenHeight_ ;
		private int colorDepth_ ;
		private ColorType colorType_ ;
		private bool canDisplayXMLImage_ ;
		private bool canDisplayPNGImage_ ;
		private bool isCiscoWireless_ ;
		private bool isCiscoPTT_ ;

		public int screenWidth
		{
			get
			{
				return screenWidth_ ;
			}
		}

		public int screenHeight
		{
			get
			{
				return screenHeight_ ;
			}
		}

		public int colorDepth
		{
			get
			{
				return colorDepth_ ;
			}
		}

		/// <summary>
		/// Number of colors is 2 raised to the depth. Depth 1 gives 2, depth 4 gives 16, and depth
		/// 24 gives 16777216, which still fits in an int.
		/// </summary>
		public int colorNumber
		{
			get
			{
				return (int)Math.Pow( 2.0, colorDepth_ ) ;
			}
		}

		public ColorType colorType
		{
			get
			{
				return colorType_ ;
			}
		}

		public bool canDisplayXMLImage
		{
			get
			{
				return canDisplayXMLImage_ ;
			}
		}

		public bool canDisplayPNGImage
		{
			get
			{
				return canDisplayPNGImage_ ;
			}
		}

		public bool isCiscoWireless
		{
			get
			{
				return isCiscoWireless_ ;
			}
		}

		public bool isCiscoPTT
		{
			get
			{
				return isCiscoPTT_ ;
			}
		}

		public PhoneCapabilities( PhoneType phoneType )
		{
			// These defaults are set before the switch because each case assigns only what differs
			// from them.
			canDisplayXMLImage_ = true ;
			canDisplayPNGImage_ = true ;
			isCiscoWireless_ = false ;
			isCiscoPTT_ = false ;
			switch ( phoneType )
			{
				// This model is marked wireless but not push-to-talk, unlike the group below.
				case PhoneType.PhoneType7920:
					screenWidth_ = 128 ;
					screenHeight_ = 59 ;
					colorDepth_ = 1 ;
					colorType_ = ColorType.GrayScale ;
					isCiscoWireless_ = true ;
					break ;
				case PhoneType.PhoneType7921:
				case PhoneType.PhoneType7925:
				case PhoneType.PhoneType7926:
					screenWidth_ = 176 ;
					screenHeight_ = 140 ;
					colorDepth_ = 16 ;
					colorType_ = ColorType.Color ;
					isCiscoWireless_ = true ;
					isCiscoPTT_ = true ;
					break ;
				case PhoneType.PhoneType7970:
				case PhoneType.PhoneType7971:
					screenWidth_ = 298 ;
					screenHeight_ = 168 ;
					colorDepth_ = 12 ;
					colorType_ = ColorType.Color ;
					break ;
				case PhoneType.PhoneType7975:
					screenWidth_ = 298 ;
					screenHeight_ = 168 ;
					colorDepth_ = 16 ;
					colorType_ = ColorType.Color ;
					break ;
                // This group and the next share a 498x289 screen. Only the color depth differs, 24
                // against 16.
                case PhoneType.PhoneType8961:
                case PhoneType.PhoneType9951:
                case PhoneType.PhoneType9971:
                    screenWidth_ = 498;
                    screenHeight_ = 289;
                    colorDepth_ = 24;
                    colorType_ = ColorType.Color;
                    break;
                case PhoneType.PhoneType8941:
                case PhoneType.PhoneType8945:
                    screenWidth_ = 498;
                    screenHeight_ = 289;
                    colorDepth_ = 16;
                    colorType_ = ColorType.Color;
                    break;
				case PhoneType.PhoneTypeIPCommunicator:
					screenWidth_ = 298 ;
					screenHeight_ = 168 ;
					colorDepth_ = 24 ;
					colorType_ = ColorType.Color ;
					break ;
				// These models keep XML image support but lose PNG.
				case PhoneType.PhoneType7940:
				case PhoneType.PhoneType7960:
					screenWidth_ = 133 ;
					screenHeight_ = 65 ;
					colorDepth_ = 2 ;
					colorType_ = ColorType.GrayScale ;
					canDisplayPNGImage_ = false ;
					break ;
				case PhoneType.PhoneType7941:
				case PhoneType.PhoneType7941G:
				case PhoneType.PhoneType7942:
				case PhoneType.PhoneType7961:
				case PhoneType.PhoneType7961G:
				case PhoneType.PhoneType7962:
					screenWidth_ = 298 ;
					screenHeight_ = 144 ;
					colorDepth_ = 4 ;
					colorType_ = ColorType.GrayScale ;
					break ;
				case PhoneType.PhoneType7945:
				case PhoneType.PhoneType7965:
					screenWidth_ = 298 ;
					screenHeight_ = 156 ;
					colorDepth_ = 16 ;
					colorType_ = ColorType.Color ;
					break ;
				// Every type without its own case lands here: 192x53, 1-bit grayscale, with no
				// image support. This includes 7905, 7912, 7931, 7937 and the 69xx types that
				// PhoneTypeUtils can return.
				case PhoneType.PhoneTypeUnknown:
				default:
					screenWidth_ = 192 ;
					screenHeight_ = 53 ;
					colorDepth_ = 1 ;
					colorType_ = ColorType.GrayScale ;
					canDisplayXMLImage_ = false ;
					canDisplayPNGImage_ = false ;
					break ;
			}
		}
	}
}
