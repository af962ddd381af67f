/*
 * Immutable event payload pairing a channel with the state it changed to; the channel is not
 * checked for null.
 */
using System;
using Velrovo.UniConnect.Crown.Channels;

namespace Velrovo.UniConnect.Crown
{
    public class ChannelStateChangedEventArgs : EventArgs
    {
        public IApiChannel Channel { get; private set; }
        public ChannelState State { get; private set; }

        public ChannelStateChangedEventArgs(IApiChannel channel, ChannelState state)
        {
            this.Channel = channel;
            this.State = state;
        }
    }
}
