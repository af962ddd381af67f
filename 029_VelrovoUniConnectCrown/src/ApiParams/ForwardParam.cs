/*
 * Requests the forward list. As a direct ApiParam it sends only the mine flag and id filters, with
 * no paging or timecode.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class ForwardParam : ApiParam
    {
        public sealed override string RequestTagName => "forwardList";
    }
}
