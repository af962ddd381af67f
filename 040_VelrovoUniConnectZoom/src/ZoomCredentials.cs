namespace Velrovo.UniConnect.Zoom;

/// <summary>
/// The OAuth app's id and secret and the last refresh token; RefreshToken stays settable so a
/// newer token can be stored.
/// </summary>
public class ZoomCredentials
{
    public string ClientId { get; private set; }
    public string ClientSecret { get; private set; }
    public string RefreshToken { get; set; }

    public ZoomCredentials(string clientId, string clientSecret, string refreshToken)
    {
        ClientId = clientId;
        ClientSecret = clientSecret;
        RefreshToken = refreshToken;
    }
}
