/*
 * Id filter of long source device ids, rendered as a sourceDevices element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class SourceDevices : IdList<long>
    {
        public SourceDevices(params long[] ids) : base(ids) { }

        public SourceDevices(List<long> ids) : base(ids) { }
    }
}
