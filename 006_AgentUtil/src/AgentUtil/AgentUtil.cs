/*
 * Sends single HTTP GET and POST requests to a server described by protocol, host and port. Each
 * request carries a Basic Authorization header, an optional proxy with its own credentials, a
 * 30-second timeout and an optional user agent. DownloadString and UploadString build the URL from
 * ServerParams plus a relative path and send the request. They turn every outcome into an
 * HttpStatus value instead of throwing: success, an HTTP error reply, a network failure or
 * timeout, or any other exception. For https they set the process-wide ServicePointManager
 * callback and Expect100Continue, which stay in effect for later requests in the process.
 * AuthParams, ProxyParams and ServerParams are property bags whose ToString lists only their
 * non-empty fields.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Management;
using System.Net;
using System.ComponentModel;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Principal;
using System.IdentityModel;

namespace AgentUtil
{
    // Collection of parameters required for authentication using UserName/Password
    class AuthParams
    {
        /// <summary>
        /// Both request methods join these as "user:password" before Base64 encoding. A null part
        /// becomes empty in the joined text, so a null password still yields "user:".
        /// </summary>
        public string AuthUserName { get; set; }
        public string AuthPassword { get; set; }

        /// <summary>
        /// Emits one labelled line per non-empty field, so two empty fields give an empty string.
        /// The user name line ends in a newline and the password line does not. The password is
        /// written as is.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(this.AuthUserName))
                {
                    result += "Auth UserName : ";
                    result += this.AuthUserName;
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(this.AuthPassword))
                {
                    result += "Auth Password : ";
                    result += this.AuthPassword;
                }
            }
            catch (Exception ExceptionPar)
            {
                Console.WriteLine("ToString : Exception caught while generating Auth Params : {0}", ExceptionPar);
                result = "Exception caught while generating AuthParams.";
            }

            return result;
        }
    }

    // Collection of parameters required for Http Request
    // This is returned for API calls from server
    public class HttpStatus
    {
        /// <summary>
        /// On success this holds the server's code. After a failure it holds either the code from
        /// the error reply or a substituted BadRequest or RequestTimeout.
        /// </summary>
        public HttpStatusCode httpStatusCode { get; set; }
        public string httpStatusDescription { get; set; }
        /// <summary>
        /// Both request methods set this to an empty string first and fill it only from a
        /// successful reply. Error reply bodies are never read into it.
        /// </summary>
        public string responseFromServer { get; set; }

        /// <summary>
        /// Always writes all three labels, even when a value is empty, and ends each with a
        /// newline. The status code prints as its enum name, for example "OK".
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            try
            {
                result += "HttpStatusCode : ";
                result += this.httpStatusCode;
                result += "\n";

                result += "HttpStatusDescription : ";
                if (!string.IsNullOrEmpty(this.httpStatusDescription))
                {
                    result += this.httpStatusDescription;
                }
                result += "\n";

                result += "ResponseFromServer : ";
                if (!string.IsNullOrEmpty(this.responseFromServer))
                {
                    result += this.responseFromServer;
                }
                result += "\n";
            }
            catch (Exception ExceptionPar)
            {
                Console.WriteLine("Exception caught while generating HttpStatus : {0}", ExceptionPar);
                result = "Exception caught while generating HttpStatus.";
            }

            return result;

        }
    }

    // To have HTTP route related functions
    class HttpUtil
    {
        /// <summary>
        /// Function which gets called when certificate is received.
        /// It validates the certificate & ssl policy errors.
        /// </summary>
        /// <param name="sender"></param>
        private static bool OnValidateCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                                System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the certificate only when the policy-error flags are exactly None. A name
            // mismatch, a missing certificate or a chain error each cause rejection, and the
            // certificate and chain arguments are not inspected beyond that flag. A rejection
            // surfaces as a WebException from GetResponse in the request methods.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// This function prints required parameters of HTTP Request.
        /// </summary>
        /// <param name="request"></param>
        void PrintRequest(HttpWebRequest request)
        {
            try
            {
                // UploadString calls this after proxy, headers, user agent and content length are
                // set but before the body is written. The log therefore shows the request as it
                // will be sent.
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

                // Leave the credentials out of the log
                WebHeaderCollection headersToLog = new WebHeaderCollection();
                // Copies every header except Authorization into a fresh collection. The name is
                // compared case-insensitively, so the Base64 credentials added by the request
                // methods never reach the log in any casing.
                foreach (string key in request.Headers.AllKeys)
                {
                    if (string.Compare(key, "Authorization", true) != 0)
                    {
                        headersToLog.Add(key, request.Headers[key]);
                    }
                }
                LoggerUtil.InfoLog("Request Headers                : \n{0}", headersToLog.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch (Exception ExceptionPar)
            {
                // Logging errors are swallowed so that a failure here never stops the upload that
                // called it.
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", ExceptionPar.Message, ExceptionPar.StackTrace);
            }
        }

        /// <summary>
        /// This function prints required parameters of HTTP Response returned.
        /// </summary>
        /// <param name="response"></param>
        void PrintResponse(HttpWebResponse response)
        {
            try
            {
                // UploadString calls this only after the body has been read; it logs headers and
                // status but not the body.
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
                // WebHeaderCollection.ToString renders each header as "Name: value" on its own
                // line.
                LoggerUtil.InfoLog("Response Headers         : \n{0}", response.Headers.ToString());
                LoggerUtil.InfoLog("====================================================================");
            }
            catch (Exception ExceptionPar)
            {
                LoggerUtil.ErrorLog("PrintResponse : Exception caught : {0}\n{1}", ExceptionPar.Message, ExceptionPar.StackTrace);
            }
        }


        /// <summary>
        /// This function performs HTTP download operation.
        /// This returns string.
        /// </summary>
        /// <param name="serverParams"></param>
        /// <param name="isProxyEnabled"></param>
        /// <param name="proxyParams"></param>
        /// <param name="urlToObtain"></param>
        /// <param name="dataToGet"></param>
        /// <param name="userAgent"></param>
        /// <param name="authParams"></param>
        public HttpStatus DownloadString(ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, 
                                string urlToObtain, ref string dataToGet, string userAgent, AuthParams authParams)
        {
            // The returned object is never null. dataToGet is written only when a reply body is
            // read, so after a failure it keeps whatever the caller passed in.
            HttpStatus httpStatus = new HttpStatus();

            string serverUrl = string.Empty;
            bool httpsFlag = false;

            try
            {
                // Initialize httpStatus
                httpStatus.httpStatusCode    = HttpStatusCode.OK;
                httpStatus.responseFromServer = string.Empty;

                // The comparison ignores case, so "HTTPS" also enables the https settings. A null
                // protocol simply compares unequal.
                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    httpsFlag = true;
                }

                // Build the server URI
                serverUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToObtain;
                Console.WriteLine("DownloadString : Server URL : {0}", serverUrl);

                // For http and https this returns an HttpWebRequest, which the user agent cast
                // below relies on. An unsupported scheme throws here and ends in the generic catch
                // as BadRequest.
                WebRequest request = WebRequest.Create(serverUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("DownloadString : Setting Proxy.");
                    // The true argument bypasses the proxy for local addresses. proxyParams must
                    // be non-null when the proxy is enabled, otherwise the generic catch reports
                    // BadRequest.
                    IWebProxy proxyObj = new WebProxy(proxyParams.ProxyServer, true);
                    // initialize the cedentilas of Proxy.
                    proxyObj.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);
                    request.Proxy = proxyObj;
                }

                // From here until GetResponse, the request carries Basic credentials, a 30000 ms
                // timeout and the optional user agent. For https, the static callback and
                // Expect100Continue are also set.
                request.Method = "GET";

                // Authentication using Basic method.
                string AuthEncodedString = Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                // The ISO-8859-1 bytes of "user:password" are Base64 encoded. For example, user
                // "u" and password "p" give "u:p" and the header "Basic dTpw". authParams must not
                // be null.
                request.Headers.Add("Authorization", "Basic " + AuthEncodedString);

                // Server is supposed to respond with 10 Seconds. Give extra 20 seconds, so timeout is 30 seconds
                request.Timeout = 30000;

                // Set values for the User Agent
                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)request).UserAgent = userAgent;
                }

                // Check if the protocol used is HTTPs
                if (httpsFlag)
                {
                    // Validate the server certificate
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;

                    // Enable Expect100Continue
                    ServicePointManager.Expect100Continue = true;
                }

                // There might be exceptions because of protocol errors.
                // So catch those exceptions here.
                // Outside we need to check WebException.Response for getting
                // error response body.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws a WebException for replies it treats as errors, so only
                    // an accepted reply is read here. The nested using blocks dispose the reader,
                    // stream and response even if ReadToEnd throws.
                    using (var streamReader = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(streamReader))
                        {
                            // StreamReader decodes as UTF-8 unless a byte order mark says
                            // otherwise; it does not use the charset in the Content-Type header.
                            // The same string goes into both dataToGet and responseFromServer.
                            dataToGet = reader.ReadToEnd();
                            httpStatus.httpStatusDescription = response.StatusDescription;
                            httpStatus.httpStatusCode = response.StatusCode;
                            httpStatus.responseFromServer = dataToGet;
                        }
                    }
                }
                    
                // The full reply body is printed to the console.
                Console.WriteLine("DownloadString : Http status Code        : {0} :: {1}", httpStatus.httpStatusCode, (int)httpStatus.httpStatusCode);
                Console.WriteLine("DownloadString : Http status Description : {0}", httpStatus.httpStatusDescription);
                Console.WriteLine("DownloadString : Response From Server    : {0}", httpStatus.responseFromServer);
            }
            catch (WebException ExceptionPar)
            {
                Console.WriteLine("DownloadString : WebException Caught : {0}", ExceptionPar);
                Console.WriteLine("DownloadString : WebException Status : {0}", ExceptionPar.Status);
                // These four statuses share one path. A ProtocolError usually carries the server's
                // reply, so its real code and description are copied; for example, a 401 reply
                // gives Unauthorized. The other three normally have no reply and fall to
                // BadRequest.
                if (ExceptionPar.Status == WebExceptionStatus.ProtocolError ||
                    ExceptionPar.Status == WebExceptionStatus.ConnectFailure ||
                    ExceptionPar.Status == WebExceptionStatus.NameResolutionFailure ||
                    ExceptionPar.Status == WebExceptionStatus.SendFailure)
                {
                    HttpWebResponse httpWebResponse = ExceptionPar.Response as HttpWebResponse;
                    if (httpWebResponse != null)
                    {
                        Console.WriteLine("DownloadString : WebException : HTTP Status Code : " + (int)httpWebResponse.StatusCode);
                        Console.WriteLine("DownloadString : WebException : HTTP Status Desc : " + httpWebResponse.StatusDescription);
                        httpStatus.httpStatusCode = httpWebResponse.StatusCode;
                        httpStatus.httpStatusDescription = httpWebResponse.StatusDescription;
                        // The error reply is closed without reading its body, which releases the
                        // connection.
                        httpWebResponse.Close();
                    }
                    else
                    {
                        httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        httpStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if (ExceptionPar.Status == WebExceptionStatus.Timeout)
                {
                    // A 30-second timeout is reported as 408 RequestTimeout even though the server
                    // sent nothing.
                    httpStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    httpStatus.httpStatusDescription = "RequestTimeout";
                }
                else
                {
                    // Every other status, for example TrustFailure or ConnectionClosed, is
                    // reported as BadRequest.
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception ExceptionPar)
            {
                // As in UploadString, any other exception is reported as BadRequest with an empty
                // response.
                Console.WriteLine("DownloadString : Exception caught : {0}\n{1}", ExceptionPar.Message, ExceptionPar.StackTrace);
                httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                httpStatus.httpStatusDescription = "BadRequest";
                httpStatus.responseFromServer = string.Empty;
            }
            // The caller reads the outcome only from this object, because no exception leaves the
            // method.
            return httpStatus;
        }

        /// <summary>
        /// This function performs HTTP Post operation.
        /// This is capable for getting the response from Server.
        /// This function mainly used for uploading HTTP POST requests.
        /// </summary>
        /// <param name="serverParams"></param>
        /// <param name="isProxyEnabled"></param>
        /// <param name="proxyParams"></param>
        /// <param name="urlToPost"></param>
        /// <param name="dataToPost"></param>
        /// <param name="userAgent"></param>
        /// <param name="authParams"></param>
        public HttpStatus UploadString(ServerParams serverParams, bool isProxyEnabled, ProxyParams proxyParams, 
                                    string urlToPost, string dataToPost, string userAgent, AuthParams authParams)
        {
            // The structure matches DownloadString, but this method sends a POST body and logs the
            // request and response through LoggerUtil as well as the console.
            HttpStatus httpStatus = new HttpStatus();

            string serverUrl = string.Empty;
            bool httpsFlag = false;
            try
            {
                // Initialize httpStatus
                httpStatus.httpStatusCode    = HttpStatusCode.OK;
                httpStatus.responseFromServer = string.Empty;

                // Same case-insensitive https check as in DownloadString.
                if (string.Compare(serverParams.ServerProtocol, "https", true) == 0)
                {
                    httpsFlag = true;
                }

                // Build the server URI
                serverUrl = serverParams.ServerProtocol + "://" + serverParams.ServerName + ":" + serverParams.ServerPort + "/" + urlToPost;
                Console.WriteLine("UploadString : Server URL : {0}", serverUrl);
                // Unlike DownloadString, the URL also goes to the log file.
                LoggerUtil.InfoLog("UploadString : Server URL : " + serverUrl);

                WebRequest request = WebRequest.Create(serverUrl);

                if (isProxyEnabled)
                {
                    Console.WriteLine("UploadString : Setting Proxy.");
                    // The proxy setup matches DownloadString, including bypass for local addresses
                    // and the need for a non-null proxyParams.
                    IWebProxy proxyObj = new WebProxy(proxyParams.ProxyServer, true);
                    // initialize the cedentilas of Proxy.
                    proxyObj.Credentials = new NetworkCredential(proxyParams.ProxyUserName, proxyParams.ProxyPassword);
                    request.Proxy = proxyObj;
                }
                // dataToPost must be non-null. UTF8.GetBytes rejects null, which leads to
                // BadRequest before any network traffic.
                request.Method = "POST";

                // Authentication using Basic method.
                string AuthEncodedString = Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(authParams.AuthUserName + ":" + authParams.AuthPassword));
                // Same Basic credentials as DownloadString. PrintRequest later filters this header
                // out of the log.
                request.Headers.Add("Authorization", "Basic " + AuthEncodedString);

                // Content type is mandatory for POST
                // The data string to upload is encoded into byte array
                byte[] bytedata = Encoding.UTF8.GetBytes(dataToPost);

                // Server is supposed to respond with 10 Seconds. Give extra 20 seconds, so timeout is 30 seconds
                request.Timeout = 30000;

                // Set values for the User Agent
                if (!string.IsNullOrEmpty(userAgent))
                {
                    ((HttpWebRequest)request).UserAgent = userAgent;
                }
                // Content length is number of bytes
                request.ContentLength = bytedata.Length;

                // Just logging won't work unless this is set
                // This is not mandatory though
                ((HttpWebRequest)request).CookieContainer = new CookieContainer();

                // Check if the protocol used is HTTPs
                if (httpsFlag)
                {
                    // Validate the server certificate
                    ServicePointManager.ServerCertificateValidationCallback = OnValidateCertificate;

                    // Enable Expect100Continue
                    ServicePointManager.Expect100Continue = true;
                }

                // Logged after every setting and before the body is written, so ContentLength
                // already shows the UTF-8 byte count. For example, "é" counts as 2 bytes, not 1
                // character.
                PrintRequest((HttpWebRequest)request);
    
                // Write the data to Upload in Request Stream.
                Stream stream = request.GetRequestStream();
                // The whole body is written in one call, and its length equals ContentLength.
                // Closing the request stream completes the upload before GetResponse waits for the
                // reply.
                stream.Write(bytedata, 0, bytedata.Length);
                stream.Close();

                // Check if there were any errors.
                // If so get those error code and return accordingly.
                // There might be exceptions because of protocol errors.
                // So catch those exceptions here.
                // Outside we need to check WebException.Response for getting
                // error response body.
                var response = (HttpWebResponse)request.GetResponse();
                // Reaching this line means GetResponse accepted the reply's status. If reading the
                // body later throws a non-web exception, the generic catch replaces this status
                // with BadRequest.
                httpStatus.httpStatusDescription = response.StatusDescription;
                httpStatus.httpStatusCode    = response.StatusCode;

                Console.WriteLine("UploadString : Http status Code        : {0} :: {1}", httpStatus.httpStatusCode, (int)httpStatus.httpStatusCode);
                Console.WriteLine("UploadString : Http status Description : {0}", httpStatus.httpStatusDescription);

                // Read the response.
                stream = response.GetResponseStream();
                // As in DownloadString, the body is decoded as UTF-8 unless a byte order mark says
                // otherwise.
                var reader = new StreamReader(stream);
                httpStatus.responseFromServer = reader.ReadToEnd();

                // Output the response
                Console.WriteLine("UploadString : Response From Server    : {0}", httpStatus.responseFromServer);

                // The headers are still available after the body has been read, so logging them
                // here loses nothing.
                PrintResponse(response);

                // Clean up the streams.
                reader.Close();
                stream.Close();
                // Closing the response returns its connection to the pool.
                response.Close();
            }
            catch (WebException ExceptionPar)
            {
                Console.WriteLine("UploadString : WebException Caught : {0}", ExceptionPar);
                Console.WriteLine("UploadString : WebException Status : {0}", ExceptionPar.Status);
                // The error mapping matches DownloadString: the server's status for replies that
                // carry one, RequestTimeout for timeouts, and BadRequest otherwise.
                if (ExceptionPar.Status == WebExceptionStatus.ProtocolError ||
                    ExceptionPar.Status == WebExceptionStatus.ConnectFailure ||
                    ExceptionPar.Status == WebExceptionStatus.NameResolutionFailure ||
                    ExceptionPar.Status == WebExceptionStatus.SendFailure)
                {
                    HttpWebResponse httpWebResponse = ExceptionPar.Response as HttpWebResponse;
                    if (httpWebResponse != null)
                    {
                        Console.WriteLine("UploadString : WebException : HTTP Status Code : " + (int)httpWebResponse.StatusCode);
                        Console.WriteLine("UploadString : WebException : HTTP Status Desc : " + httpWebResponse.StatusDescription);
                        httpStatus.httpStatusCode = httpWebResponse.StatusCode;
                        httpStatus.httpStatusDescription = httpWebResponse.StatusDescription;
                        // The error body is not read into responseFromServer, which stays empty.
                        httpWebResponse.Close();
                    }
                    else
                    {
                        httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                        httpStatus.httpStatusDescription = "BadRequest";
                    }
                }
                else if (ExceptionPar.Status == WebExceptionStatus.Timeout)
                {
                    // Reported as 408 even though no reply arrived within the 30000 ms timeout.
                    httpStatus.httpStatusCode = HttpStatusCode.RequestTimeout;
                    httpStatus.httpStatusDescription = "RequestTimeout";
                }
                else
                {
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.httpStatusDescription = "BadRequest";
                }
            }
            catch (Exception ExceptionPar)
            {
                Console.WriteLine("UploadString : Exception caught : {0}\n{1}", ExceptionPar.Message, ExceptionPar.StackTrace);
                // The body is cleared even if it had already been read before the exception.
                httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                httpStatus.httpStatusDescription = "BadRequest";
                httpStatus.responseFromServer = string.Empty;
            }
            // The returned object is always non-null, whatever happened above.
            return httpStatus;
        }
    }

    // Collection of parameters required for Proxy
    class ProxyParams
    {
        /// <summary>
        /// ProxyServer is passed to the WebProxy constructor. The user name and password are used
        /// only as the proxy's credentials, not as the server's.
        /// </summary>
        public string ProxyServer { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// Same layout rules as AuthParams.ToString: non-empty fields only, password in plain text,
        /// and no newline after the last field.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(this.ProxyServer))
                {
                    result += "Proxy Server : ";
                    result += this.ProxyServer;
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(this.ProxyUserName))
                {
                    result += "Proxy UserName : ";
                    result += this.ProxyUserName;
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(this.ProxyPassword))
                {
                    result += "Proxy Password : ";
                    result += this.ProxyPassword;
                }
            }
            catch (Exception ExceptionPar)
            {
                Console.WriteLine("ToString : Exception caught while generating Proxy Params : {0}", ExceptionPar);
                result = "Exception caught while generating ProxyParams.";
            }

            return result;
        }
    }

    // Collection of parameters required for Server communication
    class ServerParams
    {
        /// <summary>
        /// All three values, including the port, are strings inserted as is into the URL that the
        /// request methods build.
        /// </summary>
        public string ServerName { get; set; }
        public string ServerProtocol { get; set; }
        public string ServerPort { get; set; }

        /// <summary>
        /// Fields are listed in the order name, port, protocol, which differs from the declaration
        /// order.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(this.ServerName))
                {
                    result += "Server Name : ";
                    result += this.ServerName;
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(this.ServerPort))
                {
                    result += "Server Port : ";
                    result += this.ServerPort;
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(this.ServerProtocol))
                {
                    result += "Server Protocol : ";
                    result += this.ServerProtocol;
                }
            }
            catch (Exception ExceptionPar)
            {
                Console.WriteLine("ToString : Exception caught while generating ServerParams : {0}", ExceptionPar);
                result = "Exception caught while generating ServerParams.";
            }

            return result;
        }
    }
    
}
