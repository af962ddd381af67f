/*
 * Fetches a URL and returns the response body as a string; the XML is not parsed here. Unlike the
 * binary and image variants, its factories also accept an authorization string, which the base
 * class sends as the Authorization header.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class XmlWebRequest : WebRequestBase<string, XmlResult>
    {
        #region Public methods

        public static XmlWebRequest Get(string url, string username = "", string password = "", string userAgent = "", string authorizationString = "")
        {
            return new XmlWebRequest(url, username, password, userAgent, authorizationString);
        }

        public static XmlWebRequest Post(string url, Dictionary<string, string> postData, string username = "", string password = "", 
            string userAgent = "", string authorizationString = "")
        {
            return new XmlWebRequest(url, postData, username, password, userAgent, authorizationString);
        }

        #endregion

        #region Constructor

        private XmlWebRequest(string url, string username = "", string password = "", string userAgent = "", string authorizationString = "")
            : base(url, username, password, userAgent, authorizationString) { }

        private XmlWebRequest(string url, Dictionary<string, string> postData, string username = "", string password = "", string userAgent = "", 
            string authorizationString = "")
            : base(url, postData, username, password, userAgent, authorizationString) { }

        #endregion

        #region Private and protected methods

        protected override string ReadResponseStream(Stream stream)
        {
            // GET bodies are decoded as UTF-8 whatever charset the response declares, though a
            // byte order mark still takes precedence. The response itself is closed by the base
            // class.
            return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
        }

        protected override string ReadPostResponse(byte[] response)
        {
            // POST bodies use Encoding.Default, which depends on runtime and system settings, so
            // they may decode differently from GET bodies.
            return Encoding.Default.GetString(response);
        }

        #endregion
    }
}
