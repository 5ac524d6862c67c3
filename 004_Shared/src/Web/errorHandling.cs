using System;
using System.Web;

namespace Shared.Web
{
	public class ErrorHandling
	{
		/// <summary>
		/// Joins the messages of the last server error and every inner exception, outermost first,
		/// each ending with ";\n".
		/// </summary>
		public static string getLastErrorMessage()
		{
			HttpContext ctx = HttpContext.Current;
			Exception exc = ctx.Server.GetLastError();

			if (exc != null)
			{
				String message = "";
				while (exc != null)
				{
					message += exc.Message + ";\n";
					exc = exc.InnerException;
				}
				return message;
			}
			return "Unknown error";
		}

		/// <summary>
		/// Builds a text with request path, raw URL and one exception's message and stack; any
		/// failure is returned as text instead of thrown.
		/// </summary>
		public static string getLastErrorDescription()
		{
			try
			{
				// Get a reference to the current Context
				HttpContext ctx = HttpContext.Current;

				// The description will be built as a string first
				string errorMessage =
					"Error in: " + ctx.Request.Path + "\nUrl: " + ctx.Request.RawUrl + "\n\n";

				// Obtain the LastError from the Server
				Exception LastError = ctx.Server.GetLastError();

				if (LastError != null)
				{
					// Get the inner most error message
					Exception baseException = getInnerException(LastError);

					if (baseException != null)
						errorMessage += baseException.Message + " " + baseException.StackTrace;
					else
						errorMessage += "Unknown error";
				}
				else
				{
					errorMessage += "unknown error";
				}

				// now we'll return the string as an output object so
				// our calling function can use it
				return errorMessage;
			}
			catch (Exception e)
			{
				return "Shared.Web.Error.getLastErrorDescription() crashed " +
					e.Message + " " + e.StackTrace;
			}
		}

		/// <summary>
		/// Returns only the first inner exception when there is one, so deeper levels are ignored;
		/// otherwise GetBaseException returns the exception itself.
		/// </summary>
		private static Exception getInnerException(Exception ex)
		{
			// If there isn't an inner exception, we'll use the main one
			if (ex.InnerException != null)
			{
				return ex.InnerException;
			}
			// otherwise we can try to get the actual exception object when
			//  this is the case.
			else
			{
				return ex.GetBaseException();
			}
		}
	}
}
