/*
 * Adds paging to a parameter. Page and pageSize are written in every request, and after each
 * response NeedMorePages decides whether the parameter is rendered again.
 */
using System;
using System.Linq;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public abstract class PageableParam<T> : ApiParam, IPageableParam where T : ApiObject
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 500;
        
        /// <summary>
        /// Restores the first page and turns rendering back on before a fresh run of requests.
        /// </summary>
        public void ResetPaging()
        {
            Page = 1;
            RenderToRequest = true;
        }

        public bool NeedMorePages(ObjectList temporaryResponse)
        {
            // A full page means more may follow. With PageSize 500, a first T result holding 500
            // children keeps rendering on, while 120 children or no result turns it off until
            // ResetPaging is called.
            RenderToRequest = (temporaryResponse.Objects.OfType<T>().FirstOrDefault()?.ChildObjects?.Count() ?? 0) == PageSize;
            return RenderToRequest;
        }

        protected override string StaticParametersStringXml() => base.StaticParametersStringXml() + NullableStringXml(Page, "page") + NullableStringXml(PageSize, "pageSize");
    }
}
