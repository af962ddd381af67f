/*
 * Event arguments with one flag, FullFetch, fixed when the instance is constructed.
 */
using System;

namespace Velrovo.Net.Services.TeamServices
{
    public class TeamReceivedEventArgs : EventArgs
    {
        public bool FullFetch { get; }

        public TeamReceivedEventArgs(bool fullFetch)
        {
            FullFetch = fullFetch;
        }
    }
}
