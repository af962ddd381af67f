using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    /// <summary>
    /// Countries or regions allowed or blocked from joining; Method is "approve" or "deny".
    /// </summary>
    public class ApprovedDeniedLists
    {
        [JsonProperty("enable")]
        public bool Enable { set; get; }

        [JsonProperty("method")]
        public string Method { set; get; }

        [JsonProperty("approved_list")]
        public string[] ApprovedList { set; get; }

        [JsonProperty("denied_list")]
        public string[] DeniedList { set; get; }
    }
}
