/*
 * Requests the profile list, adding a details element as lowercase true or false only when Details
 * has a value.
 */
using System;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class ProfileParam : TimecodedParam<ProfileList>
    {
        public sealed override string RequestTagName => "profileList";
		public bool? Details { get; set; }
		private string detailsString => Details.HasValue ? $"<details>{Details.ToString().ToLower()}</details>" : "";
		public override string ToStringXml() => base.ToStringXml() + detailsString;
	}
}
