/*
 * Requests the company list, using only the inherited paging, timecode and id-filter elements.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class CompanyParam : TimecodedParam<CompanyList>
    {
        public sealed override string RequestTagName => "companyList";
    }
}
