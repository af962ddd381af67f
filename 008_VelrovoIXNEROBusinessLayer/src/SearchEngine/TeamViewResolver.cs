using System;
using System.Collections.Generic;
using System.Drawing;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.BusinessLayer.SearchEngine;

// SKELETON (issue 13): a search engine over the team.
public class TeamViewResolver : ISearchEngine
{
    public string EngineName => "Team";
    public bool IsRemoteSearch => false;
    public event EventHandler EngineReady;
    public Image GetAvatar(string number, SearchResult result = null) => throw new NotImplementedException();
    public void Initialize() => throw new NotImplementedException();
    public SearchResult ResolveNumber(string number, string callId, SearchResult result, ref List<string> specialTags) => throw new NotImplementedException();
    public IEnumerable<SearchResult> Search(string searchStrings, Type resultType) => throw new NotImplementedException();
    public void Shutdown() => throw new NotImplementedException();
    public void Dispose() => throw new NotImplementedException();
}
