namespace Velrovo.UniConnect.SearchEngine;

/// <summary>
/// I-ResultComparer. Implementation of the interface IResultComparer performing the sorting algorithm for the display.
/// </summary>
public interface IResultComparer : IComparer<SearchResult>
{
    /// <summary>
    /// Gets or sets the order by item[].
    /// </summary>
    /// <value>
    /// The order by.
    /// </value>
    public IEnumerable<ResultField> OrderBy { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [descending].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [descending]; otherwise, <c>false</c>.
    /// </value>
    public bool Descending { get; set; }
}
