using System;
using Velrovo.IXNERO.ChatBase.Abstractions;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    /// <summary>
    /// One chat entry: a message with its timestamp, or a file reference with its transfer state.
    /// </summary>
    public class ChatMessage
    {
        public DateTime TimeStamp { get; set; }

        public IMessage Message { get; set; }

        /// <summary>
        /// A reference to an existing file of the local user.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Whether the current message is a file reference.
        /// </summary>
        public bool IsFile
        {
            // Only DisplayFileName decides whether this is a file entry. FileName is not checked,
            // and an empty DisplayFileName counts as no file.
            get { return !string.IsNullOrEmpty(DisplayFileName); }
        }

        public string DisplayFileName { get; set; }

        public FileTransferState FileTransferState { get; set; }
    }
}
