using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Velrovo.Platform.Toolbox;
    using Velrovo.UniConnect.Logging;
    using Log = Velrovo.Platform.Logging.Log;

    /// <summary>
    /// An api request to to fetch and update data from the server.
    /// Holds a list of params which control the content of an <see cref="ObjectList"/> received from the server.
    /// Each combination of params resolves to a specific set of data the server is supposed to send.
    /// Only one param of a particular type per instance is allowed. The data from each params will be combined in the result list. 
    /// The Api will execute once and produce one result.
    /// </summary>
    public class ObjectListRequest : ApiRequest<ObjectList>
    {
        /// <summary>
        /// Holds the method name string to call the Api request.
        /// </summary>
        private const string method = "requestObjectList";

        /// <summary>
        /// Holds the method name string to call the Api response.
        /// </summary>
        private const string response = "requestObjectListResponse";

        /// <summary>
        /// Holds a list of all params for this request.
        /// </summary>
        private readonly List<ApiParam> parameters = new List<ApiParam>();

        /// <summary>
        /// Initializes a new instance of the ObjectListRequest class.
        /// </summary>
        /// <param name="requestFactory">The request factory to use. If null, the default factory will be used.</param>
        public ObjectListRequest(ICrownRequest requestFactory = null) : this(null, requestFactory)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ObjectListRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        /// <param name="requestFactory">The request factory to use. If null, the default factory will be used.</param>
        protected internal ObjectListRequest(FinishedCallback<ObjectList> finishedCallback, ICrownRequest requestFactory = null) : base(finishedCallback, requestFactory)
        {
        }

        /// <summary>
        /// Lets a derived request pass its own timeout in milliseconds to the base request.
        /// </summary>
        protected internal ObjectListRequest(int timeoutMillis, FinishedCallback<ObjectList> finishedCallback, ICrownRequest requestFactory = null) : base(timeoutMillis, finishedCallback, requestFactory)
        { }

        /// <summary>
        /// Adds a param to this request. The request can hold more than one param, as long as the types are different across all params.
        /// </summary>
        /// <param name="param">The param to add.</param>
        /// <returns>Self referencing instance. Useful for method chaining.</returns>
        public ObjectListRequest AddParam(ApiParam param)
        {
            // The list is shared with BuildXml and the paging loop, so every access holds the same
            // lock.
            lock (this.locker)
            {
                // Validate new param against existing params. Only one param of a given type per instance is allowed.
                if (this.parameters.Any(p => p.GetType() == param.GetType()))
                {
                    // Two params of the same type would both write their tags into one request, so
                    // a duplicate type is rejected instead of replacing the old one.
                    throw new InvalidOperationException($"This request already contains a parameter of type {param.GetType()}.");
                }
                // The back-reference is set before the param is added, so any param in the list
                // already points at this request.
                param.Request = this;
                this.parameters.Add(param);
            }

            return this;
        }

        /// <summary>
        /// Removes all params from the request.
        /// </summary>
        public void ClearParams()
        {
            lock (this.locker)
            {
                // The params' Request back-references are left unchanged.
                this.parameters.Clear();
            }
        }

        /// <summary>
        /// Checks if the request has params.
        /// </summary>
        /// <returns>True if the request has params, false otherwise.</returns>
        public bool HasParams()
        {
            lock (this.locker)
            {
                return this.parameters.Count > 0;
            }
        }

        /// <summary>
        /// Builds the xml for the request based on the request params.
        /// </summary>
        /// <returns>The xml which can be sent to the Api to execute this request.</returns>
        public override string BuildXml()
        {
            // Each param writes its own XML fragment through ToString, and the fragments are
            // joined in the order the params were added.
            lock (this.locker)
            {
                if (this.parameters.Count == 0)
                {
                    // An empty body would request no data, so building fails early.
                    throw new InvalidOperationException("At least one parameter must be specified for an " + this.GetType().Name + ".");
                }

                var xml = new StringBuilder();
                foreach (ApiParam param in this.parameters)
                {
                    xml.Append(param.ToString());
                }

                return xml.ToString().AsApiRequestXml(method, Channel.ApiCore.AuthToken);
            }
        }

        /// <summary>
        /// Parses the api result to a <see cref="ObjectList"/>.
        /// </summary>
        /// <param name="rootNode">The root node of the xml data received from the api.</param>
        /// <returns>A <see cref="ObjectList"/> parsed from the api xml data.</returns>
        public override ObjectList ParseResult(XmlNode rootNode)
        {
            // ParentRequest lets the parsed list reach this request and its params.
            return (ObjectList)new ObjectList() { ParentRequest = this } .ParseXml(rootNode[response]);
        }

        /// <summary>
        /// Puts every pageable param back on its first page; run before the first page is fetched
        /// and again after the last one.
        /// </summary>
        private void ResetAllPaging()
        {
            lock (this.locker)
            {
                // Note: OfType() is already lazy! No need for more linq, besides it is actually ONE sequence.
                this.parameters
                    .OfType<IPageableParam>()
                    .ForEach(p =>
                    {
                        p.ResetPaging();
                    });
            }
        }

        /// <summary>
        /// Every pageable param that needs more data is advanced one page, so several params may
        /// page forward in the same round. Returns true if at least one did.
        /// </summary>
        private bool AnyParamNeedsMorePages(ObjectList tempResponse)
        {
            var rv = false;

            lock (this.locker)
            {
                this.parameters
                    .OfType<IPageableParam>()
                    .ForEach(p =>
                    {
                        // The check uses only the page just received, not the merged total.
                        if (p.NeedMorePages(tempResponse))
                        {
                            rv = true;
                            p.Page++;

                            if (DebugMode)
                            {
                                Log.Debug($"Requesting page {p.Page} of {p.GetType().Name}: channel=\"{Channel.Name}\"; request=\"{this.Name}\";", null, Tag.Crown);
                            }
                        }
                    });
            }

            return rv;
        }

        internal override void ExecuteInternal(string requestData)
        {
            if (DebugMode)
            {
                Log.Debug($"Executing pageable request: channel=\"{Channel.Name}\"; request=\"{this.Name}\";", null, Tag.Crown);
            }

            var done = false;
            var all = new ObjectList();
            // Starting from the first page is needed because an earlier run leaves Page changed
            // until its final reset.
            this.ResetAllPaging();
            // Keeps the timecode of each list type from the first page only; later pages'
            // timecodes are ignored.
            var timeCodes = new Dictionary<Type, string>();
            while (!done)
            {
                // Empties the previous page's child objects so the next Execute starts from an
                // empty response.
                this.Result.Response?.ChildObjects?.Clear(); // Ok, if there is a response (which there should be, we just asked it)...

                // One Execute per page. The body is built again each time because the params' Page
                // values change between rounds.
                this.Execute(Channel.ApiCore.ParsingMode == ParsingMode.Xml ? this.BuildXml() : this.BuildJson());

                if (this.Result.Success)
                {
                    if (DebugMode)
                    {
                        Log.Debug($"Page received: channel=\"{Channel.Name}\"; request=\"{this.Name}\";", null, Tag.Crown);
                    }

                    // Store stuff:
                    if (all.Objects.Count == 0)
                    {
                        // The first page that returns objects seeds the merged list. Its lists'
                        // own order and types define which list types later pages may merge into.
                        all.Objects.AddRange(this.Result.Response.Objects);

                        this.Result.Response.Objects.ForEach(list =>
                        {
                            var type = list.GetType();
                            if (list is TimecodedList timecodedList)
                            {
                                timeCodes[type] = timecodedList.Timecode;
                            }
                        });
                    }
                    else
                    {
                        // Merge stuff:
                        foreach (ApiObject res in this.Result.Response.Objects)
                        {
                            var resType = res.GetType();
                            // Matching is by exact runtime type, so each list type is expected at
                            // most once per page.
                            var al = all.Objects.FirstOrDefault(o => o.GetType() == resType);
                            if (al != null)
                            {
                                // Later pages are merged into the list of the same type already
                                // held.
                                al.UnionWith(res);
                            }
                            else
                            {
                                // Note: This should _never_ happen, though it actually did, because of a dateTimeNamesCompletelyUpdated bug on the server... Lets stick with the Exception!
                                throw new Exception("Data integrity error. Could not match list type " + resType.Name + " in paging progress.");
                            }
                        }
                    }

                    // Stops once no pageable param asks for another page.
                    done = !this.AnyParamNeedsMorePages(this.Result.Response);
                }
                else
                {
                    // A failed page ends the loop. Pages already merged are still written into the
                    // result below.
                    done = true;
                }
            }

            // Update the Timecodes
            all.Objects.ForEach(o => {
                // Restores the timecodes from the first page, since UnionWith may have changed
                // them on the merged lists.
                if(timeCodes.ContainsKey(o.GetType())) {
                    ((TimecodedList)o).Timecode = timeCodes[o.GetType()];
                }
            });

            // The merged lists replace the last page's objects in the result object the caller
            // sees.
            this.Result.Response?.Objects?.Clear();
            this.Result.Response?.Objects?.AddRange(all.Objects);

            // Later calls to BuildXml again start from the first page.
            this.ResetAllPaging();

            // Send the result object to the main thread
            this.OnFinished();
        }
    }
}
