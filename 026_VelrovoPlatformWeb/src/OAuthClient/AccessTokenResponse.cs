using System.Runtime.Serialization;

namespace Velrovo.UniConnect.OAuthClient
{
    /// <summary>
    /// The body of an OAuth 2.0 token endpoint answer. The DataMember names are the wire keys.
    /// </summary>
    [DataContract]
    public class AccessTokenResponse
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
    }
}
