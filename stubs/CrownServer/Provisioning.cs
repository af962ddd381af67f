// Stand-in for the phone system's provisioning service (same host and certificate as the server
// API): a POST of the form fields username, password (or a provisioning link's token) and
// hotdeskingid answers the user's provisioning XML from the data file, with the user's person id
// and server API credentials added; anything else is refused with 401.
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace CrownServer;

public sealed class Provisioning(XElement data)
{
    public const string Path = "/provisioning";

    public HttpReply Handle(string body)
    {
        var form = HttpUtility.ParseQueryString(body);
        var user = data.Elements("user").FirstOrDefault(u => (string)u.Attribute("loginName") == form["username"]);
        var secret = form["password"] ?? "";
        var tokens = ((string)user?.Attribute("linkTokens") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var desks = ((string)user?.Attribute("hotDeskingIds") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var desk = form["hotdeskingid"] ?? "";
        if (user == null || user.Element("provisioning") == null
            || ((string)user.Attribute("password") != secret && !tokens.Contains(secret))
            || (desk != "" && !desks.Contains(desk)))
        {
            return new HttpReply(401, "text/plain", Encoding.UTF8.GetBytes("Unauthorized"));
        }
        var provisioning = new XElement(user.Element("provisioning"));
        provisioning.AddFirst(
            new XElement("personId", (string)user.Attribute("personId")),
            new XElement("crown", new XElement("loginname", (string)user.Attribute("loginName")), new XElement("password", (string)user.Attribute("password"))));
        return new HttpReply(200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(provisioning.ToString()));
    }
}
