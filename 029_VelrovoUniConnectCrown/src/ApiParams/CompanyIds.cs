/*
 * Id filter of long company ids, rendered as a companyIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class CompanyIds : IdList<long>
    {
        public CompanyIds(params long[] ids) : base(ids) { }

        public CompanyIds(List<long> ids) : base(ids) { }
    }
}
