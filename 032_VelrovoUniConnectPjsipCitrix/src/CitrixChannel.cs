/*
 * Wraps one shared Citrix virtual channel behind a static facade. ReCreateChannel builds or
 * reopens the channel and hooks its four events, which are logged and raised again as static
 * events with a null sender. The send methods copy the channel reference under virtualChannelLock
 * and then send outside the lock. SendMessage blocks for an answer and turns the returned bytes
 * into a typed protobuf message through ParseResponse, SendMessageAsync returns at once, and
 * SendAck answers a received message id. Until ReCreateChannel has run, every send method throws
 * InvalidOperationException.
 */
using System;
using System.Runtime.CompilerServices;
using Google.Protobuf;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Citrix;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;

namespace Velrovo.UniConnect.Pjsip.Citrix;

internal static class CitrixChannel
{
    /// <summary>
    /// Guards every read and write of virtualChannel, which stays null until the first
    /// ReCreateChannel call.
    /// </summary>
    private static readonly object virtualChannelLock = new object();
    private static VirtualChannel virtualChannel = null;

    public static void ReCreateChannel(bool suppressLog = false)
    {
        lock (virtualChannelLock)
        {
            // SafeCloseChannel takes the same lock again, which a Monitor lock allows on the same
            // thread. It only closes the channel and does not clear the field, so an existing
            // instance is reused below and its handlers are not attached a second time.
            SafeCloseChannel(suppressLog);
            if (virtualChannel == null)
            {
                if (!suppressLog)
                    Log.Debug("Creating new Citrix Virtual Channel", Tag.Pjsip);

                // Handlers are attached only here, once per new instance.
                virtualChannel = new VirtualChannel(Sip.VIRTUAL_CHANNEL_NAME);
                virtualChannel.CommandReceived += Channel_CommandReceived;
                virtualChannel.AnswerReceived += Channel_AnswerReceived;
                virtualChannel.CitrixEvent += Channel_CitrixEvent;
                virtualChannel.Timeout += Channel_Timeout;
            }

            if (!suppressLog)
                Log.Debug("Opening Citrix Virtual Channel", Tag.Pjsip);
            // Runs for both a new and a reused instance, so a second call closes and reopens the
            // same channel.
            virtualChannel.Open();
        }
    }

    public static void SafeCloseChannel(bool suppressLog = false)
    {
        lock (virtualChannelLock)
        {
            if (!suppressLog)
                Log.Debug("Closing Citrix Virtual Channel", Tag.Pjsip);
            // The null-conditional call means closing before any channel exists only logs.
            virtualChannel?.Close();
        }
    }

    public static event EventHandler<TimeoutEventArgs> ChannelTimeout;

    private static void Channel_Timeout(object sender, TimeoutEventArgs e)
    {
        Log.Debug($"Citrix timeout received: messageId={e.MessageId};\";", Tag.Pjsip);

        // The static class has no instance to pass as sender, so subscribers get null plus the
        // original event args.
        ChannelTimeout?.Invoke(null, e);
    }

    public static event EventHandler<CitrixEventArgs> CitrixEvent;

    private static void Channel_CitrixEvent(object sender, CitrixEventArgs e)
    {
        // The channel's numeric level is cast directly to the logging Level, so the event is
        // logged at the severity the channel reports.
        Log.Instance.Log((Level)e.Level, $"Citrix event received: message=\"{e.Message}\";", tag: Tag.Pjsip);

        CitrixEvent?.Invoke(null, e);
    }

    public static event EventHandler<PacketEventArgs> AnswerReceived;

    private static void Channel_AnswerReceived(object sender, PacketEventArgs e)
    {
        Log.Debug($"Citrix AnswerReceived: messageId={e.MessageId};\";", Tag.Pjsip);

        AnswerReceived?.Invoke(null, e);
    }

    public static event EventHandler<PacketEventArgs> CommandReceived;

    private static void Channel_CommandReceived(object sender, PacketEventArgs e)
    {
        Log.Debug($"Citrix CommandReceived: messageId={e.MessageId};\";", Tag.Pjsip);

        CommandReceived?.Invoke(null, e);
    }

    /// <summary>
    /// Parses the bytes as a CitrixMessage and returns the set oneof member when it is of type T. A
    /// case not listed here gives null. So does a listed case of another type: an Ack arriving when
    /// T is ObjectIdResponse fails the as cast. A parse failure is logged with the raw packet and
    /// also gives null.
    /// </summary>
    internal static T ParseResponse<T>(byte[] response)
        where T : class, IMessage<T>
    {
        try
        {
            var citrixMessage = CitrixMessage.Parser.ParseFrom(response);
            switch (citrixMessage.InnerCase)
            {
                case CitrixMessage.InnerOneofCase.Ack:
                    return citrixMessage.Ack as T;
                case CitrixMessage.InnerOneofCase.ObjectIdResponse:
                    return citrixMessage.ObjectIdResponse as T;
                case CitrixMessage.InnerOneofCase.SipStackStatusAnswer:
                    return citrixMessage.SipStackStatusAnswer as T;
                case CitrixMessage.InnerOneofCase.CreateAccountAnswer:
                    return citrixMessage.CreateAccountAnswer as T;
                case CitrixMessage.InnerOneofCase.AppStartAnswer:
                    return citrixMessage.AppStartAnswer as T;
                case CitrixMessage.InnerOneofCase.AppStartLogTransferAnswer:
                    return citrixMessage.AppStartLogTransferAnswer as T;
                case CitrixMessage.InnerOneofCase.AppTransferLogPartAnswer:
                    return citrixMessage.AppTransferLogPartAnswer as T;
                case CitrixMessage.InnerOneofCase.AudioDeviceManagerCreateAnswer:
                    return citrixMessage.AudioDeviceManagerCreateAnswer as T;
            }
        }
        catch (Exception e)
        {
            Log.Error("Unexpected response received: packet=\"" + new ByteStream(response).ToString(16) + "\";",
                Tag.Pjsip, exception: e);
        }

        return null;
    }

    internal static T ParseCommand<T>(byte[] response) 
        where T : class, IMessage<T>
    {
        try
        {
            _ = CitrixMessage.Parser.ParseFrom(response).InnerCase;
        }
        catch (Exception e)
        {
            Log.Error("Unexpected command received: packet=\"" + new ByteStream(response).ToString(16) + "\";",
                Tag.Pjsip, exception: e);
        }

        return null;
    }

    /// <summary>
    /// A missing ack counts as Failed, so IsAckOk(null) is false and only Success returns true.
    /// </summary>
    internal static bool IsAckOk(Ack ack)
    {
        return (ack?.StatusCode ?? Ack.Types.StatusCode.Failed) == Ack.Types.StatusCode.Success;
    }

    internal static void SendAck(ulong messageId, 
        Ack.Types.StatusCode statusCode, int errorCode = 0, string statusMessage = "", 
        [CallerMemberName] string caller = "")
    {
        // The reference is copied under the lock and used after the lock is released, so the send
        // does not hold virtualChannelLock while it runs.
        VirtualChannel localChannel;
        lock (virtualChannelLock)
            localChannel = virtualChannel;
        if (localChannel != null)
        {
            // Wraps the Ack in a CitrixMessage and sends it as the answer to messageId. errorCode
            // and statusMessage default to 0 and an empty string.
            localChannel.SendAnswer(new CitrixMessage()
            {
                Ack = new Ack()
                {
                    StatusCode = statusCode,
                    ErrorCode = errorCode,
                    StatusMessage = statusMessage
                }
            }.ToByteArray(), messageId);
        }
        else
        {
            // caller is filled in by CallerMemberName and names the method that tried to send.
            throw new InvalidOperationException($"Send Ack for \"{caller}\" could not be performed. No virtual channel available.");
        }
    }

    /// <summary>
    /// Blocks for up to timeOutInMS (5000 ms by default) and returns null when the answer cannot be
    /// parsed as TResponse.
    /// </summary>
    internal static TResponse SendMessage<TResponse>(CitrixMessage msg, [CallerMemberName] string caller = "",
        int timeOutInMS = 5 * 1000)
        where TResponse : class, IMessage<TResponse>
    {
        VirtualChannel localChannel;
        lock (virtualChannelLock)
            localChannel = virtualChannel;
        if (localChannel != null)
        {
            // Waits up to timeOutInMS for the reply. The raw reply goes straight to ParseResponse,
            // so an answer of the wrong kind comes back as null instead of throwing.
            var res = localChannel.SendCommand(msg.ToByteArray(), timeOutInMS);
            return ParseResponse<TResponse>(res);
        }
        else
        {
            throw new InvalidOperationException($"Remote action \"{caller}\" could not be performed. No virtual channel available.");
        }
    }
    
    internal static ulong SendMessageAsync(CitrixMessage msg, [CallerMemberName] string caller = "")
    {
        VirtualChannel localChannel;
        lock (virtualChannelLock)
            localChannel = virtualChannel;
        if (localChannel != null)
        {
            // Returns the ulong that SendCommandAsync yields, without waiting for any reply.
            return localChannel.SendCommandAsync(msg.ToByteArray());
        }
        else
        {
            throw new InvalidOperationException($"Remote action \"{caller}\" could not be performed. No virtual channel available.");
        }
    }
}
