using System;
using System.Runtime.Serialization;

namespace Velrovo.UniConnect.Crown
{
    /// <summary>
    /// Defines an exception that the CrownClient can throw when things go unexpectedly wrong.
    /// </summary>
    [Serializable]
    public class CrownApiException : Exception
    {
        /// <summary>
        /// Default constructor only initializes the base class.
        /// </summary>
        public CrownApiException() : base() { }

        /// <summary>
        /// Supports some generic message.
        /// </summary>
        /// <param name="message">The message text.</param>
        public CrownApiException(string message) : base(message) { }

        /// <summary>
        /// Supports a message and inner exception.
        /// </summary>
        /// <param name="message">The message text.</param>
        /// <param name="innerException">The inner exception.</param>
        public CrownApiException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Preserves the native serialization stuff.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        [System.Security.SecuritySafeCritical]
        protected CrownApiException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
