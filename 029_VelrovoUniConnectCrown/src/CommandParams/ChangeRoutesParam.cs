using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// Change or delete a  list of routes.
/// </summary>

public class ChangeRoutesParam : CommandParam
{
    /// <summary>
    /// Joins each route change's tags in list order. An empty list gives an empty string.
    /// </summary>
    internal override string GetCommandTagsXml() => string.Join("", RouteChanges.Select(r => r.GetCommandTagsXml()));

    public List<RouteChangeParam> RouteChanges { get; set; } = [];
}
