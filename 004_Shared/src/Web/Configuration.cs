namespace Shared.Web
{
	public class Configuration
	{
		/// <summary>
		/// The site's configured base URL, ending with "/": the appSettings key baseUrl of its
		/// web.config.
		/// </summary>
		public static string getBaseUrl()
		{
			return System.Configuration.ConfigurationManager.AppSettings["baseUrl"];
		}
	}
}
