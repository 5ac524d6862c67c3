using System;

namespace AVVID.PhoneControl
{
	/// <summary>
	/// Posts one XML document to one phone and records the outcome in the shared AsyncResults
	/// counters and exception list.
	/// </summary>
	public class PostXMLCommand
	{
		public PostXMLCommand(
			string phoneIpAddress, //ip address of phone
			string content,  //content to post
			string userName, //username if auth is turned on on URLs
			string password, //password if auth is turned on on URLs
			TimeSpan waitTime, //how long to wait for a response
			int retryNumber, //how many times to retry
			Shared.DataStructures.AsyncResults asyncResults ) 
		{
			phoneIpAddress_ = phoneIpAddress;
			content_ = content;
			userName_ = userName;
			password_ = password;
			waitTime_ = waitTime;
			retryNumber_ = retryNumber;
			asyncResults_ = asyncResults;
		}

		/// <summary>
		/// send the command asynchronously
		/// </summary>
		public void asyncSend( )
		{
			// New threads are foreground by default, so a pending post keeps the process alive
			// until it finishes.
			System.Threading.Thread thread = new System.Threading.Thread( new System.Threading.ThreadStart(syncSend) );
			thread.Name = "PostXMLCommand to " + phoneIpAddress_;
			thread.Start();
		}
		/// <summary>
		/// send the command synchronously
		/// </summary>
		public void syncSend()
		{
			try 
			{
				string response = PhoneExecute.postXML( phoneIpAddress_, content_, userName_, password_, waitTime_, retryNumber_ );

				// A reply containing CiscoIPPhoneError in any letter case counts as a failure, and
				// so does an empty reply.
				if( response.ToLower().IndexOf("ciscoipphoneerror") != -1 ) 
					throw new Exception("IpPhoneError: " + response);

				if( response == "" )
					throw new Exception("The phone could not be contacted.");

				asyncResults_.IncrementSucceeded(); //indicates the command suceeded

			}
			catch( Exception e )
			{
				// Includes the full posted content and the local time. The password is left out.
				string message = "PostXMLCommand: send: " +
					"Time: " + System.DateTime.Now.ToString() + 
					" EXCEPTION: " + e.Message +
					" PhoneIpAddress: " + phoneIpAddress_ +
					" Trying to send: " + content_ ;

				asyncResults_.exceptions.add(new Exception(message)); //stores the exception in the list
				asyncResults_.IncrementFailed(); //indicate the command failed
			}
		}
		private string phoneIpAddress_;
		private string content_;
		private string userName_;
		private string password_;
		private TimeSpan waitTime_;
		private int retryNumber_;			
		private Shared.DataStructures.AsyncResults asyncResults_;
	}
}
