/*
 * Requests the outgoing fax message list, using only the inherited paging, timecode and id-filter
 * elements.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class FaxOutgoingMessageParam : TimecodedParam<FaxOutgoingMessageList>
    {
        public sealed override string RequestTagName => "faxOutgoingMessageList";
    }
}
