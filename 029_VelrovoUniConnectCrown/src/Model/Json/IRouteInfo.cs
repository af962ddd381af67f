namespace Velrovo.UniConnect.Crown.Model.Json
{
    /// <summary>
    /// A route as the business layer lists it.
    /// </summary>
    public interface IRouteInfo
    {
        long Id { get; }
        string DisplayName { get; }
    }

    /// <summary>
    /// A profile as the business layer lists it.
    /// </summary>
    public interface IProfileInfo
    {
        string Id { get; }
        string Name { get; }
    }
}
