using System;
using System.Collections.Generic;

namespace Velrovo.UniConnect.SearchEngine
{
    /// <summary>
    /// Eventargs for the <see cref="ISearchManager.SearchFinished"/> event
    /// </summary>
    public class SearchFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Result of the search
        /// </summary>
        public IEnumerable<ISearchResult> Resultlist { get; private set; }

        /// <summary>
        /// Type of the engine that initiated the search
        /// </summary>
        public Type Engine { get; private set; }

        /// <summary>
        /// Initialize a new <see cref="SearchFinishedEventArgs"/> object
        /// </summary>
        /// <param name="engine">Type of the search engine that raised the event</param>
        /// <param name="resultList">Result of the search</param>
        public SearchFinishedEventArgs(Type engine, IEnumerable<ISearchResult> resultList)
        {
            // Engine holds the engine's Type, so listeners can tell which engine raised the event
            // without referencing the engine instance.
            Engine = engine;
            // The sequence is stored as passed, so a lazy query runs each time a listener
            // enumerates it.
            Resultlist = resultList;
        }
    }
}
