/*
 * Id filters that a parameter can attach. The non-generic base lets ApiParam hold lists of any id
 * type. The generic class copies the given ids and renders them as one element named after the
 * concrete type.
 */
using Velrovo.Platform.Toolbox;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public abstract class IdList
    {
        public abstract bool HasContent();
        public abstract string ToStringXml();
        public abstract string ToStringJson();
    }

    public abstract class IdList<T> : IdList
    {
        public List<T> Ids { get; private set; }

        protected IdList(params T[] ids)
        {
            // Input is validated as non-null and non-empty, so a newly built list has content.
            Validate.IsNotNull(nameof(ids), ids, ".ctor");
            Validate.IsGreaterThanZero(nameof(ids), ids.Length, ".ctor");

            // Because the ids are copied, later changes to the caller's array do not affect the
            // filter.
            Ids = new List<T>(ids);
        }

        protected IdList(List<T> ids)
        {
            Validate.IsNotNull(nameof(ids), ids, ".ctor");
            Validate.IsGreaterThanZero(nameof(ids), ids.Count, ".ctor");

            Ids = new List<T>(ids);
        }

        private string idsToString => Ids?.ToFlatString(" ") ?? "";
        /// <summary>
        /// The type name with its first letter lowered; for example, PersonIds gives personIds and
        /// SourceDevices gives sourceDevices.
        /// </summary>
        private string idListTagName => $"{char.ToLowerInvariant(GetType().Name[0])}{GetType().Name.Substring(1)}";

        public override bool HasContent() => (Ids?.Count ?? 0) > 0;

        /// <summary>
        /// Example: new PersonIds(4, 9) renders as a personIds element holding the ids flattened
        /// with a space. If Ids has been emptied, nothing is rendered.
        /// </summary>
        public override string ToStringXml() => Ids?.Count > 0 ? $"<{idListTagName}>{idsToString}</{idListTagName}>" : "";
        public override string ToStringJson() => throw new NotImplementedException("Json formatting not yet implemented.");

    }
}
