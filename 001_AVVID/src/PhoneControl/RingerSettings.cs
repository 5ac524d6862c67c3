namespace AVVID.PhoneControl
{
	/// <summary>
	/// The values for this property are different depending on the CM version.
	/// </summary>
	public enum RingerSettings {
		enable = 0,
		
		/// <summary>
		/// Several names share one value, so converting a value back to a name cannot tell the
		/// versions apart.
		/// </summary>
		cm31Enable = enable,
		cm31Disable = 1,

		cm33Default = 0,
		cm33Disable = 1,
		cm33FlashOnly = 2,
		cm33RingOnce = 3,
		cm33Ring = 4,
		cm33BeepOnly = 5 };
}
