using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParsers;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder.Network
{
	/// <summary>
	/// Blocking fallback for BlackBerry devices. All state is static, so only one POST can be in
	/// flight at a time.
	/// </summary>
	public class ServerRequesterBlackBerry 
	{
		/* synchronized request sending since (for BlackBerry) only one thread is ensured to work properly */
		private static readonly object 	LockerForGettingResponse = new object();
		private static bool 			_isWaitingResponse 		 = false;
		private static string 			_xmlRequest;
		private static bool				_responseReceived;
		private static HttpWebRequest	_request;
		private static string			_postResponse;

		/* for sending POST requests to LPServer (blackberry only) */
		public static string SendPOSTRequest(string serverUrl, string xmlRequest)
		{
			LpLogger.LOG_D("ServerRequester is starting to send POST request");

            // Concurrent callers would overwrite this shared static state, which is why requests
            // must be sequential.
            _xmlRequest 				 = xmlRequest;
			_request 					 = (HttpWebRequest)WebRequest.Create(serverUrl);
			_request.Method 			 = "POST";
			_request.Timeout 			 = 20000;
			_request.ContentType 		 = "application/x-www-form-urlencoded; charset=UTF-8";
            // These flags must be set before the request starts, so the wait loop below cannot miss
            // a fast callback, nor a fast callback's result be reset.
            _isWaitingResponse 			 = true;
			_responseReceived 			 = false;

			// start to get stream for request
			_request.BeginGetRequestStream(new AsyncCallback(StreamForPOSTRequestCreatedCallback), _request);

			// waiting for response
			// The loop guards against spurious wakeups, and every callback path ends with
			// PulseAll. The request's Timeout does not apply to these asynchronous calls, so a wait
			// that runs out aborts the request, which ends the pending callback with a failure.
			lock (LockerForGettingResponse)
			{
				LpLogger.LOG_D("serverRequester is waiting for response");

				while (_isWaitingResponse)
					if (!System.Threading.Monitor.Wait(LockerForGettingResponse, _request.Timeout))
						_request.Abort();
			}

			// The reply is read as UTF-8 text and converted back to bytes before it is decrypted.
			if (_responseReceived)
				return Com.Google.LP.Util.Util.Decrypt(Encoding.UTF8.GetBytes(_postResponse));

			return null;
		}

		private static void StreamForPOSTRequestCreatedCallback(IAsyncResult asynchronousResult)
		{
			try
			{
				// getting request stream
				_request = (HttpWebRequest)asynchronousResult.AsyncState;
				Stream postStream = _request.EndGetRequestStream(asynchronousResult);

				// write data to the stream
				byte[] byteArray = Encoding.UTF8.GetBytes(Com.Google.LP.Util.Util.Encrypt(_xmlRequest));
				try
				{
					postStream.Write(byteArray, 0, byteArray.Length);
					postStream.Flush();
				}
				finally
				{
					postStream.Close();
				}

				// get response
				_request.BeginGetResponse(new AsyncCallback(POSTResponseFromServerReceivedCallback), _request);
			}
			catch (ThreadAbortException)
			{
				_responseReceived = false;
				LpLogger.LOG_W("ServerRequester: could not get POST request stream because of ThreadAbortExeption");
				_isWaitingResponse = false;
				// Every failure path has to pulse the monitor, or the caller would wait forever.
				lock (LockerForGettingResponse)
					 System.Threading.Monitor.PulseAll(LockerForGettingResponse);
			}
			catch (Exception exc)
			{
				_responseReceived = false;
				LpLogger.LOG_E("ServerRequester: could not get POST request stream: " + exc);
				_isWaitingResponse = false;
				lock (LockerForGettingResponse)
					 System.Threading.Monitor.PulseAll(LockerForGettingResponse);
			}
		}

		private static void POSTResponseFromServerReceivedCallback(IAsyncResult asynchronousResult)
		{
			try
			{
				LpLogger.LOG_D("ServerRequester got response for POST request");
				_request = (HttpWebRequest)asynchronousResult.AsyncState;
				HttpWebResponse httpWebResponse = (HttpWebResponse)(_request.EndGetResponse(asynchronousResult));
				if (httpWebResponse == null)
				{
					// The finally block still clears the flag and pulses, so the caller gets null.
					return;
				}

				try
				{
					// read data from response stream
					_postResponse = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
				}
				finally
				{
					// close response, which closes its stream under the reader
					httpWebResponse.Close();
				}

				_responseReceived = true;
			}
			catch (WebException)
			{
				LpLogger.LOG_W("Could not get POST response because of timeout!");
				_responseReceived = false;
			}

			catch (Exception exc)
			{
				LpLogger.LOG_E("ServerRequester: could not get POST response: " + exc);
				_responseReceived = false;
			}
			finally
			{
				// This always runs, so the waiting sender is released on success and on failure
				// alike.
				_isWaitingResponse = false;
				lock (LockerForGettingResponse)
					System.Threading.Monitor.PulseAll(LockerForGettingResponse);
			}
		}

        public static byte[] SendGETRequest(string GETRequest)
		{
			return SendGETRequest(GETRequest, 30000);
		}

        public static byte[] SendGETRequest(string GETRequest, int timeoutMs)
		{
            // DownloadData throws on HTTP or network errors, so the byte count logged below is
            // only reached after a successful download.
            byte[] content = new MyWebClient(timeoutMs).DownloadData(GETRequest);

			LpLogger.LOG_D("ServerRequester received GET response, bytes count: " + content.Length);
			return content;
		}

		private class MyWebClient : System.Net.WebClient
		{
			private int _timeoutMs;

			public MyWebClient(int timeoutMs)
			{
				_timeoutMs = timeoutMs;
			}

			/// <summary>
			/// With this constructor _timeoutMs stays 0, and GetWebRequest then sets a zero
			/// timeout.
			/// </summary>
			public MyWebClient() :
				base()
			{
				
			}

			/// <summary>
			/// WebClient has no timeout property, so the timeout is applied to each request it
			/// creates.
			/// </summary>
			protected override System.Net.WebRequest GetWebRequest(Uri uri)
			{
				var webRequest = base.GetWebRequest(uri);
				webRequest.Timeout = _timeoutMs;
				return webRequest;
			}
		}
    }
}
