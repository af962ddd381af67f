namespace Velrovo.Platform.Data
{
    /// <summary>
    /// Marks a class whose public properties map to the columns of a table or query.
    /// </summary>
    public interface IDataHolder
    {
    }
}
