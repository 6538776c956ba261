/*
 * Sends simple HTTP GET and POST requests through HttpWebRequest and returns the response body as
 * text. The result is an empty string when the status is not 200 or the request fails. Callers
 * reach the request methods through one shared instance. The shorter Get and Post overloads fill
 * in no user agent and default timeouts of 20 s for GET and 5 s for POST, then hand off to the
 * full ones. Static helpers percent-encode and decode URL parts through Uri.
 */
using System; 
using System.Net;
using System.Security.Cryptography; 
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace ZALRELIN.Common{

    /// <summary>
    /// Http-like网络请求
    /// </summary>
    public sealed class HttpHelper
    {
        /// <summary>
        /// 构造器
        /// </summary>
        private HttpHelper() { }
        /// <summary>
        /// 请求操作
        /// </summary>
        private static HttpHelper httpHelper = new HttpHelper();
        /// <summary>
        /// The private constructor leaves this shared instance as the only way to call the request
        /// methods.
        /// </summary>
        public static HttpHelper Instance
        {
            get { return httpHelper; }
        }
        /// <summary>
        /// 以Get方式请求指定url，并获取返回字符串
        /// </summary>
        /// <param name="url">目标url</param>
        /// <returns></returns>
        public string Get(string url)
        {
            // 20000 ms is a 20 second timeout.
            return this.Get(url, null, 20000);
        }

        public string Get(string url, string userAgent)
        {
            return this.Get(url, userAgent, 20000);
        }

        public string Get(string url, int timeout)
        {
            return this.Get(url, null, timeout); 
        }

        public string Get(string url, string userAgent, int timeout)
        {
            return Get(url, userAgent, timeout, false);
        }
        /// <summary>
        /// Follows redirects and sends a user agent only when one is given. The body is read only
        /// for a final status of 200, so any other success code, such as 204, yields an empty
        /// string. Exceptions, including the WebException that GetResponse throws for 4xx and 5xx
        /// statuses, are either rethrown or turned into an empty string, as isExceptionThrowOut
        /// chooses.
        /// </summary>
        public string Get(string url, string userAgent, int timeout, bool isExceptionThrowOut)
        {
            HttpWebResponse response = null;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Milliseconds, applied to GetResponse and GetRequestStream.
                request.Timeout = timeout;
                request.Method = "GET";
                request.AllowAutoRedirect = true;
                request.ContentType = "application/x-www-form-urlencoded";
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }
                response = (HttpWebResponse)request.GetResponse();
                if (response != null
                    && response.StatusCode == HttpStatusCode.OK)
                {
                    // The reader decodes the body as UTF-8 unless a byte order mark says
                    // otherwise, whatever charset the response declares.
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                if (isExceptionThrowOut)
                {
                    throw ex;
                }
                else
                {
                    return string.Empty;
                }
            }
            finally
            {
                // The finally block also runs after the return inside the using, so the response
                // is closed on every path.
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
            }
            return string.Empty;
        }

        public string Post(string url, byte[] data)
        {
            return this.Post(url, data, 5000);
        }

        /// <summary>
        /// Returns an empty string at once for a null or empty url. A null data array sends no
        /// body. Unlike Get, failures are never rethrown.
        /// </summary>
        public string Post(string url, byte[] data, int timeout)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;
             
             
            HttpWebResponse response = null;
            Stream requestStream = null;
            

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                if (data != null)
                {
                    // ContentLength must be set before the request stream is taken.
                    request.ContentLength = data.Length;
                    requestStream = request.GetRequestStream();
                    requestStream.Write(data, 0, data.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                // Any failure, including a non-2xx status reported as a WebException, gives an
                // empty string.
                return string.Empty;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (requestStream != null)
                {
                    requestStream.Close();
                    requestStream = null;
                }
            }
            return string.Empty;
        }
        #region url encode and decode
         
        /// <summary>
        /// Null gives an empty string instead of the exception Uri would throw. Only %XX escapes
        /// are decoded, so '+' stays as it is rather than becoming a space.
        /// </summary>
        public static string UrlDecode(string str)
        {
            if (str == null)
                return string.Empty;
            return Uri.UnescapeDataString(str);
        }

        /// <summary>
        /// A space becomes %20 rather than '+', and '/' becomes %2F, so the result fits inside a
        /// single query value or path segment.
        /// </summary>
        public static string UrlEncode(string str)
        {
            if (str == null)
                return string.Empty;
            return Uri.EscapeDataString(str);
        }

        public static string UrlEncode(string str, Encoding e)
        {
            if (str == null)
                return string.Empty;
            return Uri.EscapeDataString(str);
        }

        public static string UrlDecode(string str, Encoding e)
        {
            if (str == null)
                return string.Empty;
            return Uri.UnescapeDataString(str);
        }
        #endregion  
    }
}
