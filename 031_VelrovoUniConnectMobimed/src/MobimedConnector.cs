/*
 * Resolves a phone number to a contact by calling a remote HTTP API with a bearer token, and
 * blocks the caller until the answer arrives or shutdown is signalled. The constructor stores the
 * base URL and token, and Initialize reports readiness at once. ResolveNumber sends the request;
 * its Finished handler fills captured locals and the result, and the calling thread then turns
 * those into tags. The one shared AutoResetEvent links Shutdown, Dispose and any waiting lookup.
 * Search, GetAvatar and WriteCallEvent return an empty list, return null or do nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Web;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Mobimed.JsonObjects;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.UniConnect.Mobimed
{
    public class MobimedConnector : ISearchEngine, IDisposable
    {
        bool engineReportedReady = false;
        public event EventHandler EngineReady;
        /// <summary>
        /// Sets the ready flag before raising EngineReady, so handlers already see it as true.
        /// </summary>
        protected virtual void OnEngineReady(EventArgs e)
        {
            engineReportedReady = true;
            EngineReady?.Invoke(this, e);
        }
        #region Dispose Implementation


        private bool _disposedValue;

        private readonly object _disposeLock = new object();

        #region Constructor
        public MobimedConnector(MobimedCredentials credentials)
        {
            _bearerToken = credentials.BearerToken;
            _baseUrl = credentials.Url;
        }

        #endregion

        /// <summary>
        /// The lock and flag make repeated or concurrent Dispose calls run the shutdown and event
        /// disposal only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_disposeLock)
            {
                if (!_disposedValue)
                {
                    if (disposing)
                    {
                        // Shutdown runs before the event is disposed, so a lookup blocked on it is
                        // released first.
                        Shutdown();
                        _shutdownSignal.Dispose();
                    }
                    _disposedValue = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Converter
        readonly string _bearerToken;
        readonly string _baseUrl;
        readonly string _phoneEndpoint = "/phone?number=";
        readonly string _callEndpoint = "/call";
        public string EngineName => "Mobimed";
        public bool IsRemoteSearch => true;

        #endregion

        #region Members

        /// <summary>
        /// As an AutoResetEvent, one Set releases a single waiting lookup. If none is waiting, it
        /// releases the next lookup that waits.
        /// </summary>
        private AutoResetEvent _shutdownSignal = new AutoResetEvent(false);

        public void Initialize()
        {
            OnEngineReady(EventArgs.Empty);
        }

        public SearchResult ResolveNumber(string number, string callid, SearchResult result, ref List<string> specialTags)
        {
            string MobimedTag = "";
            string id = null;

            bool found = false;

            // The number is URL-encoded into the query string. For example, "+1 555" becomes
            // "%2b1+555".
            XmlWebRequest request = XmlWebRequest.Get(_baseUrl + _phoneEndpoint + HttpUtility.UrlEncode(number), "", "", "", "Bearer " + _bearerToken);

            ManualResetEvent answered = new ManualResetEvent(false);
            request.Finished += (object s, Platform.Toolbox.ItemEventArgs<XmlResult> e) =>
            {
                // Any status other than 200 clears the result and logs the request's exception.
                // Because found stays false, the method still returns null.
                if(request.Result.HttpResultCode == 200)
                {
                    Contact contact = null;
                    try
                    {
                        contact = JsonConvert.DeserializeObject<Contact>(e.Item.Content);
                    }
                    catch (JsonException ex)
                    {
                        Log.Error("Error reading contact from Mobimed-Api.", tag: Tag.SearchEngine, exception: ex);
                    }
                    if (contact != null)
                    {
                        // A caller that passed null gets a new result. A caller that passed an
                        // object has that object filled in place.
                        result ??= new SearchResult();
                        // Only a contact with an Item counts as a match. Names are copied, the
                        // company is blanked and the engine name is stamped.
                        if (contact.Item != null)
                        {
                            result.FirstName = contact.Item.FirstName;
                            result.LastName = contact.Item.LastName;
                            result.CompanyName = "";
                            result.SearchEngineName  = this.EngineName;
                            found = true;
                            if(contact.Item.Url != null)
                            {
                                MobimedTag = "<Mobimed>: " + contact.Item.Url;
                            }
                            // The id tag is built whenever Item is present, so it is never empty
                            // and is always added below.
                            id = "<MobimedId>:" + contact.Item.Id;
                        }
                        // The avatar is cleared for any parsed contact, even one without an Item.
                        result.Avatar = null;
                    }
                }
                else
                {
                    result = null;
                    Log.Error("Error getting contact from Mobimed-Api.", tag: Tag.SearchEngine, exception: request.Result.Exception);
                }
                answered.Set();
            };
            request.Enqueue(-1);
                // Blocks with no timeout until the Finished handler or Shutdown signals its event.
                // The captured locals are read only after this returns.
                WaitHandle.WaitAny(new WaitHandle[] { answered, _shutdownSignal });

            // Tags are added after the wait so the list is only touched on the calling thread.
            if (!string.IsNullOrEmpty(MobimedTag))
            {
                specialTags.Add(MobimedTag);
            }
            if (!string.IsNullOrEmpty(id))
            {
                specialTags.Add(id);
            }
            // The result is returned only when an Item was found. Otherwise the caller gets null,
            // even if a result object was created or modified.
            if (!found)
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        public IEnumerable<SearchResult> Search(string searchStrings, Type resultType)
        {
            return new List<SearchResult>();
        }

        public Image GetAvatar(string number, SearchResult result = null)
        {
            return null;
        }

        public void WriteCallEvent(string contactId, string phoneNumber, int duration, bool isIncoming)
        {
        }

        public void Shutdown()
        {
            Log.Debug("Shutting down Mobimed.", tag: Tag.SearchEngine);
            _shutdownSignal.Set();
        }

        #endregion
    }
}
