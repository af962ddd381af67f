/*
 * Event arguments carrying bool flags keyed by long values. The caller's dictionary is stored as
 * passed.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.Net.Services.TeamServices
{
    public class FavoriteStatesEventArgs : EventArgs
    {
	    public IDictionary<long, bool> FavoriteStates {get;}

		public FavoriteStatesEventArgs(IDictionary<long, bool> favoriteStates)
		{
			FavoriteStates = favoriteStates;
		}
    }
}
