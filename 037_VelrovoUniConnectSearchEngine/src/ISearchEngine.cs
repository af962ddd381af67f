using System.Drawing;

namespace Velrovo.UniConnect.SearchEngine;

/// <summary>
/// I-SearchEngine. Interface describing necessary elements of a search engine.
/// </summary>
public interface ISearchEngine : IDisposable
{
    /// <summary>
    /// Gets the name of the engine.
    /// </summary>
    /// <value>
    /// The name of the engine.
    /// </value>
    string EngineName { get; }

    /// <summary>
    /// Occurs when [engine ready].
    /// Indicates that an engine is ready
    /// </summary>
    event EventHandler EngineReady;

    /// <summary>
    /// Gets a value indicating whether this instance is remote search.
    /// IsRemoteSearch is true, if the results of this engine are not locally available and need remote access to search
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is remote search; otherwise, <c>false</c>.
    /// </value>
    bool IsRemoteSearch { get; }

    /// <summary>
    /// Initializes this instance.
    /// Initialize this instance so the engine can oeprate
    /// </summary>
    void Initialize();

    /// <summary>
    /// Shutdowns this instance.
    /// </summary>
    void Shutdown();

    /// <summary>
    /// Searches the specified search string.
    /// Initiate a search based on search string
    /// </summary>
    /// <param name="searchStrings">The search strings.</param>
    /// <param name="resultType">Type of the result.</param>
    /// <returns></returns>
    IEnumerable<SearchResult> Search(string searchStrings, Type resultType);

    /// <summary>
    /// Resolves the number. Reverse engineering a given number
    /// </summary>
    /// <param name="number">The number.</param>
    /// <param name="callid">The callid.</param>
    /// <param name="result">The result.</param>
    /// <param name="specialTags">The special tags.</param>
    /// <returns></returns>
    SearchResult ResolveNumber(string number, string callid, SearchResult result, ref List<string> specialTags);

    /// <summary>
    /// Attempts to retrieve the avatar for the given number.
    /// </summary>
    /// <param name="number">The number.</param>
    /// <returns></returns>
    Image GetAvatar(string number, SearchResult result = null);
}
