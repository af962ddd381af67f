/*
 * Adds a timecode to pageable list parameters and connects them to responses through
 * ITimecodedParam. The first result of exactly type T supplies the next timecode and is passed to
 * the long-polling callback.
 */
using System.Linq;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public abstract class TimecodedParam<T> : PageableParam<T>, ITimecodedParam where T : TimecodedList
    {
        public string Timecode { get; set; }

		/// <summary>
		/// Element order becomes mine, page, pageSize, then timecode when Timecode is non-null.
		/// </summary>
		protected override string StaticParametersStringXml() => base.StaticParametersStringXml() + NullableStringXml(Timecode, "timecode");

        /// <summary>
        /// Matches the exact runtime type, so an instance of a subclass of T is not found; a null
        /// result list gives null.
        /// </summary>
        TimecodedList ITimecodedParam.FindResult(ObjectList resultList) => resultList?.Objects.FirstOrDefault(o => o.GetType() == typeof(T)) is TimecodedList list ? list : null;

        void ITimecodedParam.InvokeLongPollingCallback(ObjectList resultList)
        {
            TimecodedList list = ((ITimecodedParam)this).FindResult(resultList);
            if (list != null)
            {
                OnLongPollingReturned((T)list);
            }
        }

        void ITimecodedParam.UpdateTimecodeFrom(ObjectList resultList)
        {
            TimecodedList list = ((ITimecodedParam)this).FindResult(resultList);
            if (list != null)
            {
                // Storing the returned timecode means the next rendering of this parameter sends
                // it.
                this.Timecode = list.Timecode;
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to receive each long-polling result.
        /// </summary>
        public virtual void OnLongPollingReturned(T result)
        {

        }
    }
}
