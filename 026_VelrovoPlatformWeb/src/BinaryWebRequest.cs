/*
 * Fetches a URL and keeps the response body as an unconverted byte array. Callers outside the
 * class get instances only through Get or Post, because both constructors are private. The base
 * class then runs the request and calls one of the two overrides to turn the body into content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class BinaryWebRequest : WebRequestBase<byte[], BinaryResult>
    {
        #region Public methods

        public static BinaryWebRequest Get(string url, string username = "", string password = "", string userAgent = "")
        {
            return new BinaryWebRequest(url, username, password, userAgent);
        }

        public static BinaryWebRequest Post(string url, Dictionary<string, string> postData, string username = "", string password = "",
            string userAgent = "")
        {
            return new BinaryWebRequest(url, postData, username, password, userAgent);
        }

        #endregion

        #region Constructor

        private BinaryWebRequest(string url, string username = "", string password = "", string userAgent = "")
            : base(url, username, password, userAgent) { }

        private BinaryWebRequest(string url, Dictionary<string, string> postData, string username = "", string password = "", string userAgent = "")
            : base(url, postData, username, password, userAgent) { }

        #endregion

        #region Private and protected methods

        /// <summary>
        /// Buffers the whole GET body in memory, so its size is bounded only by available memory.
        /// </summary>
        protected override byte[] ReadResponseStream(Stream stream)
        {
            var tempMemoryStream = new MemoryStream();
            stream.CopyTo(tempMemoryStream);

            return tempMemoryStream.ToArray();
        }

        /// <summary>
        /// UploadValues has already buffered the POST body, so it is returned as it is.
        /// </summary>
        protected override byte[] ReadPostResponse(byte[] response)
        {
            return response;
        }

        #endregion
    }
}
