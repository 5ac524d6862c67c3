/*
 * An Exception type that only passes its message to the base Exception.
 */
using System;

namespace Shared.Licensing
{
	public class UnknownLicenseException : Exception 
	{
		public UnknownLicenseException(string message) : base(message) { }
	}
}
