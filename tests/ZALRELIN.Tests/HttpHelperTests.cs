/*
 * Runs HttpHelper's GET and POST against a one-request HttpListener on a free loopback port, and
 * checks its URL encoding. A non-200 answer or an empty URL yields empty text rather than an
 * exception.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// Serves one request on 127.0.0.1: /ok echoes the method and body, anything else is 404.
        /// </summary>
        private static string Serve(System.Func<string, string> request)
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is then
            // released so HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                var context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/ok" ? 200 : 404;
                byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + ":" + body);
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            });
            server.Start();
            try
            {
                return request("http://127.0.0.1:" + port);
            }
            finally
            {
                // The join waits at most 10 seconds, so a request that never reaches the server
                // cannot hang the test forever.
                server.Join(10000);
                listener.Close();
            }
        }

        [Fact]
        public void GetAndPostReturnTheBody()
        {
            Assert.Equal("GET:", Serve(url => HttpHelper.Instance.Get(url + "/ok")));
            Assert.Equal("POST:a=1", Serve(url => HttpHelper.Instance.Post(url + "/ok", Encoding.ASCII.GetBytes("a=1"))));
        }

        [Fact]
        public void NonOkAnswerGivesEmptyText()
        {
            Assert.Equal("", Serve(url => HttpHelper.Instance.Get(url + "/missing")));
            // A null body is accepted for POST.
            Assert.Equal("", Serve(url => HttpHelper.Instance.Post(url + "/missing", null)));
            Assert.Equal("", HttpHelper.Instance.Post("", new byte[0]));
        }

        [Fact]
        public void UrlCoding()
        {
            // Spaces encode as %20 rather than +, non-ASCII characters as their UTF-8 bytes, and
            // null as empty text.
            Assert.Equal("a%20b%26c%3D%E4%B8%AD", HttpHelper.UrlEncode("a b&c=中"));
            Assert.Equal("a b&c=中", HttpHelper.UrlDecode("a%20b%26c%3D%E4%B8%AD"));
            Assert.Equal("", HttpHelper.UrlEncode(null));
        }
    }
}
