/*
 * Contract for a searchable CRM index: callers start and stop it, pass in an authorization code,
 * and search by name or number. Events report cache creation, required logins and refresh-token
 * changes.
 */
using System;
using System.Collections.Generic;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.UniConnect.Crm
{
    internal interface IIndex : IDisposable
    {
        string IndexName { get; }
        event EventHandler CacheCreated;

        event EventHandler LoginRequired;

        event ItemEventHandler<string> RefreshTokenChanged;

        List<SearchResult> SearchByName(string term, Type resultType);

        SearchResult SearchByNumber(string number, SearchResult result);

        void SetAccessCode(string code);

        void StartIndex();

        void StopIndex();
    }
}
