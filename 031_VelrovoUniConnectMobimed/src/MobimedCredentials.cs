namespace Velrovo.UniConnect.Mobimed
{
    /// <summary>
    /// Both values default to empty strings rather than null, so unset credentials still produce a
    /// request, just without a usable token or address.
    /// </summary>
    public class MobimedCredentials
    {
        /// <summary>
        ///     Returns or sets the BearerToken for the API request to Mobimed.
        /// </summary>
        public string BearerToken { get; set; } = "";
        /// <summary>
        ///     Returns or sets the Url for the API request to Mobimed.
        /// </summary>
        public string Url { get; set; } = "";
    }
}
