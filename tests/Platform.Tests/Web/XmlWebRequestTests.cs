using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velrovo.Platform.Web;
using Xunit;

namespace Platform.Tests.Web
{
    public class XmlWebRequestTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;

        public XmlWebRequestTests()
        {
            baseUrl = $"http://127.0.0.1:{Launcher.LauncherSandbox.FreePort()}/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        // Answers /missing with 404, a POST with its form body, a GET with its query string.
        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string body = context.Request.HttpMethod == "POST"
                    ? new StreamReader(context.Request.InputStream).ReadToEnd()
                    : context.Request.Url.Query;
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes($"<reply method=\"{context.Request.HttpMethod}\">{WebUtility.HtmlEncode(body)}</reply>");
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static XmlResult Run(XmlWebRequest request)
        {
            XmlResult result = null;
            using (var done = new ManualResetEventSlim())
            {
                request.Finished += (s, e) => { result = e.Item; done.Set(); };
                request.RunParallel(5000);
                Assert.True(done.Wait(10000));
            }
            return result;
        }

        [Fact]
        public void GetAndPostReachTheServer()
        {
            XmlResult get = Run(XmlWebRequest.Get(baseUrl + "api?number=123"));
            Assert.True(get.Success);
            Assert.Equal("<reply method=\"GET\">?number=123</reply>", get.Content);
            Assert.Equal("text/xml", get.ContentType);

            XmlResult post = Run(XmlWebRequest.Post(baseUrl + "api", new Dictionary<string, string> { { "request", "<a b=\"1\"/>" } }));
            Assert.True(post.Success);
            Assert.Equal("<reply method=\"POST\">" + WebUtility.HtmlEncode("request=" + WebUtility.UrlEncode("<a b=\"1\"/>")) + "</reply>", post.Content, ignoreCase: true);
        }

        [Fact]
        public void ErrorStatusIsReported()
        {
            XmlResult get = Run(XmlWebRequest.Get(baseUrl + "missing"));
            Assert.False(get.Success);
            Assert.Equal(404, get.HttpResultCode);
            Assert.IsType<WebException>(get.Exception);

            XmlResult post = Run(XmlWebRequest.Post(baseUrl + "missing", new Dictionary<string, string> { { "a", "b" } }));
            Assert.Equal(404, post.HttpResultCode);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
