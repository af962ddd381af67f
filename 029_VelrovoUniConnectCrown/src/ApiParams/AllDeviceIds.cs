/*
 * Id filter of long device ids, rendered as an allDeviceIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class AllDeviceIds : IdList<long>
    {
        public AllDeviceIds(params long[] ids) : base(ids) { }

        public AllDeviceIds(List<long> ids) : base(ids) { }
    }
}
