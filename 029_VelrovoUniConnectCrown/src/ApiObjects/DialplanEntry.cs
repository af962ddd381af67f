/*
 * One dial-plan rule read from an entries element. Destinations is split on spaces, so "101 102"
 * yields two strings, and whitespace-only pieces are dropped.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

[ParsingTag("entries", " ")]
public class DialplanEntry : ApiObject
{
    /// <summary>
    /// bool.Parse accepts only true or false, ignoring case; any other text aborts the parse.
    /// </summary>
    [ParsingTag("longest", " ")]
    public bool Longest { get; set; }
    
    [ParsingTag("finished", " ")]
    public bool Finished { get; set; }

    [ParsingTag("routeViaRouteId", " ")]
    public long RouteViaRouteId { get; set; }

    [ParsingTag("destinations", " ")]
    public List<string> Destinations { get; set; } = new();

    [ParsingTag("description", " ")]
    public string Description { get; set; } = "";
    
    [ParsingTag("matches", " ")]
    public string Matches { get; set; } = "";

    [ParsingTag("replace", " ")]
    public string Replace { get; set; } = "";
}
