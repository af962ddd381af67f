/*
 * Describes a chat record mapped through the data library, extending IDataHolder with chat
 * metadata.
 */
using System;

using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

public interface IChatDataHolder : IDataHolder
{
    string ChatId { get; set; }
    string ChatName { get; set; }
    bool IsGroupChat { get; set; }
    int UnreadMessageCount { get; set; }
    DateTime LastEntryTimestamp { get; set; }
    bool IsReadOnly { get; set; }
    /// <summary>
    /// These four values store the chat window's last size and screen position.
    /// </summary>
    double WindowWidth { get; set; }
    double WindowHeight { get; set; }
    double WindowY { get; set; }
    double WindowX { get; set; }
}
