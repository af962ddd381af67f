/*
 * Result type for requests whose content is the response body as text.
 */
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class XmlResult : WebResult<string>
    {
        #region Constructor

        public XmlResult() { }

        #endregion
    }
}
