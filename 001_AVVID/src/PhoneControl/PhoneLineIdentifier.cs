/*
 * Pairs a phone GUID with a line GUID to name one line appearance on one phone.
 */
using System;

namespace AVVID.PhoneControl
{
	/// <summary>
	/// Summary description for PhoneLineIdentifier.
	/// </summary>
	public class PhoneLineIdentifier
	{
		public Guid phone_guid ;
		public Guid line_guid ;

		public PhoneLineIdentifier( Guid phone_guid, Guid line_guid )
		{
			this.phone_guid = phone_guid ;
			this.line_guid = line_guid ;
		}

		/// <summary>
		/// Parses both strings with new Guid. Null text throws ArgumentNullException, and malformed
		/// text throws FormatException.
		/// </summary>
		public PhoneLineIdentifier( string phone_guid, string line_guid )
		{
			this.phone_guid = new Guid( phone_guid ) ;
			this.line_guid = new Guid( line_guid ) ;
		}
	}
}
