using System.Drawing;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.SearchEngine;

/// <summary>
/// I-Search Manager. Platform window to manage searches.
/// </summary>
public interface ISearchManager
{
    /// <summary>
    /// An event, that is fired, when a search operation has finished.
    /// </summary>
    event ItemEventHandler<SearchFinishedEventArgs> SearchFinished;

    /// <summary>
    /// Abort a current search that might be running in the background.
    /// </summary>
    void AbortCurrentSearch();

    /// <summary>
    /// Looks up the avatar of a given number and puts it as icon into UIC.
    /// </summary>
    /// <param name="number">The number.</param>
    /// <param name="result">The result.</param>
    /// <param name="engineType">Type of the engine.</param>
    /// <returns></returns>
    Image GetAvatar(string number, SearchResult result = null, Type engineType = null);

    /// <summary>
    /// Resolves the number. Attempts to resolve a number into a SearchResult.
    /// </summary>
    /// <param name="number">The number.</param>
    /// <param name="callId">The call identifier.</param>
    /// <param name="result">The result.</param>
    /// <returns></returns>
    SearchResult ResolveNumber(string number, string callId, SearchResult result = null);

    /// <summary>
    /// Initiate a search.
    /// </summary>
    /// <param name="searchStrings">string</param>
    /// <param name="includeRemoteSearches">bool</param>
    /// <param name="specificEngines">IEnumerable{Type}?</param>
    /// <param name="sorted">bool</param>
    /// <param name="orderBy">IEnumerable{ResultField}#</param>
    /// <param name="descending">bool</param>
    /// <param name="groupedByEngine">bool</param>
    /// <param name="resultType">Type?</param>
    /// <returns>IEnumerable{ISearchResult}</returns>
    IEnumerable<ISearchResult> Search(string searchStrings, bool includeRemoteSearches = true, IEnumerable<Type> specificEngines = null, bool sorted = true, IEnumerable<ResultField> orderBy = null, bool descending = false, bool groupedByEngine = false, Type resultType = null);
}
