/*
 * Declares a channel type that adds nothing to its synchronous base; the constructor only forwards
 * core and name.
 */
using System.Runtime.CompilerServices;

namespace Velrovo.UniConnect.Crown.Channels
{
    public class ImmediateChannel : SynchronousChannel
    {
        /// <summary>
        /// Protected internal, so only this assembly or subclasses can construct one.
        /// </summary>
        protected internal ImmediateChannel(IApiCore core, string name = "") : base(core, name) { } 
    }
}
