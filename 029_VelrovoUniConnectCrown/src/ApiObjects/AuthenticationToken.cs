/*
 * Holds an authentication token and its expiry, converting the millisecond Unix expiry to local
 * time once the base parser has filled the tagged fields.
 */
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class AuthenticationToken:ApiObject
{
    [ParsingTag("authenticationToken", " ")]
    public string Token { get; set; } = "";

    [ParsingTag("validUntil", " ")] 
    public long ValidUntilUnixTS { get; set; }
    
    public DateTime ValidUntilLocalTime { get; set; } = DateTime.MinValue;

    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        Log.Debug("Parsing authentication token.", null, Tag.AUTH);
        
        base.ParseXml(xmlNode);
        // Runs after base.ParseXml so ValidUntilUnixTS is already set. A missing validUntil stays
        // 0 and maps to the epoch, which makes RemainingAuthenticationTime negative.
        ValidUntilLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(ValidUntilUnixTS).ToLocalTime().DateTime;
        
        return this;
    }

    public TimeSpan RemainingAuthenticationTime
    {
        get
        {
            // Goes negative once the expiry has passed.
            return ValidUntilLocalTime - DateTime.Now;
        }
    }
}
