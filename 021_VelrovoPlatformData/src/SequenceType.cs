namespace Velrovo.Platform.Data;

/// <summary>
/// States whether a table has a sequence attached to get the last inserted ID.
/// </summary>
public enum SequenceType
{
    /// <summary>
    /// Don't fetch the last inserted key.
    /// </summary>
    NotASequence,
    
    /// <summary>
    /// Fetch the last inserted key.
    /// </summary>
    ReturnInsertedId,
    
    /// <summary>
    /// Do not fetch the last inserted key but do not throw a warning.
    /// </summary>
    NoSequenceToReturn
}
