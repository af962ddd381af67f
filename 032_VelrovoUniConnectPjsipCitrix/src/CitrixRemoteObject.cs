/*
 * Base class for objects that live on the remote side of the Citrix channel. ObjectId records
 * whether the remote counterpart exists, and SendAction refuses to send until it does. It then
 * sends through CitrixChannel.SendMessage and counts only a successful Ack as success.
 */
using System;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;

namespace Velrovo.UniConnect.Pjsip.Citrix;

public class CitrixRemoteObject
{
    public int ObjectId { get; protected internal set; } = -1;

    /// <summary>
    /// ObjectId starts at -1, and 0 also counts as not created, because only positive ids pass.
    /// </summary>
    public bool IsCreatedOnRemote => ObjectId > 0;

    protected void CheckValid()
    {
        if (!IsCreatedOnRemote)
        {
            throw new InvalidOperationException($"Can not access object {this.GetType().Name}. Remote object not created (yet).");
        }
    }

    /// <summary>
    /// Sends an action on this remote object; false (logged) when the remote side does not acknowledge it.
    /// </summary>
    protected bool SendAction(CitrixMessage msg, LogTag tag = LogTag.SipManager)
    {
        CheckValid();
        Ack ack = CitrixChannel.SendMessage<Ack>(msg, msg.InnerCase.ToString(), 5000);
        if (CitrixChannel.IsAckOk(ack))
            return true;
        Log.Error($"Remote {msg.InnerCase} failed: objectId={ObjectId}; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};", tag: tag);
        return false;
    }
}
