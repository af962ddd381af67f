using System; 
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Velrovo.Platform.Logging;
using Sharp.Xmpp.Core;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data
{
  /// <summary>
  /// SQLite-backed store for chats, partners, messages and settings. Only message bodies pass
  /// through crypt; the other columns are written as given.
  /// </summary>
  public class ChatRepository : DatabaseContext, IChatRepository, IDisposable
  {
    public ChatRepository(string filepath, IDataCrypt crypt) : base(filepath)
    {
      this.crypt = crypt;
    }

    private IDataCrypt crypt;

    /// <summary>
    /// Perform application-defined tasks associated with freeing,
    /// releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Get a particular chat message per id.
    /// </summary>
    /// <param name="messageId">The message id.</param>
    /// <returns>Returns the chat mesage data object, null if not available.</returns>
    public IChatMessageDataHolder GetChatMessage(string messageId)
    {
      string filter = messageId != null
        ? "XMPPID=@xmppid"
        : string.Empty;
      var parameters = messageId != null
        ? Context.GetParameters("@xmppid", DbType.String, messageId)
        : null;

      return Context.SqlSelect<ChatMessageDataHolder>(Where.NoneOrCustom, additionalWhere: filter, additionalParameters: parameters)
        .Execute()
        .MappedData<ChatMessageDataHolder>()
        .FirstOrDefault();
    }

    /// <summary>
    /// Get all chat messages of a chat id.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="descending">Order descending by timestamp</param>
    /// <param name="limit">The max number of messages to retrieve</param>
    /// <param name="offset">The starting point for selection</param>
    /// <returns>Returns all chat message data object.</returns>
    public IEnumerable<IChatMessageDataHolder> GetChatMessages(string chatId, bool descending = false, int? limit = null, int? offset = null)
    {
      var row = new ChatMessageDataHolder()
      {
        ChatId = chatId
      };

      var orderField = descending ? "TIMESTAMP DESC" : "TIMESTAMP";
      // SQLite only accepts OFFSET after LIMIT, so offset takes effect only when limit is given.
      var offsetStr = offset.HasValue ? $"OFFSET {offset.Value}" : string.Empty;
      string sql = null;
      if (limit.HasValue)
      {
        sql = $"""
          SELECT CHAT_MESSAGEID, TIMESTAMP, MESSAGE, FILENAME, DISPLAYFILENAME, FILETRANSFERSTATE, XMPPID, ARCHIVE
          FROM CHAT_MESSAGE
          WHERE VALID=1 AND CHATID = @chatId
          ORDER BY {orderField}
          LIMIT {limit} {offsetStr}
          """;
      }

      // Both paths return only rows with VALID=1 for this chat id.
      var result = limit.HasValue
        ? Context.ExecuteSelect(sql, Context.GetParameters("@chatId", DbType.String, chatId))
        : Context.SqlSelect<ChatMessageDataHolder>(Where.Foreign, additionalWhere: "VALID=1", orderBy: orderField)
          .Execute(row);
      return result.MappedData<ChatMessageDataHolder>();
    }

    /// <summary>
    /// Add a chat message.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="message">The message data object.</param>
    /// <param name="timeStamp">The UTC timestamp of the message.</param>
    /// <param name="isReadonly">Whether the chat is read-only.</param>
    /// <param name="isArchive">Whether the message is retrieved from an archive or created by a live user.</param>
    public void AddChatMessage(string chatId, IMessage message, DateTime timeStamp, bool isReadonly, bool isArchive = false)
    {
      // Only XmppMessage is accepted, because the stored body is the encrypted outer XML of
      // Msg.Data.
      var xmppMessage = message as XmppMessage;

      if (xmppMessage == null)
      {
        throw new ArgumentException("message is not of type $XmppMessage");
      }

      var row = new ChatMessageDataHolder()
      {
        ChatId = chatId,
        Message = crypt.Encrypt(xmppMessage.Msg.Data.OuterXml), //save as outer xml as archived messages do not have an xml namespace (but are valid regardless)
        Timestamp = timeStamp,
        FileName = null,
        DisplayFileName = null,
        XmppId = message.Id,
        IsMam = isArchive,
      };

      // The duplicate check only looks at rows with ARCHIVE=1 and the same XMPPID, so a live copy
      // of that id does not stop the archived one from being inserted. If the select fails, the
      // message is inserted anyway.
      if (isArchive) // no need to save the same message twice
      {
        var scalarResult =
          Context.SqlSelect<ChatMessageDataHolder>(Where.NoneOrCustom, additionalWhere: "XMPPID=@xmppid and ARCHIVE=1",
            additionalParameters: Context.GetParameters("@xmppid", DbType.String, message.Id))
            .Execute();
        if(scalarResult.Success && scalarResult.RowsAffected > 0)
          return;
      }


      Context.SqlInsert<ChatMessageDataHolder>().Execute(row);
      // Control messages pass new DateTime(), whose Ticks are 0, so UpdateChat leaves
      // LastEntryTimestamp unchanged. Passing isValid true also makes a chat that DeleteChat
      // marked invalid valid again.
      UpdateChat(chatId, message.IsControlMessage() ? new DateTime() : timeStamp, isReadonly, true);
    }

    /// <summary>
    /// Resets the stored positions and sizes of all chat windows.
    /// </summary>
    public void ResetWindowPositions()
    {
      // Applies to every chat row, including ones marked invalid.
      Context.Execute("UPDATE CHAT SET WINDOWWIDTH=0.0, WINDOWHEIGHT=0.0, WINDOWX=0.0, WINDOWY=0.0");
    }

    public bool ChatExists(string chatId)
    {
      var result = Context.SqlSelect<ChatDataHolder>(Where.Primary)
        .Execute(new ChatDataHolder() { ChatId = chatId });
      return result.Success && result.RowsAffected > 0;
    }

    public string GetChatIdFromUid(string uid)
    {
      // Group chats are excluded so a jid maps to its 1:1 chat. The jid is lowercased to match how
      // AddChatPartner stores it; a null uid throws NullReferenceException.
      var result = Context.ExecuteScalar("select a.CHATID from CHAT a,CHAT_PARTNER b where a.CHATID=b.CHATID and a.GROUPCHAT=0 and b.JID=@jid",
        Context.GetParameters("@jid", DbType.String, uid.ToLower()));
      if (result.Success)
        return (string)result.SingleFieldResult;
      else
        return null;
    }

    /// <summary>
    /// Add a new chat session.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="chatPartners">The chat partners.</param>
    /// <param name="isGroup">Whether the chat is a group or 1:1 chat.</param>
    /// <param name="isArchive">Whether the message is retrieved from an archive or created by a live user.</param>
    public void AddChat(string chatId, IEnumerable<string> chatPartners, bool isGroup, string chatName = null, bool isArchive = false)
    {
      var row = new ChatDataHolder()
      {
        ChatId = chatId,
        IsGroupChat = isGroup,
        Started = DateTime.Now,
        LastEntryTimestamp = isArchive ? DateTime.MinValue : DateTime.Now,
        ChatName = chatName
      };

      // If the chat row cannot be inserted, no partners are added.
      if (!Context.SqlInsert<ChatDataHolder>().Execute(row).Success)
      {
        return;
      }

      foreach (var partner in chatPartners)
      {
        // Partners are stored lowercase so lookups by jid ignore case, as long as every write goes
        // through AddChatPartner.
        this.AddChatPartner(chatId, partner.ToLower());
      }
    }

    /// <summary>
    /// Either increments the missedcount and updates the lastentry timestamp or sets the missed count to zero.
    /// </summary>
    /// <param name="chatId">The chat to update.</param>
    /// <param name="reset">True to reset count.</param>
    public void IncrementOrResetResetCountChat(string chatId, bool reset)
    {
      var row = new ChatDataHolder()
      {
        ChatId = chatId
      };

      var scalarResult = Context.SqlSelect<ChatDataHolder>(Where.Primary)
        .Execute(row);
      // An unknown chat id is silently ignored.
      if (scalarResult.RowsAffected == 0)
      {
        return;
      }

      row = scalarResult.MappedData<ChatDataHolder>().First();
      // A reset sets the count to 0. Otherwise it adds 1 to the stored value by reading the row
      // and writing it back.
      row.UnreadMessageCount = reset ? 0 : row.UnreadMessageCount + 1;

      Context.SqlUpdate<ChatDataHolder>(Where.Primary)
        .Execute(row);
    }

    /// <summary>
    /// Get a chat session.
    /// </summary>
    /// <returns>Returns the chat data, null if not available.</returns>
    public IChatDataHolder GetChat(string chatId)
    {
      return Context.SqlSelect<ChatDataHolder>(Where.Primary)
        .Execute(new ChatDataHolder() { ChatId = chatId })
        .MappedData<ChatDataHolder>()
        .FirstOrDefault();
    }

    /// <summary>
    /// Get all sessions.
    /// </summary>
    /// <param name="includeEmptyMessageChats">Whether to include chats that contain no messages.</param>
    /// <returns>Returns a list of chat data.</returns>
    public IEnumerable<IChatDataHolder> GetAllChats(bool includeEmptyMessageChats = true)
    {
      if (includeEmptyMessageChats)
      {
        return Context.SqlSelect<ChatDataHolder>(Where.NoneOrCustom, additionalWhere: "VALID=1")
          .Execute()
          .MappedData<ChatDataHolder>();
      }
      
      // DISTINCT is needed because the join yields one row per message. Only the chat's VALID flag
      // is checked, so a chat whose messages are all VALID=0 still counts.
      var sql = """
        SELECT DISTINCT c.*
        FROM CHAT c
        INNER JOIN CHAT_MESSAGE cm ON c.CHATID = cm.CHATID
        WHERE c.VALID = 1;
        """;
      
      return Context.ExecuteSelect(sql).MappedData<ChatDataHolder>();
    }

    /// <summary>
    /// Update the chat details upon message changes.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="lastDate">The date of the last chat message (not set if its ticks are 0).</param>
    /// <param name="isReadOnly">Whether the chat is read-only.</param>
    /// <param name="isValid">Whether the chat is deleted or not.</param>
    public void UpdateChat(string chatId, DateTime lastDate, bool isReadOnly, bool? isValid = null)
    {
      var row = new ChatDataHolder()
      {
        ChatId = chatId
      };

      var scalarResult = Context.SqlSelect<ChatDataHolder>(Where.Primary)
        .Execute(row);
      // An unknown chat id is silently ignored.
      if (scalarResult.RowsAffected == 0)
      {
        return;
      }

      row = scalarResult.MappedData<ChatDataHolder>().First();

      // Ticks of 0 mean "do not touch", and the timestamp only moves forward. For example, if
      // 10:05 is stored and an archived message from 10:00 arrives, 10:05 is kept.
      if (lastDate.Ticks != 0 && lastDate > row.LastEntryTimestamp)
      {
        row.LastEntryTimestamp = lastDate;
      }
      
      row.IsReadOnly = isReadOnly;
      if (isValid != null)
      {
        row.IsValid = isValid.Value;
      }
      
      Context.SqlUpdate<ChatDataHolder>(Where.Primary)
        .Execute(row);
    }

    /// <summary>
    /// Update the chat window's parameters.
    /// </summary>
    /// <param name="chatId">The chat to update.</param>
    /// <param name="windowWidth">Window width in pixels.</param>
    /// <param name="windowHeight">Window height in pixels.</param>
    /// <param name="windowX">Window X position in pixels.</param>
    /// <param name="windowY">Window Y position in pixels.</param>
    /// <param name="isValid">Whether the chat is deleted or not.</param>
    public void UpdateChatWindowParameters(string chatId, double windowWidth, double windowHeight, double windowX, double windowY, bool? isValid = null)
    {
      var row = new ChatDataHolder()
      {
        ChatId = chatId
      };

      var scalarResult = Context.SqlSelect<ChatDataHolder>(Where.Primary)
        .Execute(row);
      // An unknown chat id is silently ignored.
      if (scalarResult.RowsAffected == 0)
      {
        return;
      }

      row = scalarResult.MappedData<ChatDataHolder>().First();

      row.WindowHeight = windowHeight;
      row.WindowWidth = windowWidth;
      row.WindowX = windowX;
      row.WindowY = windowY;

      if (isValid != null)
      {
        row.IsValid = isValid.Value;
      }

      Context.SqlUpdate<ChatDataHolder>(Where.Primary)
        .Execute(row);
    }

    public void DeleteChat(string chatId)
    {
      // This is a soft delete: rows stay with VALID=0 and MISSEDCOUNT is zeroed. A later
      // AddChatMessage makes the chat valid again, but its old messages stay VALID=0 and are no
      // longer returned by GetChatMessages.
      Context.Execute("update CHAT set MISSEDCOUNT=0, VALID=0 where CHATID=@chatId",
        Context.GetParameters("@chatId", DbType.String, chatId));
      Context.Execute("update CHAT_MESSAGE set VALID=0 where CHATID=@chatId",
        Context.GetParameters("@chatId", DbType.String, chatId));
    }

    /// <summary>
    /// Remove all messages between th from and to timestamp, that are not archive messages.
    /// </summary>
    /// <param name="from">The starting date to start removal.</param>
    /// <param name="to">The end date to finish removal.</param>
    public void RemoveNonArchiveMessages(DateTime from, DateTime to)
    {
      // Bounds are inclusive and compared as UTC ticks. ToUniversalTime treats Unspecified dates
      // as local. Messages with a file name and archive messages are kept. A failure rethrows the
      // stored exception.
      var result = Context.SqlDelete<ChatMessageDataHolder>(Where.NoneOrCustom, additionalWhere: "TIMESTAMP>=@from and TIMESTAMP<=@to and FILENAME is null and ARCHIVE=0",
        additionalParameters: Context.GetParameters("@from", DbType.Int64, from.ToUniversalTime().Ticks, "@to", DbType.Int64, to.ToUniversalTime().Ticks))
        .Execute();
      if (!result.Success)
      {
        throw result.Exception;
      }
    }

    /// <summary>
    /// Add a chat partner to the chat session.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="partnerId">The chat partner id.</param>
    public bool AddChatPartner(string chatId, string partnerId)
    {
      var row = new ChatPartnerDataHolder()
      {
        ChatId = chatId,
        Uid = partnerId.ToLower(),
        Participating = true
      };

      var result = Context.SqlSelect<ChatPartnerDataHolder>(Where.NoneOrCustom, additionalWhere: "CHATID=@ChatId and JID=@JID",
        additionalParameters: Context.GetParameters("@ChatId", DbType.String, chatId, "@JID", DbType.String, partnerId.ToLower()))
        .Execute();

      if (result.RowsAffected == 0)
      {
        Context.SqlInsert<ChatPartnerDataHolder>().Execute(row);
        return true;
      }
      
      // A partner who is already participating means nothing changed, so it returns false. A
      // partner removed earlier is reactivated on their existing row rather than inserted twice.
      if (result.MappedData<ChatPartnerDataHolder>().First().Participating)
      {
        return false;
      }

      // The existing row's key is read from the raw result, so the primary-key update hits that
      // row.
      row.PartnerId = Convert.ToInt32(result.Data.Rows[0]["CHAT_PARTNERID"]);
      result = Context.SqlUpdate<ChatPartnerDataHolder>(Where.Primary).Execute(row);
      return true;
    }

    /// <summary>
    /// Set those members that are part of memberIds, and those already not participating, to not-participating.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <param name="memberIds">The members to set to not-participating.</param>
    public bool RemoveChatPartnerNotParticipating(string chatId, IEnumerable<string> memberIds)
    {
      var retVal = false;
      var oldMembersResult = Context.SqlSelect<ChatPartnerDataHolder>(Where.NoneOrCustom, additionalWhere: "CHATID=@ChatId",
        additionalParameters: Context.GetParameters("@ChatId", DbType.String, chatId))
        .Execute();

      // Materialised once because Contains runs for every stored member.
      var memberArray = memberIds.ToArray();
      var memberList = oldMembersResult.MappedData<ChatPartnerDataHolder>();

      foreach (var member in memberList)
      {
        // Listed members and members already not participating are both rewritten as not
        // participating. So the method returns true whenever the chat has any non-participant,
        // even for an empty memberIds. Contains compares exact case against the stored lowercase
        // Uid.
        if (memberArray.Contains(member.Uid) || !member.Participating)
        {
          // Not a participating chat partner anymore or moved from others
          member.Participating = false;
          Context.SqlUpdate<ChatPartnerDataHolder>(Where.NoneOrCustom, additionalWhere: "CHATID = @ChatId and JID = @UID",
            additionalParameters: Context.GetParameters("@ChatId", DbType.String, chatId, "@UID", DbType.String, member.Uid))
            .Execute(member);
          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Get the chat partners.
    /// </summary>
    /// <param name="chatId">The chat id.</param>
    /// <returns>Returns the list of chat partners in the dataset.</returns>
    public IEnumerable<IChatPartnerDataHolder> GetChatPartners(string chatId)
    {
      var row = new ChatPartnerDataHolder()
      {
        ChatId = chatId
      };

      return Context.SqlSelect<ChatPartnerDataHolder>(Where.NoneOrCustom, additionalWhere: "CHATID=@ChatId and PARTICIPATING=1",
        additionalParameters: Context.GetParameters("@ChatId", DbType.String, chatId))
        .Execute(row)
        .MappedData<ChatPartnerDataHolder>();
    }

    /// <summary>
    /// Get the value of a setting.
    /// </summary>
    /// <param name="key">The key of the setting.</param>
    /// <returns>Returns the value of the setting.</returns>
    /// <exception cref="KeyNotFoundException">If the key is not found.</exception>
    public string GetSetting(string key)
    {
      var result = Context.SqlSelect<ChatSettingDataHolder>(Where.NoneOrCustom, additionalWhere: "KEY=@key",
      additionalParameters: Context.GetParameters("@key", DbType.String, key))
      .Execute();
      if (!result.Success)
      {
        throw result.Exception;
      }
      // A missing key throws. An existing row whose value is null returns null.
      if (result.RowsAffected == 0)
      {
        throw new KeyNotFoundException("Key not found in SETTING table. Key=\"" + key + "\".");
      }
      return result.MappedData<ChatSettingDataHolder>().FirstOrDefault()?.Value;
    }

    /// <summary>
    /// Sets the value of a setting.
    /// </summary>
    /// <param name="key">The key to set.</param>
    /// <param name="value">The value to set.</param>
    public void SetSetting(string key, string value)
    {
      var result = Context.SqlSelect<ChatSettingDataHolder>(Where.NoneOrCustom, additionalWhere: "KEY=@key",
      additionalParameters: Context.GetParameters("@key", DbType.String, key))
      .Execute();

      // A failed select falls through to the insert path.
      if (result.Success && result.RowsAffected != 0)
      {
        var settingEntry = result.MappedData<ChatSettingDataHolder>().FirstOrDefault();
        if (settingEntry == null) throw new InvalidOperationException("Failed to retrieve setting entity.");
        settingEntry.Value = value;
        Context.SqlUpdate<ChatSettingDataHolder>(Where.Primary).Execute(settingEntry);
        return;
      }
      
      var row = new ChatSettingDataHolder()
      {
        Key = key,
        Value = value
      };
      Context.SqlInsert<ChatSettingDataHolder>().Execute(row);
    }

    /// <summary>
    /// Erases the message archive and resets all settings.
    /// </summary>
    public void EraseDb()
    {
      bool ok = true;
      // All five statements share one transaction: any failure rolls all of them back. The
      // exception is swallowed, so the caller gets no signal.
      using (var connection = Context.CreateConnection())
      {
        var trans = connection.BeginTransaction();
        try
        {
          // Settings are set to 0 rather than deleted, so GetSetting still finds every key
          // afterwards.
          var delResult = Context.Execute("UPDATE SETTING SET VALUE=0", null, trans);//reset settings
          if (!delResult.Success) throw delResult.Exception;
          delResult = Context.Execute("DELETE FROM AVATAR", null, trans);
          if (!delResult.Success) throw delResult.Exception;
          // Partners and messages are removed before CHAT, so no row still names a CHATID whose
          // chat row is gone.
          delResult = Context.Execute("DELETE FROM CHAT_PARTNER", null, trans);
          if (!delResult.Success) throw delResult.Exception;
          delResult = Context.Execute("DELETE FROM CHAT_MESSAGE", null, trans);
          if (!delResult.Success) throw delResult.Exception;
          delResult = Context.Execute("DELETE FROM CHAT", null, trans);
          if (!delResult.Success) throw delResult.Exception;
        }
        catch
        {
          ok = false;
        }
        finally
        {
          if (ok)
          {
            trans.Commit();
          }
          else
          {
            trans.Rollback();
          }
        }
      }
    }

    /// <summary>
    /// Schema migrations come from ChatDbUpdater.UPDATE_SCRIPTS.
    /// </summary>
    protected override IReadOnlyList<string> GetUpdateScripts()
    {
      return ChatDbUpdater.UPDATE_SCRIPTS;
    }
  }
}
