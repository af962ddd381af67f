namespace Velrovo.UniConnect.SearchEngine;

/// <summary>
/// Result Field. Enumerates all fields allowed to use for ordering.
/// </summary>
public enum ResultField
{
    /// <summary>
    /// The first name
    /// </summary>
    FirstName,
    /// <summary>
    /// The last name
    /// </summary>
    LastName,
    /// <summary>
    /// The company
    /// </summary>
    Company,
    /// <summary>
    /// The phone number
    /// </summary>
    PhoneNumber,
    /// <summary>
    /// The search engine
    /// </summary>
    SearchEngine
}
