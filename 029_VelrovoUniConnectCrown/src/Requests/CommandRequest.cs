namespace Velrovo.UniConnect.Crown.Requests
{
    using Velrovo.UniConnect.Crown.ApiObjects;
    using Velrovo.UniConnect.Crown.CommandParams;
    using Velrovo.Platform.Toolbox;
    using System.Xml;

    /// <summary>
    /// An api request to command the server.
    /// </summary>
    /// <typeparam name="T">A concrete <see cref="CommandParam"/>.</typeparam>
    /// <typeparam name="TResult">A concrete <see cref="CommandResult"/>.</typeparam>
    public abstract class CommandRequest<T, TResult> : ApiRequest<TResult> where T : CommandParam, new() where TResult : CommandResult, new()
    {
        /// <summary>
        /// Holds the method name string to call the Api Command.
        /// </summary>
        private readonly string method;

        /// <summary>
        /// Initializes a new instance of the CommandRequest class.
        /// </summary>
        /// <param name="method">The method name string.</param>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        protected CommandRequest(string method, FinishedCallback<TResult> finishedCallback = null) : base(finishedCallback, null)
        {
            this.method = method;
            this.Parameters = new T();
        }

        /// <summary>
        /// Takes a caller-built parameter object instead of a fresh one; null is rejected before
        /// the method name is stored.
        /// </summary>
        protected CommandRequest(T parameters, string method, FinishedCallback<TResult> finishedCallback = null) : base(finishedCallback, null)
        {
            Validate.IsNotNull("parameters", parameters);
            this.method = method;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Never null: either a new T from the default constructor or the validated instance passed
        /// in.
        /// </summary>
        public T Parameters { get; private set; }

        /// <summary>
        /// Wraps the parameter tags in the request envelope for this method, using the current auth
        /// token of the channel's api core.
        /// </summary>
        public override string BuildXml()
        {
            return this.Parameters.GetCommandTagsXml().AsApiRequestXml(this.method, Channel.ApiCore.AuthToken);
        }

        /// <summary>
        /// Parses the result specific to this request.
        /// </summary>
        /// <param name="rootNode">The root node of all result xml. The first sub-node under this is the result specific to this request.</param>
        /// <returns>A result object specific to this request.</returns>
        public override TResult ParseResult(XmlNode rootNode)
        {
            // The response element is looked up as the method name plus "Response", so
            // "connectCalls" reads "connectCallsResponse". The double cast through object is
            // needed because ParseXml's return type is not statically TResult.
            return (TResult)(object)new TResult().ParseXml(rootNode[this.method + "Response"]);
        }
    }

    /// <summary>
    /// An api request to command the server. This version uses a <see cref="CommandResult"/> as result type.
    /// </summary>
    /// <typeparam name="T">A concrete <see cref="CommandParam"/>.</typeparam>
    public abstract class CommandRequest<T> : CommandRequest<T, CommandResult> where T : CommandParam, new()
    {
        /// <summary>
        /// Initializes a new instance of the CommandRequest class.
        /// </summary>
        /// <param name="method">The method name string.</param>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        protected CommandRequest(string method, FinishedCallback<CommandResult> finishedCallback = null) : base(method, finishedCallback)
        {
        }

        /// <summary>
        /// Same as the base overload, with CommandResult fixed as the result type.
        /// </summary>
        protected CommandRequest(T parameters, string method, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, method, finishedCallback)
        {
        }
    }
}
