using System;
using System.Drawing;

using Velrovo.Platform.Logging;

using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.UniConnect.Salesforce
{
    /// <summary>
    /// The lifecycle half of the connector that ISearchEngine asks for. Salesforce delivers no
    /// pictures and holds no waits, so shutting down only ends the disposal.
    /// </summary>
    public partial class SalesforceConnector
    {
        private bool disposedValue;

        public Image GetAvatar(string number, SearchResult result = null)
        {
            return null;
        }

        public void Shutdown()
        {
            Log.Debug("Shutting down salesforce.", tag: Velrovo.UniConnect.Logging.Tag.OAuthClient);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Shutdown();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
