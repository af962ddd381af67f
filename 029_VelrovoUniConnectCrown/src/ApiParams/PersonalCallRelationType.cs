namespace Velrovo.UniConnect.Crown.ApiParams;

/// <summary>
/// Values are sent as text to the server, so the exact casing of each string matters.
/// </summary>
public static class PersonalCallRelationType
{
    /// <summary>
    /// Collects all personal calls of either my own or the company (admin or service permission required)
    /// </summary>
    public const string ALL = "All";

    /// <summary>
    /// Collects all personal calls of any device in the company
    /// </summary>
    public const string COMPANY = "Company";

    /// <summary>
    /// Collects all personal calls of the Teams (of the user) device
    /// </summary>
    public const string GROUPS = "Groups";

    /// <summary>
    /// Collects all incoming personal calls of the user
    /// </summary>
    public const string TOME = "ToMe";

    /// <summary>
    /// Collects all outgoing personal calls of the user
    /// </summary>
    public const string FROMME = "FromMe";

    /// <summary>
    /// Collects all personal calls of the user
    /// </summary>
    public const string MINE = "Mine";

    /// <summary>
    /// Collects all active incoming personal calls of the user
    /// </summary>
    public const string TOMEACTIVE = "ToMeActive";

    /// <summary>
    /// Collects all active personal calls of the user
    /// </summary>
    public const string MINEACTIVE = "MineActive";
}
