/*
 * Result type for requests whose content is the raw response bytes.
 */
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class BinaryResult : WebResult<byte[]>
    {
        #region Constructor

        public BinaryResult() { }

        #endregion
    }
}
