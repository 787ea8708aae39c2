/*
 * Sends HTTP GET and POST requests with Basic authentication through HttpWebRequest and reports
 * each outcome as an HttpStatus, so callers get a status code and description back instead of a
 * WebException. DownloadString and UploadString follow the same path: build the URL from
 * ServerParams, optionally attach a credentialed proxy, add the Authorization header, apply a
 * 30-second timeout, and for https install a certificate callback on the static
 * ServicePointManager. Transport and protocol failures go through one mapping: the server's own
 * status when the exception carries a response, 408 for timeouts, and 400 otherwise. Only
 * UploadString writes request and response headers to the log, through PrintRequest and
 * PrintResponse.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;

namespace AgentUtil
{
    /// <summary>
    /// Has no fields; the only state its methods change outside their locals is the static
    /// ServicePointManager configuration.
    /// </summary>
    class HttpUtil
    {
        /// <summary>
        /// Accepts the server certificate only when SslPolicyErrors is None (name matches, chain
        /// builds, certificate present); returning false fails the TLS handshake, the resulting
        /// WebException has a status outside the first group the catch blocks test, and the call
        /// reports BadRequest.
        /// </summary>
        private static Boolean OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Writes the request's settings and headers to the log before the body is sent; a logging
        /// failure is caught here so it cannot abort the request.
        /// </summary>
        private void PrintRequest(HttpWebRequest request)
        {
            try
            {
                StringBuilder headersToPrint = new StringBuilder();
                foreach (string headerName in request.Headers.AllKeys)
                {
                    // The third argument makes the compare case-insensitive, so "authorization" in
                    // any casing is left out of the logged header list and the Basic credentials
                    // added earlier are not written.
                    if (string.Compare(headerName, "Authorization", true) != 0)
                    {
                        // Each header becomes one "Name: value" line ending in CRLF, which is the
                        // block printed under Request Headers.
                        headersToPrint.Append(headerName).Append(": ").Append(request.Headers[headerName]).Append("\r\n");
                    }
                }

                LoggerUtil.InfoLog("====================================================================");
                LoggerUtil.InfoLog("=====================      REQUEST HEADER      =====================");
                LoggerUtil.InfoLog("====================================================================");
                LoggerUtil.InfoLog("Request Accept                 : {0}", request.Accept);
                LoggerUtil.InfoLog("Request AutomaticDecompression : {0}", request.AutomaticDecompression);
                LoggerUtil.InfoLog("Request IfModifiedSince        : {0}", request.IfModifiedSince);
                LoggerUtil.InfoLog("Request KeepAlive              : {0}", request.KeepAlive);
                LoggerUtil.InfoLog("Request Address                : {0}", request.Address);
                LoggerUtil.InfoLog("Request AuthenticationLevel    : {0}", request.AuthenticationLevel);
                LoggerUtil.InfoLog("Request Connection             : {0}", request.Connection);
                // UploadString sets ContentLength before calling this, so the logged value is the
                // body's byte count rather than -1 (unset).
                LoggerUtil.InfoLog("Request ContentLength          : {0}", request.ContentLength);
                LoggerUtil.InfoLog("Request ContentType            : {0}", request.ContentType);
                LoggerUtil.InfoLog("Request Timeout                : {0}", request.Timeout);
                LoggerUtil.InfoLog("Request TransferEncoding       : {0}", request.TransferEncoding);
                LoggerUtil.InfoLog("Request UserAgent              : {0}", request.UserAgent);
                LoggerUtil.InfoLog("Request Headers                : \n{0}", headersToPrint.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Reads header properties from a live response, so it has to run before the response is
        /// closed; UploadString calls it after reading the body and before Close.
        /// </summary>
        private void PrintResponse(HttpWebResponse response)
        {
            try
            {
                LoggerUtil.InfoLog("====================================================================");
                LoggerUtil.InfoLog("=====================      RESPONSE HEADER      ====================");
                LoggerUtil.InfoLog("====================================================================");
                LoggerUtil.InfoLog("Response LastModified    : {0}", response.LastModified);
                LoggerUtil.InfoLog("Response ContentEncoding : {0}", response.ContentEncoding);
                LoggerUtil.InfoLog("Response ContentLength   : {0}", response.ContentLength);
                LoggerUtil.InfoLog("Response ContentType     : {0}", response.ContentType);
                LoggerUtil.InfoLog("Response Method          : {0}", response.Method);
                LoggerUtil.InfoLog("Response ProtocolVersion : {0}", response.ProtocolVersion);
                LoggerUtil.InfoLog("Response ResponseUri     : {0}", response.ResponseUri);
                LoggerUtil.InfoLog("Response Server          : {0}", response.Server);
                LoggerUtil.InfoLog("Response StatusCode      : {0}", response.StatusCode);
                LoggerUtil.InfoLog("Response StatusDescripn  : {0}", response.StatusDescription);
                // WebHeaderCollection.ToString emits one "Name: value" line per header, ending
                // with a blank line.
                LoggerUtil.InfoLog("Response Headers         : \n{0}", response.Headers.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// This method will use HTTP-GET method to get the data from server.
        /// 
        /// The passed in parameter serverParams is used to generate the url
        /// to use. The URL used will have the following format :
        /// {serverParams.ServerProtocol}://{serverParams.ServerName}:{serverParams.ServerPort}/{urlToObtain}
        /// 
        /// The passed in parameter isProxyEnabled is used to control whether to use the proxy
        /// or not.
        /// 
        /// The passed in parameter proxyParams is used to set the proxy parameters
        /// when the isProxyEnabled parameter is set to true.
        /// 
        /// The dataToGet parameter is populated with the data obtained from the server.
        /// </summary>
        /// <returns>An HttpStatus holding the status code, the status description and the response from the server.</returns>
        public HttpStatus DownloadString(ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, string urlToObtain, ref string dataToGet, string userAgent, AuthParams authParams)
        {
            // retStatus starts as OK with an empty response; if a non-web exception is thrown
            // later, it is returned as BadRequest.
            HttpStatus retStatus = new HttpStatus();
            // Declared outside the try so the value is in scope for the whole method, even though
            // only the try block uses it.
            string requestUrl = string.Empty;

            bool isHttps = false;

            try
            {
                retStatus.httpStatusCode = HttpStatusCode.OK;
                retStatus.responseFromServer = string.Empty;

                // The compare ignores case, so "HTTPS" or "Https" also switches on the certificate
                // settings below.
                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    isHttps = true;
                }

                requestUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToObtain;

                Console.WriteLine("DownloadString : Server URL : {0}", requestUrl);

                // Create picks the handler from the scheme; an unsupported scheme or malformed URL
                // throws here and lands in the generic catch as BadRequest.
                WebRequest requestToServer = WebRequest.Create(requestUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("DownloadString : Setting Proxy.");
                    // The second argument bypasses the proxy for local addresses.
                    IWebProxy proxy = new WebProxy(proxyParams.ProxyServer, true);
                    // These credentials answer the proxy's own challenge; they are separate from
                    // the Authorization header sent to the target server.
                    proxy.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);

                    requestToServer.Proxy = proxy;
                }

                requestToServer.Method = "GET";

                // Adding the Basic Authentication header information here
                string credentialsString = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                // Example: user "a" and password "b" become "a:b", Base64 "YTpi", header "Basic
                // YTpi"; characters outside ISO-8859-1 are turned into '?' before encoding.
                requestToServer.Headers.Add("Authorization", "Basic " + credentialsString);

                // 30000 ms is 30 seconds; when it elapses GetResponse throws a WebException with
                // status Timeout, which becomes RequestTimeout (408).
                requestToServer.Timeout = 30000;

                // The cast assumes an http or https request; a null or empty userAgent leaves the
                // UserAgent property unset.
                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)requestToServer).UserAgent = userAgent;
                }

                // Both settings live on the static ServicePointManager, so they apply to every
                // later request in the process, including plain http ones, and are not reset
                // afterwards.
                if (isHttps)
                {
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
                    ServicePointManager.Expect100Continue = true;
                }

                // GetResponse throws a ProtocolError WebException for statuses of 400 and above,
                // so this block only sees lower codes; the nested using blocks close the reader,
                // stream and response in reverse order.
                using (HttpWebResponse responseFromServer = (HttpWebResponse)requestToServer.GetResponse())
                {
                    using (Stream serverResponseStream = responseFromServer.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(serverResponseStream))
                        {
                            // dataToGet is assigned only here, so on any failure the caller's ref
                            // variable keeps the value it had before the call.
                            dataToGet = reader.ReadToEnd();
                            retStatus.httpStatusDescription = responseFromServer.StatusDescription;
                            retStatus.httpStatusCode = responseFromServer.StatusCode;

                            retStatus.responseFromServer = dataToGet;
                        }
                    }
                }

                // Prints the enum name and its number, for example "OK :: 200".
                Console.WriteLine("DownloadString : Http status Code        : {0} :: {1}", retStatus.httpStatusCode, (int)retStatus.httpStatusCode);
                Console.WriteLine("DownloadString : Http status Description : {0}", retStatus.httpStatusDescription);
                Console.WriteLine("DownloadString : Response From Server    : {0}", retStatus.responseFromServer);
            }
            catch (WebException webException)
            {
                Console.WriteLine("DownloadString : WebException Caught : {0}", webException);
                Console.WriteLine("DownloadString : WebException Status : {0}", webException.Status);
                // These four statuses are checked for an attached response; if none is attached
                // they fall back to BadRequest like any other failure.
                if (webException.Status == WebExceptionStatus.ProtocolError ||
                    webException.Status == WebExceptionStatus.ConnectFailure ||
                    webException.Status == WebExceptionStatus.NameResolutionFailure ||
                    webException.Status == WebExceptionStatus.SendFailure)
                {
                    // The as-cast yields null when the exception has no HTTP response, which
                    // selects the BadRequest branch.
                    var resp = webException.Response as HttpWebResponse;
                    if (resp != null)
                    {
                        Console.WriteLine("DownloadString : WebException : HTTP Status Code : " + (int)resp.StatusCode);
                        Console.WriteLine("DownloadString : WebException : HTTP Status Desc : " + resp.StatusDescription);
                        retStatus.httpStatusCode = resp.StatusCode;
                        retStatus.httpStatusDescription = resp.StatusDescription;
                        // Example: a 404 "Not Found" reply returns code 404 with that description
                        // and an empty responseFromServer, since the error body is never read;
                        // Close releases the connection.
                        resp.Close();
                    }
                    else
                    {
                        retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        retStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if (webException.Status == WebExceptionStatus.Timeout)
                {
                    // Reported as 408 so callers can tell a timeout apart from other failures.
                    retStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    retStatus.httpStatusDescription = "RequestTimeout";
                }
                else
                {
                    // Every other status, such as a certificate rejected by OnValidateCertificate,
                    // is reported as 400 with the literal description "BadRequest".
                    retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    retStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception e)
            {
                // As in UploadString, any non-web failure is reported as BadRequest with an empty
                // response.
                Console.WriteLine("DownloadString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                retStatus.httpStatusDescription = "BadRequest";
                retStatus.responseFromServer = string.Empty;
            }
            // Every path reaches this return; failures are carried in retStatus rather than
            // rethrown.
            return retStatus;
        }

        /// <summary>
        /// The urlToPost parameter is combined with the serverParams parameter
        /// to generate the URL to use when posting the data.
        /// 
        /// The passed in parameter serverParams is used to generate the url
        /// to use. The URL used will have the following format :
        /// {serverParams.ServerProtocol}://{serverParams.ServerName}:{serverParams.ServerPort}/{urlToPost}
        /// 
        /// The passed in parameter isProxyEnabled is used to control whether to use the proxy
        /// or not.
        /// 
        /// The passed in parameter proxyParams is used to set the proxy parameters
        /// when the isProxyEnabled parameter is set to true.
        /// </summary>
        /// <returns>An HttpStatus holding the status code, the status description and the response from the server.</returns>
        public HttpStatus UploadString(ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, string urlToPost, string dataToPost, string userAgent, AuthParams authParams)
        {
            // Set up the same way as in DownloadString: OK with an empty response until the server
            // answers or an exception replaces it.
            HttpStatus retStatus = new HttpStatus();
            string requestUrl = string.Empty;

            bool isHttps = false;

            try
            {
                retStatus.httpStatusCode = HttpStatusCode.OK;
                retStatus.responseFromServer = string.Empty;

                // Case-insensitive, as in DownloadString.
                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    isHttps = true;
                }

                // Same URL layout as DownloadString, with urlToPost as the path.
                requestUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToPost;

                Console.WriteLine("UploadString : Server URL : {0}", requestUrl);
                // Unlike DownloadString, the URL also goes to the log file, not only the console.
                LoggerUtil.InfoLog("UploadString : Server URL : " + requestUrl);

                WebRequest requestToServer = WebRequest.Create(requestUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("UploadString : Setting Proxy.");
                    // Local addresses bypass the proxy, as in DownloadString.
                    IWebProxy proxy = new WebProxy(proxyParams.ProxyServer, true);
                    proxy.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);

                    requestToServer.Proxy = proxy;
                }

                // POST requires a request body, which is written through GetRequestStream further
                // down.
                requestToServer.Method = "POST";

                // Adding the Basic Authentication header information here
                string credentialsString = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                requestToServer.Headers.Add("Authorization", "Basic " + credentialsString);

                // The body is sent as UTF-8 bytes, so the length is a byte count: "é" is one
                // character but two bytes; a null dataToPost throws here and the method returns
                // BadRequest.
                byte[] postData = UTF8Encoding.UTF8.GetBytes(dataToPost);
                requestToServer.Timeout = 30000;

                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)requestToServer).UserAgent = userAgent;
                }

                // Must be set before GetRequestStream opens the stream, because the length cannot
                // change afterwards and the bytes written must match it.
                requestToServer.ContentLength = postData.Length;

                ((HttpWebRequest)requestToServer).CookieContainer = new CookieContainer();

                if (isHttps)
                {
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
                    ServicePointManager.Expect100Continue = true;
                }

                // Logged before the connection opens, with the Authorization header left out by
                // PrintRequest.
                PrintRequest((HttpWebRequest)requestToServer);

                // Opening the request stream makes the connection, so connect, name-resolution and
                // certificate failures can surface here as a WebException.
                Stream requestStream = requestToServer.GetRequestStream();
                requestStream.Write(postData, 0, postData.Length);
                // Closing the stream finishes the body before GetResponse waits for the reply.
                requestStream.Close();

                // As in DownloadString, statuses of 400 and above arrive as a ProtocolError
                // WebException instead of returning here.
                HttpWebResponse httpResponse = (HttpWebResponse)requestToServer.GetResponse();
                retStatus.httpStatusDescription = httpResponse.StatusDescription;
                retStatus.httpStatusCode = httpResponse.StatusCode;

                Console.WriteLine("UploadString : Http status Code        : {0} :: {1}", retStatus.httpStatusCode, (int)retStatus.httpStatusCode);
                Console.WriteLine("UploadString : Http status Description : {0}", retStatus.httpStatusDescription);

                Stream responseStream = httpResponse.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                // The body is read after the status is recorded, so a failure while reading goes
                // to a catch block where its status replaces the one just stored.
                retStatus.responseFromServer = reader.ReadToEnd();
                Console.WriteLine("UploadString : Response From Server    : {0}", retStatus.responseFromServer);

                // Runs while the response is still open so its header properties can still be
                // read.
                PrintResponse(httpResponse);

                // Closed from the reader outward to the response, which releases the connection.
                reader.Close();
                responseStream.Close();
                httpResponse.Close();
            }
            catch (WebException webException)
            {
                Console.WriteLine("UploadString : WebException Caught : {0}", webException);
                Console.WriteLine("UploadString : WebException Status : {0}", webException.Status);
                // Same failure mapping as DownloadString: the server's status when a response is
                // attached, otherwise 408 or 400.
                if (webException.Status == WebExceptionStatus.ProtocolError ||
                    webException.Status == WebExceptionStatus.ConnectFailure ||
                    webException.Status == WebExceptionStatus.NameResolutionFailure ||
                    webException.Status == WebExceptionStatus.SendFailure)
                {
                    // Null when no HTTP response came back, which selects BadRequest below.
                    var resp = webException.Response as HttpWebResponse;
                    if (resp != null)
                    {
                        Console.WriteLine("UploadString : WebException : HTTP Status Code : " + (int)resp.StatusCode);
                        Console.WriteLine("UploadString : WebException : HTTP Status Desc : " + resp.StatusDescription);
                        retStatus.httpStatusCode = resp.StatusCode;
                        retStatus.httpStatusDescription = resp.StatusDescription;
                        // Only the status line is taken from the error response; its body is not
                        // read, so responseFromServer stays empty.
                        resp.Close();
                    }
                    else
                    {
                        retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        retStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if (webException.Status == WebExceptionStatus.Timeout)
                {
                    // Timeouts on the request stream or on the response both end up here.
                    retStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    retStatus.httpStatusDescription = "RequestTimeout";
                }
                else
                {
                    retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    retStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("UploadString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                retStatus.httpStatusCode = HttpStatusCode.BadRequest;
                retStatus.httpStatusDescription = "BadRequest";
                // Cleared so a body read before the failure is not returned with an error status.
                retStatus.responseFromServer = string.Empty;
            }
            return retStatus;
        }
    }
}
