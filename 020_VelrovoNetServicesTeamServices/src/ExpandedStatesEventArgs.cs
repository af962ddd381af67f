/*
 * Event arguments carrying a dictionary of ExpandedState values keyed by string. The caller's
 * dictionary is stored as passed.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.Net.Services.TeamServices
{
    public class ExpandedStatesEventArgs : EventArgs
    {
	    public IDictionary<string, ExpandedState> ExpandedStates {get;}

		public ExpandedStatesEventArgs(IDictionary<string, ExpandedState> expandedStates)
		{
			ExpandedStates = expandedStates;
		}
    }
}
