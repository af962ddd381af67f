/*
 * Declares listing profiles and selecting one by string id, with a ProfilesChanged event.
 */
using System;
using System.Collections.Generic;
using Velrovo.UniConnect.Crown.Model.Json;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    public interface IProfileHandling
    {
        event EventHandler ProfilesChanged;
        IEnumerable<IProfileInfo> GetProfiles();
        void SetProfile(string profileId);
    }
}
