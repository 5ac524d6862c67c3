/*
 * Base for XML requests sent to a call manager. Each subclass's ToString supplies the request
 * body, which send wraps in a SOAPMessage and sendRIS wraps in a SOAPMessageRIS before posting
 * over HTTP. All sends share the server queue held in the AXLContext. The head server is tried
 * first, a failing server is rotated to the back and the next one is tried, and a server that
 * answers stays at the head for later commands. send reports failure by exception or through an
 * AsyncResults callback, while sendRIS always throws on failure.
 */
using System;
using Microsoft.Win32;

using Shared.DataStructures;
using Shared.Net;
using Shared.Logging;

namespace AVVID.AXL
{
	public abstract class AXLCommand
	{
		protected AXLContext	axlContext_;

		protected AXLCommand()
		{
		}

		protected string response_ = "";
		/// <summary>
		/// Passed to every Http call as its retry argument, so it applies to each server in turn
		/// rather than to the command as a whole.
		/// </summary>
		protected int retryAttempts = 4;

		public void setRetryAttemps(int retries)
		{
			retryAttempts = retries;
		}

        #region UNUSED

        /// <summary>
        /// asynchronously send the command
        /// </summary>
        /// <param name="sendResults"></param>    
        public void asyncSend(AsyncResults sendResults)
        {

            // Runs send(object) on a new thread with sendResults as its argument, so the outcome
            // of the posts comes back through handleResultSuccess or handleResultFailed rather
            // than as a return value.
            System.Threading.Thread sendThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(send));
            sendThread.Start(sendResults);

        }


        #endregion
        public virtual string send()
        {
            // send(null) throws when every server fails, so reaching the return means response_
            // holds the reply of the server that answered.
            send(null);
            return (response_);

        }

        public void send(object resultObj)
        {

            // Each command overrides ToString to emit its request body; the version settings from
            // the context go into the envelope.
            SOAPMessage msg = new SOAPMessage(this.ToString(), this.axlContext_.cucm10OrGreater_, this.axlContext_.axlVersion_);

            bool succeeded = false;
            string message = "";

            AsyncResults axlResults = null;
            if (resultObj != null)
            {
                try
                {
                    axlResults = (AsyncResults)resultObj;

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


			// Each pass either breaks on success or moves the head to the back, so Count stays the
			// same and every queued entry is looked at once. Example: with queue [A, B] and A
			// down, A fails and goes to the back, then B answers, leaving [B, A] for the next
			// command.
			for(int i = 0; i < axlContext_.axlCallManagers_.Count; i++)
			{
				if(axlContext_.axlCallManagers_.Peek().Trim() != "")
				{
					string url = string.Format("http://{0}/CCMApi/AXL/V1/soapisapi.dll", axlContext_.axlCallManagers_.Peek().Trim());
                    // Version 5 or 6 servers use the https form on port 8443; the CME check below
                    // runs afterwards and wins when both flags are set.
                    if (axlContext_.callManagerVer5_ || axlContext_.callManagerVer6_)
                    {
                        url = string.Format("https://{0}:8443/axl/", axlContext_.axlCallManagers_.Peek().Trim());
					}
					
					if(axlContext_.callManagerVerCME_)
						url = string.Format("http://{0}/ISApi/AXL/V1/soapisapi.is", axlContext_.axlCallManagers_.Peek().Trim());

					try
					{
						axlContext_.logger_.LogDebug( string.Format("Sending AXL message: [{0}]", msg ));
                        if (!axlContext_.callManagerVerCME_)
						{
							response_ = Http.httpPost(url, msg.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0, 0, 20), retryAttempts);
						}
						else
						{
							response_ = Http.httpPostCME(url, msg.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0, 0, 20), retryAttempts);
						}
										
            			axlContext_.logger_.LogDebug(string.Format("AXL response: [{0}]", response_));
                        succeeded = true;

					}
					catch(Exception ex)
					{
                        message = string.Format("Error sending AXL to Call Manager {0} : {1}", axlContext_.axlCallManagers_.Peek().Trim(), ex);
                        axlContext_.logger_.LogError(message);
						// If response_ contains a SOAP fault, its body is logged; otherwise the
						// exception itself is logged.
						if( isAXLFault(response_) )
						{
							axlContext_.logger_.LogError( response_ );
						}
						else
						{
							axlContext_.logger_.LogError(ex);
						}

						//re-enqueue, so that following commands use a success queue of spublishers.
						string spub = axlContext_.axlCallManagers_.Dequeue();
						axlContext_.axlCallManagers_.Enqueue(spub);
												
						continue;
					}
					// Success leaves this server at the head, so the next command starts with it.
					break;
				}
				else
				{
					// A blank entry goes to the back too, so the next server comes to the head.
					axlContext_.axlCallManagers_.Enqueue(axlContext_.axlCallManagers_.Dequeue());
				}
			} //end for 

            // If every entry is blank, no post is made and the failure message stays empty.
            if (!succeeded)
            {
                if (axlResults != null)
                {

                    axlResults.handleResultFailed(message, axlResults);
                }
                else
                {
                    throw new System.Exception(message);
                }
            }
            else
            {
                if (axlResults != null)
                {
                    axlResults.handleResultSuccess("Success", axlResults);

                }

            }
        }

		public virtual string sendRIS()
		{
			SOAPMessageRIS msg = new SOAPMessageRIS(this.ToString());

			string response = "";
			bool succeeded = false;
			string message = "";

			// Same failover walk as send, but against the realtime service path with no CME
			// variant; the reply is returned from a local variable instead of being stored in
			// response_.
			for( int i = 0; i < axlContext_.axlCallManagers_.Count; i++ )
			{
				if(axlContext_.axlCallManagers_.Peek().Trim() != "")
				{
					axlContext_.logger_.LogDebug( string.Format("Sending AXL message: [{0}]", msg ));
					
					string url = string.Format("http://{0}/Soap/astsvc.dll", axlContext_.axlCallManagers_.Peek().Trim() );

                    if (axlContext_.callManagerVer5_ || axlContext_.callManagerVer6_)
                    {
                        url = string.Format("https://{0}:8443/realtimeservice/services/RisPort", axlContext_.axlCallManagers_.Peek().Trim());
					}

					try{
						response = Http.httpPostSoap( url, msg.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0,0,20), retryAttempts);
						axlContext_.logger_.LogDebug(string.Format("AXL response: {0}", response));
						succeeded = true;

					}
					catch(Exception ex)
					{
						message = string.Format("Error sending AXL to Call Manager {0}", axlContext_.axlCallManagers_.Peek().Trim());
						axlContext_.logger_.LogError(message);
						if( isAXLFault(response) )
						{
							axlContext_.logger_.LogError( response );
						}
						else
						{
							axlContext_.logger_.LogError( ex );
						}

						//re-enqueue, so that following commands use a success queue of spublishers.
						string spub = axlContext_.axlCallManagers_.Dequeue();
						axlContext_.axlCallManagers_.Enqueue(spub);
   
						continue;
					}
					break;
				} 
				else
				{
					axlContext_.axlCallManagers_.Enqueue(axlContext_.axlCallManagers_.Dequeue());
				}
			} // end for

			// Failure is always raised as an exception, so
			// SelectCMDeviceCollection.ExecuteCommands stops at the first command whose servers
			// all fail.
			if( !succeeded )
			{
				throw new Exception ( message );	
			} 
			
			return response;
		}

		protected bool isAXLFault( string axlResponse )
		{
			if( axlResponse.IndexOf("<SOAP-ENV:Fault>" ) != -1 )
				return true;

			return false;
		}
    
		// Convert HTML encoded string to plain text
		public static string HtmlDecode(string input)
		{
			string output = null;
			if (input != null) {
				// &amp; is replaced last so that "&amp;lt;" becomes "&lt;" rather than "<". &quot;
				// becomes a single quote.
				output = input
					.Replace("&quot;", "'")
					.Replace("&gt;", ">")
					.Replace("&lt;", "<")
					.Replace("&nbsp;", " ")
					.Replace("&amp;", "&");	 
			}
			
			return output;
		}

		/// <summary>
		/// Reads a value under HKEY_LOCAL_MACHINE as a string; defaultValue is returned when the
		/// value name is absent.
		/// </summary>
		private string readStringFromRegLM( string keyName, string name, string defaultValue)
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyName);
			return rk.GetValue(name,defaultValue).ToString();
		}
      
	}
}
