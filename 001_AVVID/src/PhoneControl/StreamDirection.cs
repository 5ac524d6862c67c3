namespace AVVID.PhoneControl
{
	/// <summary>
	/// Determines whether if a phone receives in call, or transmits the incall audio or both.
	/// </summary>
	public enum StreamDirection  {
		/// <summary>
		/// Both is Receive | Transmit (1 | 2 = 3), so the values can be tested as bit flags.
		/// </summary>
		StreamDirectionReceive = 1,
		StreamDirectionTransmit = 2,
		StreamDirectionBoth = 3 };
}
