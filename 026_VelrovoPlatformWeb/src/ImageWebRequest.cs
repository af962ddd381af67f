using System.Collections.Generic;
using System.IO;

using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class ImageWebRequest : WebRequestBase<System.Drawing.Image, ImageResult>
    {
        #region Public methods

        public static ImageWebRequest Get(string url, string username = "", string password = "", string userAgent = "")
        {
            return new ImageWebRequest(url, username, password, userAgent);
        }

        public static ImageWebRequest Post(string url, Dictionary<string, string> postData, string username = "", string password = "",
            string userAgent = "")
        {
            return new ImageWebRequest(url, postData, username, password, userAgent);
        }

        #endregion

        #region Constructor

        private ImageWebRequest(string url, string username = "", string password = "", string userAgent = "")
            : base(url, username, password, userAgent) { }

        private ImageWebRequest(string url, Dictionary<string, string> postData, string username = "", string password = "", string userAgent = "")
            : base(url, postData, username, password, userAgent) { }

        #endregion

        #region Private and protected methods

        /// <summary>
        /// GDI+ needs the source stream to stay open for the Bitmap's lifetime, so the response is
        /// copied into a MemoryStream that the Bitmap keeps. Data that is not a
        /// decodable image throws ArgumentException, which is recorded as a failed request.
        /// </summary>
        protected override System.Drawing.Image ReadResponseStream(Stream stream)
        {
            var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            memoryStream.Position = 0;
            return new System.Drawing.Bitmap(memoryStream);
        }

        protected override System.Drawing.Image ReadPostResponse(byte[] response)
        {
            // The MemoryStream is not disposed because the Bitmap may keep reading from it.
            return new System.Drawing.Bitmap(new MemoryStream(response));
        }

        #endregion
    }
}
