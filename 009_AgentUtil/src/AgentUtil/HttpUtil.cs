/*
 * Sends single HTTP GET and POST requests with HttpWebRequest to a server described by
 * ServerParams. A proxy with credentials is used if enabled, and every request carries a Basic
 * Authorization header built from AuthParams. Each call builds the URL from protocol, host, port
 * and path, sets a 30 second timeout, and for https installs a process-wide certificate callback
 * on ServicePointManager before sending. Failures never surface as exceptions; both methods return
 * an HttpStatus instead. Its code is the server's status on success, the server's error status
 * when a WebException carries a response, RequestTimeout on timeout, and BadRequest in all other
 * cases. UploadString also dumps the request and response headers through PrintRequest and
 * PrintResponse.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace AgentUtil
{
    class HttpUtil
    {
        /// <summary>
        /// Accepts a server certificate only when there is no name mismatch, chain error or missing
        /// certificate. Returning false fails the TLS handshake, which reaches the callers as a
        /// WebException with status TrustFailure.
        /// </summary>
        private static bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Writes the main request properties, then every header as a "Name: value" line ending in
        /// CRLF. Any exception while reading them is logged and swallowed, so this dump cannot stop
        /// the request.
        /// </summary>
        private void PrintRequest(HttpWebRequest request)
        {
            try
            {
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
                LoggerUtil.InfoLog("Request ContentLength          : {0}", request.ContentLength);
                LoggerUtil.InfoLog("Request ContentType            : {0}", request.ContentType);
                LoggerUtil.InfoLog("Request Timeout                : {0}", request.Timeout);
                LoggerUtil.InfoLog("Request TransferEncoding       : {0}", request.TransferEncoding);
                LoggerUtil.InfoLog("Request UserAgent              : {0}", request.UserAgent);
                StringBuilder requestHeaders = new StringBuilder();
                foreach (string headerName in request.Headers.AllKeys)
                {
                    // The Authorization header is matched case-insensitively and replaced by
                    // asterisks, so the Basic credentials the callers add are not written out.
                    string headerValue = string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase) ? "****" : request.Headers[headerName];
                    requestHeaders.Append(headerName).Append(": ").Append(headerValue).Append("\r\n");
                }
                LoggerUtil.InfoLog("Request Headers                : \n{0}", requestHeaders.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch(Exception e)
            {
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Reads only header properties, not the body stream. UploadString calls it after the body
        /// has already been read.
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
                LoggerUtil.InfoLog("Response Headers         : \n{0}", response.Headers.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch(Exception e)
            {
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Issues a GET and returns the body both through dataToGet and in
        /// HttpStatus.responseFromServer. dataToGet is assigned only after a response is read, so
        /// it keeps the caller's value on any failure.
        /// </summary>
        public HttpStatus DownloadString (ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, string urlToObtain, ref string dataToGet, string userAgent, AuthParams authParams)
        {
            HttpStatus httpStatus = new HttpStatus();
            string serverUrl = string.Empty;
            bool isHttpsProtocol = false;

            try
            {
                // Starts as OK with an empty body. Every catch path overwrites the code, so OK
                // survives only when a response was actually read.
                httpStatus.httpStatusCode = HttpStatusCode.OK;
                httpStatus.responseFromServer = string.Empty;

                // The third argument true makes the compare case-insensitive, so "HTTPS" or
                // "Https" also trigger the certificate setup below.
                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    isHttpsProtocol = true;
                }

                serverUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToObtain;
                Console.WriteLine("DownloadString : Server URL : {0}", serverUrl);

                // For http and https URLs this returns an HttpWebRequest, which the later casts
                // rely on. A malformed URL throws here and ends as BadRequest in the general
                // catch.
                WebRequest httpWebRequest = HttpWebRequest.Create(serverUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("DownloadString : Setting Proxy.");
                    // The second argument, true, sends requests to local addresses directly
                    // instead of through the proxy.
                    IWebProxy proxy = new WebProxy(proxyParams.ProxyServer, true);
                    proxy.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);
                    httpWebRequest.Proxy = proxy;
                }

                httpWebRequest.Method = "GET";
                // Example: user "a" and password "b" give "a:b", which encodes to "YTpi".
                // ISO-8859-1 maps each character to one byte, so characters outside that set
                // become '?' before encoding.
                string encoded = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                httpWebRequest.Headers.Add("Authorization", "Basic " + encoded);
                // 30000 ms. When it expires, the WebException status is Timeout and the result
                // becomes RequestTimeout (408).
                httpWebRequest.Timeout = 30000;

                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)(httpWebRequest)).UserAgent = userAgent;
                }

                if (isHttpsProtocol)
                {
                    // This property is static, so it affects every request in the process, not
                    // just this one. It is reassigned on each https call.
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
                    // Also static: later POSTs send "Expect: 100-continue" and wait for the
                    // server's interim reply before sending the body.
                    ServicePointManager.Expect100Continue = true;
                }

                // The stacked using blocks dispose the reader, the stream and the response in
                // reverse order, even if ReadToEnd throws.
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)(httpWebRequest).GetResponse())
                using (Stream httpResponseStream = httpWebResponse.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(httpResponseStream))
                {
                    // With no encoding given, StreamReader decodes as UTF-8 unless a byte order
                    // mark says otherwise; the Content-Type charset is not consulted.
                    dataToGet = streamReader.ReadToEnd();
                    httpStatus.httpStatusDescription = httpWebResponse.StatusDescription;
                    httpStatus.httpStatusCode = httpWebResponse.StatusCode;
                    httpStatus.responseFromServer = dataToGet;
                }
                Console.WriteLine("DownloadString : Http status Code        : {0} :: {1}", httpStatus.httpStatusCode, (int)httpStatus.httpStatusCode);
                Console.WriteLine("DownloadString : Http status Description : {0}", httpStatus.httpStatusDescription);
                Console.WriteLine("DownloadString : Response From Server    : {0}", httpStatus.responseFromServer);
            }
            catch (WebException responseException)
            {
                Console.WriteLine("DownloadString : WebException Caught : {0}", responseException);
                Console.WriteLine("DownloadString : WebException Status : {0}", responseException.Status);

                // These four statuses may carry a server response. A ProtocolError such as 401 or
                // 500 has one, so its real code is reported. Connection, DNS and send failures
                // normally have none and fall back to BadRequest.
                if (responseException.Status == WebExceptionStatus.ProtocolError ||
                    responseException.Status == WebExceptionStatus.ConnectFailure ||
                    responseException.Status == WebExceptionStatus.NameResolutionFailure ||
                    responseException.Status == WebExceptionStatus.SendFailure)
                {
                    var response = responseException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        Console.WriteLine("DownloadString : WebException : HTTP Status Code : " + (int)response.StatusCode);
                        Console.WriteLine("DownloadString : WebException : HTTP Status Desc : " + response.StatusDescription);
                        httpStatus.httpStatusCode = response.StatusCode;
                        httpStatus.httpStatusDescription = response.StatusDescription;
                        // Closing the error response releases its connection.
                        response.Close();
                    }
                    else
                    {
                        httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        httpStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if(responseException.Status == WebExceptionStatus.Timeout)
                {
                    httpStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    httpStatus.httpStatusDescription = "RequestTimeout";
                }
                else 
                {
                    // Any other status, such as TrustFailure when OnValidateCertificate rejects
                    // the certificate, is reported as BadRequest.
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception e)
            {
                // Handles non-web failures, such as a malformed URL, or an InvalidCastException
                // when the scheme is neither http nor https and a user agent is set.
                Console.WriteLine("DownloadString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                httpStatus.httpStatusDescription = "BadRequest";
            }
            return httpStatus;
        }

        /// <summary>
        /// Issues a POST of dataToPost encoded as UTF-8 and returns the status and reply body in
        /// HttpStatus. Unlike DownloadString, it also dumps the full request and response headers.
        /// </summary>
        public HttpStatus UploadString (ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, string urlToPost, string dataToPost, string userAgent, AuthParams authParams)
        {
            HttpStatus httpStatus = new HttpStatus();
            string serverUrl = string.Empty;
            bool isHttpsProtocol = false;

            try
            {
                httpStatus.httpStatusCode = HttpStatusCode.OK;
                httpStatus.responseFromServer = string.Empty;

                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    isHttpsProtocol = true;
                }

                serverUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToPost;
                Console.WriteLine("UploadString : Server URL : {0}", serverUrl);
                LoggerUtil.InfoLog("UploadString : Server URL : " + serverUrl);

                WebRequest httpWebRequest = HttpWebRequest.Create(serverUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("UploadString : Setting Proxy.");
                    IWebProxy proxy = new WebProxy(proxyParams.ProxyServer, true);
                    proxy.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);
                    httpWebRequest.Proxy = proxy;
                }

                httpWebRequest.Method = "POST";
                string encoded = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                httpWebRequest.Headers.Add("Authorization", "Basic " + encoded);
                // ContentLength must be the byte count, not the string length. For example, "é" is
                // one char but two UTF-8 bytes.
                byte[] postArray = Encoding.UTF8.GetBytes(dataToPost);
                httpWebRequest.Timeout = 30000;

                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)(httpWebRequest)).UserAgent = userAgent;
                }

                // Must be set before GetRequestStream, because HttpWebRequest rejects changes to
                // it once the stream is open. The CookieContainer on the next line is new for each
                // call, so cookies from the reply are kept only with this request.
                httpWebRequest.ContentLength = postArray.Length;
                ((HttpWebRequest)(httpWebRequest)).CookieContainer = new CookieContainer();
                
                if (isHttpsProtocol)
                {
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;
                    ServicePointManager.Expect100Continue = true;
                }

                // Runs before the request stream is opened, so the dump shows the headers as they
                // will be sent.
                PrintRequest((HttpWebRequest)(httpWebRequest));

                // Opening the stream starts the connection, so DNS, connect and send errors
                // surface here as a WebException.
                Stream postRequestStream = httpWebRequest.GetRequestStream();
                postRequestStream.Write(postArray, 0, postArray.Length);
                postRequestStream.Close();

                // A 4xx or 5xx reply throws a WebException here instead of returning, and is
                // mapped in the catch below.
                HttpWebResponse httpWebResponse = (HttpWebResponse)(httpWebRequest).GetResponse();
                httpStatus.httpStatusDescription = httpWebResponse.StatusDescription;
                httpStatus.httpStatusCode = httpWebResponse.StatusCode;
                Console.WriteLine("UploadString : Http status Code        : {0} :: {1}", httpStatus.httpStatusCode, (int)httpStatus.httpStatusCode);
                Console.WriteLine("UploadString : Http status Description : {0}", httpStatus.httpStatusDescription);

                // The same variable now holds the response stream; the request stream was already
                // closed above.
                postRequestStream = httpWebResponse.GetResponseStream();
                StreamReader reader = new StreamReader(postRequestStream);
                httpStatus.responseFromServer = reader.ReadToEnd();
                Console.WriteLine("UploadString : Response From Server    : {0}", httpStatus.responseFromServer);

                PrintResponse(httpWebResponse);

                reader.Close();
                postRequestStream.Close();
                httpWebResponse.Close();
            }
            catch (WebException responseException)
            {
                Console.WriteLine("UploadString : WebException Caught : {0}", responseException);
                Console.WriteLine("UploadString : WebException Status : {0}", responseException.Status);

                // Same status mapping as DownloadString. For example, a 401 with a response yields
                // Unauthorized with the server's own description.
                if (responseException.Status == WebExceptionStatus.ProtocolError ||
                    responseException.Status == WebExceptionStatus.ConnectFailure ||
                    responseException.Status == WebExceptionStatus.NameResolutionFailure ||
                    responseException.Status == WebExceptionStatus.SendFailure)
                {
                    var response = responseException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        Console.WriteLine("UploadString : WebException : HTTP Status Code : " + (int)response.StatusCode);
                        Console.WriteLine("UploadString : WebException : HTTP Status Desc : " + response.StatusDescription);
                        httpStatus.httpStatusCode = response.StatusCode;
                        httpStatus.httpStatusDescription = response.StatusDescription;
                    }
                    else
                    {
                        httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        httpStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if(responseException.Status == WebExceptionStatus.Timeout)
                {
                    // HttpWebRequest.Timeout covers both GetRequestStream and GetResponse, so a
                    // timeout in either step lands here.
                    httpStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    httpStatus.httpStatusDescription = "RequestTimeout";
                }
                else 
                {
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("UploadString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                httpStatus.httpStatusDescription = "BadRequest";
                // Only this path clears responseFromServer. The WebException paths keep whatever
                // was set earlier, normally the empty start value.
                httpStatus.responseFromServer = string.Empty;
            }
            return httpStatus;
        }
    }
}
