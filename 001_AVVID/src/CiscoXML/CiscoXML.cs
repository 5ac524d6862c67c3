/*
 * Declares the enumerations used by the Cisco XML code: phone models, image layout templates,
 * color modes and input flags.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace AVVID.CiscoXML
{
	#region Enums

	#region PhoneType
    /// <summary>
    /// Values follow declaration order from 0, so PhoneTypeUnknown is 0 and PhoneTypeUndefined is
    /// 35; inserting a model shifts every later value.
    /// </summary>
    public enum PhoneType {
        PhoneTypeUnknown,
        PhoneTypeCisco,
        PhoneType6921,
        PhoneType6941,
        PhoneType6945,
        PhoneType6961,
        PhoneType7905,
        PhoneType7906,
        PhoneType7911,
        PhoneType7912,
        PhoneType7920,
        PhoneType7921,
        PhoneType7925,
        PhoneType7926,
        PhoneType7931,
        PhoneType7937,
        PhoneType7940,
        PhoneType7941,
        PhoneType7941G,
        PhoneType7942,
        PhoneType7945,
        PhoneType7960,
        PhoneType7961,
        PhoneType7961G,
        PhoneType7962,
        PhoneType7965,
        PhoneType7970,
        PhoneType7971,
        PhoneType7975,
        PhoneType8941,
        PhoneType8945,
        PhoneType8961,
        PhoneType9951,
        PhoneType9971,
        PhoneTypeIPCommunicator,
        PhoneTypeUndefined
    };
	#endregion PhoneType

	#region ImageTemplate
	/// <summary>
	/// With no explicit values, ImageUpperRight is 0 and TextOnly is 4.
	/// </summary>
	public enum ImageTemplate 
	{
		ImageUpperRight,
		ImageLeft,
		ImageOnly,
		Watermark,
		TextOnly
	};
	#endregion ImageTemplate

	#region ColorType
	/// <summary>
	/// GrayScale is 0 and Color is 1.
	/// </summary>
	public enum ColorType { GrayScale, Color };
	#endregion ColorType

	#region InputFlags
	/// <summary>
	/// A through P take the values 0 through 6 in the order written.
	/// </summary>
	public enum InputFlags { A, T, N, E, U, L, P };
	#endregion InputFlags

	#endregion Enums
}
