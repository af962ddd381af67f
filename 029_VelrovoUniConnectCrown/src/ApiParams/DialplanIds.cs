/*
 * Id filter of long dialplan ids, rendered as a dialplanIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class DialplanIds : IdList<long>
    {
        public DialplanIds(params long[] ids) : base(ids) { }

        public DialplanIds(List<long> ids) : base(ids) { }
    }
}
