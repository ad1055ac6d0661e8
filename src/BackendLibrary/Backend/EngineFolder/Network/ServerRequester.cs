/*
 * Sends HTTP requests to the server and to other sites, using the synchronous BlackBerry requester
 * on that platform and otherwise a RestSharp client wrapped as a task. DoRequestAndGetResponce is
 * the shared path: it asks for gzip, encrypts POST bodies and checks the status. It then returns
 * HTML pages as strings, unzips gzip bytes, and either decrypts POST replies or returns raw GET
 * bytes, turning network failures into library exceptions or null. SendPostRequest builds its URL
 * from persisted server settings, rejects empty or HTML replies and picks a parser by the root
 * element's type attribute.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BackendLibrary;
using RestSharp;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParsers;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder.Network 
{
	public static class ServerRequester
	{
        /// <summary>
        /// The result type depends on the path taken: null on a non-OK status or a swallowed
        /// failure, a string for an HTML page or a decrypted POST reply, and a byte[] for GET.
        /// Callers cast with as, so a GET that hits an HTML page gets back a string, which becomes
        /// null after as byte[].
        /// </summary>
        public static async Task<object> DoRequestAndGetResponce(string uri, Method httpMethod, string request, int timeoutMs)
        {
            byte[] result = null;

            try
            {
                var client = new RestClient();
                client.BaseUrl = new Uri(uri);
                client.Timeout = timeoutMs;
                // ClearHandlers drops RestSharp's content deserializers; this method only reads
                // Content and RawBytes.
                client.ClearHandlers();
                client.FollowRedirects = true;

                // Request
                var restRequest = new RestRequest();
                restRequest.Method = httpMethod;
                restRequest.AddHeader("Accept-Encoding", "gzip");
                restRequest.Timeout = timeoutMs;

                // Only POST carries a body; GET callers in this class pass null for request.
                if (httpMethod == Method.POST)
                {
                    var requestEnc = Com.Google.LP.Util.Util.Encrypt(request);
                    restRequest.AddParameter("application/octet-stream", requestEnc, ParameterType.RequestBody);
                    restRequest.AddHeader("Content-Type", "gzip");
                }

                try
                {
                    // This resolves to the extension method at the end of the class, where a
                    // response with ErrorException faults the task, so transport errors reach the
                    // catch blocks below as exceptions.
                    var response = await client.ExecuteTaskAsync(restRequest);

                    if(response.StatusCode != HttpStatusCode.OK)
                    {
                        // Only non-OK replies write CurrentStatusCode; a later success leaves the
                        // old value in place.
                        CurrentStatusCode = response.StatusCode;
                        if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.InternalServerError)
                            LpLogger.LOG_E("Error status code from server: " + response.StatusCode);
                        else
                            LpLogger.LOG_W("Error status code from server: " + response.StatusCode);
                        // SendPostRequest turns this null into LpNoResponseException, while GET
                        // callers just receive null.
                        return null;
                    }

                    // i.e. Auth error or captive portal
                    if (IsHtmlDocumentForPOST(response.Content))
                        return response.Content;

                    // The HTML check runs on Content before RawBytes is read, so an auth or portal
                    // page comes back as a string for GET as well as POST.
                    result = response.RawBytes;

                    // Check for GZIP encoding.
                    if (Gzip.IsGzipped(result))            
                        result = Gzip.Decompress(result);
                    

                    if(httpMethod == Method.POST)
                        return Com.Google.LP.Util.Util.Decrypt(result);

                    if (httpMethod == Method.GET)
                        return result;
                }
                catch (AggregateException e)
                {
                    // The inner exception is rethrown inside the outer try, so it reaches the
                    // typed catch blocks below instead of the final wrapper as an
                    // AggregateException.
                    throw e.InnerException;
                }

                // Reached only for methods other than GET and POST.
                return null;
            }
            catch (ThreadAbortException)
            {
                
            }
            catch (TaskCanceledException)
            {
                // A cancelled task is treated as a timeout and yields null, not an exception.
                LpLogger.LOG_W("Network task was canselled by timeout");
                return null;
            }
            catch (WebException e)
            { 
				// Strange cafe wi-fi
				if (e.ToString().Contains("System.Net.Sockets.SocketException") && e.ToString().Contains("Connection reset by peer"))
                    throw new LpWiFiCaptivePortalException("Strange cafe wi-fi was found", e);

				// e.g. when WiFi is enabled, but no Internet connection
				if (e.ToString().Contains("Error getting response stream (ReadDone2)"))
                    return null;

				// The message checks above run before this switch. Name resolution and timeouts
				// become LpNoResponseException, and any other status is wrapped with its name in
				// the message.
				switch (e.Status)
				{
					case WebExceptionStatus.NameResolutionFailure:
                        throw new LpNoResponseException("NameResolutionFailure", e);

					case WebExceptionStatus.ProtocolError:
						// ProtocolError without an HttpWebResponse reaches the break and ends in
						// the final return null.
						var httpResponse = e.Response as HttpWebResponse;

						if (httpResponse != null)
						{
							switch (httpResponse.StatusCode)
							{
								case HttpStatusCode.InternalServerError:
									LpLogger.LOG_E("Http response status 500");
									FailEventsHandler.OnInternalErrorCame();
                                    return null;
							}

                            // Only a 500 status is softened to a logged null plus
                            // FailEventsHandler.OnInternalErrorCame; every other HTTP status
                            // throws.
                            throw new LpErrorResponseStatusException();
						}
						break;

					case WebExceptionStatus.Timeout:
                        throw new LpNoResponseException("Timeout was caught", e);

				    default:
                        throw new LpNoResponseException("WebException with status: " + e.Status, e);
				}
			}
			catch (Exception e)
			{
                // Exceptions thrown from the catch blocks above are not caught here, so the
                // captive-portal and no-response exceptions keep their types. Other failures from
                // the try body, such as decryption or decompression errors, are wrapped.
                throw new LpNoResponseException("Unknown network error", e);
			}

            return null;
		}

        /// <summary>
        /// Off BlackBerry this is a plain GET through the shared path, so an HTML reply comes back
        /// as null rather than bytes.
        /// </summary>
        public static async Task<byte[]> SendGetForOtherSite(string url, int timeoutMs = 30000)
        {
            byte[] res = null;

            if (LpBackend.Instance.IsBlackBerry())
                res = ServerRequesterBlackBerry.SendGETRequest(url, timeoutMs);
			else
                res = (await DoRequestAndGetResponce(url, Method.GET, null, timeoutMs)) as byte[];

            return res;
		}

		/// for requesting LPServer from mobile
		public static async Task<byte[]> SendGetRequest(string request, string serverUrl, int timeoutMs = 30000)
		{
            byte[] res = null;

			// The URL is serverUrl and request joined with no separator, so request must bring its
			// own leading path or query characters.
			if (LpBackend.Instance.IsBlackBerry())
				res = ServerRequesterBlackBerry.SendGETRequest(serverUrl + request, timeoutMs);
			else
				res = (await DoRequestAndGetResponce(serverUrl + request, Method.GET, null, timeoutMs)) as byte[];

			return res;
		}

		/// for sending POST requests to LPServer
        public static async Task<Response> SendPostRequest(string request, string type)
		{
            Response resp = null;

            string xmlResponse = null;

            // UseIpAddress chooses between the IP-based and name-based POST URL of the server
            // matched by the persisted ServerUrl. The request type is then appended after a slash,
            // as in UrlPost + "/sync".
            var postUrl = Engine.Instance.PersistenceFields.UseIpAddress ?
            Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).IpUrlPost :
            Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlPost;

			// POSTs wait up to 50000 ms on the shared path, while the BlackBerry path uses its own
			// request timeout.
			if (LpBackend.Instance.IsBlackBerry())
				xmlResponse = ServerRequesterBlackBerry.SendPOSTRequest(postUrl + "/" + type, request);
			else
                xmlResponse = (await DoRequestAndGetResponce(postUrl + "/" + type, Method.POST, request, 50000)) as string;
            
            // Every failure path that returns null ends here, so POST callers see an exception
            // instead of an empty result.
            if (string.IsNullOrEmpty(xmlResponse))
                throw new LpNoResponseException();

            // Lowercasing lets "HTML" match the case-sensitive check; the portal exception is
            // thrown only while connected over WiFi.
            if (IsHtmlDocumentForPOST(xmlResponse.ToLower()) && LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
                throw new LpWiFiCaptivePortalException("Html response for POST and connected via WiFi");

            // Set only after the reply has passed the empty and HTML checks.
            Engine.NetworkState = NetworkState.NormalConnection;

            XDocument xdoc = XDocument.Load(new StringReader(xmlResponse));

            if (xdoc.Root != null)
            {
                var attrType = xdoc.Root.Attribute("type");

                if (attrType != null)
                {
                    var responseType = attrType.Value;

                    // Each known type hands the whole XML string to its own parser. An unknown
                    // type throws LpUnexpectedResponseException quoting the full body.
                    switch (responseType)
                    {
                        case "register":
							resp = new RegisterResponseParser(xmlResponse).Parse();
                            break;
                        case "get-languages":
							resp = new GetLanguagesResponseParser(xmlResponse).Parse();
                            break;
                        case "get-i18n":
							resp = new GetI18NResponseParser(xmlResponse).Parse();
                            break;
                        case "get-cities":
							resp = new GetCitiesResponseParser(xmlResponse).Parse();
                            break;
						case "get-partner-info":
							resp = new GetPartnerInfoResponseParser(xmlResponse).Parse();
							break;
                        case "change-city":
							resp = new ChangeCityResponseParser(xmlResponse).Parse();
                            break;
                        case "change-language":
							resp = new ChangeLanguageResponseParser(xmlResponse).Parse();
                            break;
                        case "sync":
							resp = new SyncResponseParser(xmlResponse).Parse();
                            break;
                        case "log":
							resp = new LogResponseParser(xmlResponse).Parse();
                            break;
                        case "sync-menu":
							resp = new SyncMenuResponseParser(xmlResponse).Parse();
                            break;
                        case "add-delivery-order":
                            resp = new AddDeliveryOrderResponseParser(xmlResponse).Parse();
                            break;
                        case "error":
                            resp = new ErrorResponseParser(xmlResponse).Parse();
                            break;
						case "check-promo-code":
							resp = new CheckPromoCodeResponseParser(xmlResponse).Parse();
							break;
						case "generate-invite-friend-promo-code":
							resp = new GenerateInviteFriendPromoCodeResponseParser(xmlResponse).Parse();
							break;
						case "get-best2pay-token":
                            resp = new GetBest2PayTokenResponseParser(xmlResponse).Parse();
							break;
						case "submit-form":
							resp = new SubmitFormResponseParser(xmlResponse).Parse();
							break;
                        case "restore-account":
                            resp = new RestorePointsResponseParser(xmlResponse).Parse();
                            break;
                        case "request-phone-confirmation-sms-code":
                            resp = new PhoneConfirmationGetSmsCodeResponseParser(xmlResponse).Parse();
                            break;
                        case "confirm-phone":
                            resp = new ConfirmPhoneResponseParser(xmlResponse).Parse();
                            break;
                        case "get-personal-url-token":
                            resp = new GetPersonalUrlTokenResponseParser(xmlResponse).Parse();
                            break;
                        default:
                            throw new LpUnexpectedResponseException("Unexpected response: " + xmlResponse);
                    }
                }
            }

            // Null when the document has no root or the root has no type attribute.
            return resp;
		}

		// Fetches all bytes from the stream
        public static byte[] ReadAllBytes(BinaryReader reader)
		{
			// Reads in 4096-byte chunks until Read returns 0; for 10000 bytes that is 4096, 4096
			// and 1808. ToArray returns exactly the bytes written.
			const int bufferSize = 4096;

            using (var ms = new MemoryStream())
			{
				byte[] buffer = new byte[bufferSize];
				int count;

				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
					ms.Write(buffer, 0, count);

				return ms.ToArray();
			}
		}

		/// <summary>
		/// Static, so every request shares it; it keeps the last non-OK status seen, starting at
		/// OK.
		/// </summary>
		public static HttpStatusCode CurrentStatusCode = HttpStatusCode.OK;

        /// Check if this HTML document if for captive portal. Good for POST requests
        public static bool IsHtmlDocumentForPOST(string response) 
        {
            // A reply starting with "<response" is never taken as HTML even if it contains "html",
            // while "<html><body>login</body></html>" is. Both checks are case-sensitive.
            bool notLp = !response.StartsWith("<response");

            return notLp && response.Contains("html");
        }

        /// Check if this HTML document if for captive portal. Good for SmartPing request
        public static bool IsHtmlDocumentForSmartPing(string response) 
        {
            // Unlike the POST check, any reply containing "html" counts, with no exemption for
            // server replies.
            return response.Contains("html");
        }

        public static bool ImageBytesCorrect(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 2)
                return false;

            // 0x89 0x50 begins the PNG signature; 0xFF 0xD8 is the JPEG start-of-image marker.
            if (bytes[0] == 0x89 && bytes[1] == 0x50)
                return true;

            if (bytes[0] == 0xff && bytes[1] == 0xd8)
                return true;

            // The two bytes are printed as decimal numbers back to back, so 71 and 73 appear as
            // "7173".
            LpLogger.LOG_W("Following bytes are not from image (png or jpg): (bytes: " + bytes[0] + bytes[1] + ")");
            return false;
        }

        /// <summary>
        /// Adapts the callback-based ExecuteAsync into a Task. A non-OK status still completes the
        /// task normally, which is why DoRequestAndGetResponce checks StatusCode itself.
        /// </summary>
        public static Task<IRestResponse> ExecuteTaskAsync(this RestClient client, RestRequest request)
        {
            if (client == null)
                throw new NullReferenceException();
            
            var tcs = new TaskCompletionSource<IRestResponse>();

            // TrySetException and TrySetResult do not throw if the task has already been
            // completed.
            client.ExecuteAsync(request, (response) =>
            {
                try
                {
                    if (response.ErrorException != null)
                    {
                        tcs.TrySetException(response.ErrorException);
                    }
                    else
                    {
                        tcs.TrySetResult(response);
                    }
                }
                catch (Exception e)
                {
                    LpLogger.LOG_E("Some strange exception in ExecuteTaskAsync of WebClient", e);
                }
            });

            return tcs.Task;
        }
	}
}
