/*
 * Translates an integer model number into a PhoneType through a chain of equality tests, falling
 * back to the caller's default.
 */
namespace AVVID.CiscoXML
{
	/// <summary>
	/// Summary description for PhoneTypeUtils.
	/// </summary>
	public class PhoneTypeUtils
	{
		/// <summary>
		/// Every tested number is distinct, so the order of the tests does not change the result.
		/// Each number maps to one type, but a type may have several numbers.
		/// </summary>
		public static PhoneType getPhoneTypeFromModelNumber( int modelNumber, PhoneType defaultType )
		{
			if ( modelNumber == 20000 )
			{
				return PhoneType.PhoneType7905 ;
			}
			else if ( modelNumber == 369 )
			{
				return PhoneType.PhoneType7906 ;
			}
			else if ( modelNumber == 307 )
			{
				// 307 and 30007 both give PhoneType7912.
				return PhoneType.PhoneType7912  ;
			}
			else if ( modelNumber == 308 )
			{
				// 308 and 309 give the G variants. PhoneCapabilities treats these the same as 7961
				// and 7941.
				return PhoneType.PhoneType7961G  ;
			}
			else if ( modelNumber == 309 )
			{
				return PhoneType.PhoneType7941G  ;
			}
			else if ( modelNumber == 30007 )
			{
				return PhoneType.PhoneType7912  ;
			}
			else if ( modelNumber == 30002 )
			{
				return PhoneType.PhoneType7920 ;
			}
			else if ( modelNumber == 8 )
			{
				return PhoneType.PhoneType7940 ;
			}
			else if ( modelNumber == 115 )
			{
				return PhoneType.PhoneType7941 ;
			}
			else if ( modelNumber == 7 )
			{
				return PhoneType.PhoneType7960 ;
			}
			else if ( modelNumber == 30018 )
			{
				// 30018 and 119 both give PhoneType7961.
				return PhoneType.PhoneType7961 ;
			}
			else if ( modelNumber == 30006 )
			{
				return PhoneType.PhoneType7970 ;
			}
			else if ( modelNumber == 119 )
			{
				return PhoneType.PhoneType7961 ;
			}
			else if ( modelNumber == 30016 )
			{
				return PhoneType.PhoneTypeIPCommunicator ;
			}
			else if ( modelNumber == 437 ) //7975
			{
				return PhoneType.PhoneType7975 ;
			}
			else if ( modelNumber == 436 ) //7965
			{
				return PhoneType.PhoneType7965 ;
			}
			else if ( modelNumber == 435 ) //7945
			{
				return PhoneType.PhoneType7945 ;
			}
			else if ( modelNumber == 434 ) //7942
			{
				return PhoneType.PhoneType7942 ;
			}
			else if ( modelNumber == 404 ) //7962
			{
				return PhoneType.PhoneType7962 ;
			}
			else if(modelNumber == 348) //7931
			{
				return PhoneType.PhoneType7931 ;
			}
			else if(modelNumber == 365) //7921
			{
				return PhoneType.PhoneType7921 ;
			}
				
			else if(modelNumber == 484) //7925
			{
				return PhoneType.PhoneType7925 ;
			}

			else if(modelNumber == 577) //7926
			{
				return PhoneType.PhoneType7926 ;
			}

			else if(modelNumber == 495) //6921
			{
				return PhoneType.PhoneType6921 ;
			}
			else if(modelNumber == 496) //6941
			{
				return PhoneType.PhoneType6941 ;
			}
			else if(modelNumber == 497) //6961
			{
				return PhoneType.PhoneType6961 ;
			}
			else if(modelNumber == 493) //9971
			{
				return PhoneType.PhoneType9971 ;
			}
			else if(modelNumber == 537) //9951
			{
				return PhoneType.PhoneType9951 ;
			}
            else if (modelNumber == 540) //8961
            {
                return PhoneType.PhoneType8961;
            }
            else if (modelNumber == 564) //6945
            {
                return PhoneType.PhoneType6945;
            }
            else if (modelNumber == 431) //7937
            {
                return PhoneType.PhoneType7937;
            }
            else if (modelNumber == 585) //8945
            {
                return PhoneType.PhoneType8945;
            }
            else if (modelNumber == 586) //8941
            {
                return PhoneType.PhoneType8941;
            }
            
			// Any unlisted number, for example 0, returns defaultType unchanged. Passing
			// PhoneTypeUnknown as the default gives PhoneCapabilities' fallback profile.
			return defaultType ;
		}
	}
}
