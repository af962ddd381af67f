/*
 * Id filter of long team ids, rendered as a teamIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class TeamIds : IdList<long>
    {
        public TeamIds(params long[] ids) : base(ids) { }

        public TeamIds(List<long> ids) : base(ids) { }
    }
}
