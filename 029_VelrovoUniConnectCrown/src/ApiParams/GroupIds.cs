/*
 * Id filter of long group ids, rendered as a groupIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class GroupIds : IdList<long>
    {
        public GroupIds(params long[] ids) : base(ids) { }

        public GroupIds(List<long> ids) : base(ids) { }
    }
}
