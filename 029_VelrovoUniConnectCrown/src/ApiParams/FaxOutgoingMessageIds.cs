/*
 * Id filter of long outgoing fax message ids, rendered as a faxOutgoingMessageIds element by
 * IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class FaxOutgoingMessageIds : IdList<long>
    {
        public FaxOutgoingMessageIds(params long[] ids) : base(ids) { }

        public FaxOutgoingMessageIds(List<long> ids) : base(ids) { }
    }
}
