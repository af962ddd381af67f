/*
 * Base for request parameters. It keeps a set of id filters and the optional mine flag, and
 * ToString renders them into the request body. Subclasses supply the tag name and add elements by
 * overriding StaticParametersStringXml or ToStringXml. In XML mode the text is wrapped as
 * <RequestTagName>...</RequestTagName>. Request must be assigned before ToString is called, and
 * setting RenderToRequest to false makes the parameter contribute nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public abstract class ApiParam
    {
        /// <summary>
        /// Guards IdLists while filters are added or cleared.
        /// </summary>
        private readonly object locker = new object();

        internal List<IdList> IdLists { get; set; } = new List<IdList>();

        /// <summary>
        /// PageableParam clears this when no further page is needed, which makes ToString return an
        /// empty string.
        /// </summary>
        internal bool RenderToRequest { get; set; } = true;

        public ObjectListRequest Request { get; protected internal set; }

        public bool? Mine { get; set; }

        public abstract string RequestTagName { get; }

        public ApiParam AddIdFilter(IdList idList)
        {
            // Rejects a null filter or one without ids. The duplicate check below compares
            // references, because IdList does not override Equals, so two separate lists with
            // equal ids are both kept.
            Validate.IsTrue(nameof(idList), idList?.HasContent() ?? false, nameof(AddIdFilter));

            lock (locker)
            {
                if (!IdLists.Contains(idList))
                {
                    IdLists.Add(idList);
                }
            }
            return this;
        }

        public void ClearFilters()
        {
            lock (locker)
            {
                IdLists.Clear();
            }
        }

        /// <summary>
        /// Booleans are lowercased, so a true value is written as true rather than True.
        /// </summary>
        private string ValueTypeString<T>(T value)
        {
            if (value is bool)
                return value.ToString().ToLower();

            return value.ToString();
        }

        /// <summary>
        /// A non-nullable value type is never null here, so ints such as Page are always written,
        /// even when zero.
        /// </summary>
        protected string NullableStringXml<T>(T value, string tag) => value != null ? $"<{tag}>{ValueTypeString(value)}</{tag}>" : "";
        protected string NullableStringJson<T>(T value, string tag) => throw new NotImplementedException();

        protected virtual string StaticParametersStringXml() => NullableStringXml(Mine, "mine") ?? "";
        protected virtual string StaticParametersStringJson() => throw new NotImplementedException();

        public virtual string ToStringXml()
        {
            StringBuilder sb = new StringBuilder();
            foreach (IdList idList in IdLists)
            {
                sb.Append(idList.ToStringXml());
            }

            // Static elements (mine, then subclass additions) come before the id filter elements,
            // which follow in the order they were added.
            return StaticParametersStringXml() + sb.ToString();
        }

        public virtual string ToStringJson() => throw new NotImplementedException("Json formatting not yet implemented.");

        public sealed override string ToString()
        {
            Validate.IsNotNull(nameof(Request), Request, nameof(ToString));

            if (RenderToRequest)
            {
                switch (this.Request.Channel.ApiCore.ParsingMode)
                {
                    default:
                    case Velrovo.UniConnect.Crown.ParsingMode.Json:
                        return ToStringJson();

                    case Velrovo.UniConnect.Crown.ParsingMode.Xml:
                        return $"<{RequestTagName}>{ToStringXml()}</{RequestTagName}>";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
