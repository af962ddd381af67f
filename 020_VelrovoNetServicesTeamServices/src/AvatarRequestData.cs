namespace Velrovo.Net.Services.TeamServices
{
    /// <summary>
    /// Identifies whose avatar to fetch: the team member id together with the key under which the avatar
    /// is requested.
    /// </summary>
    public class AvatarRequestData
    {
        public long TeamMemberId { get; private set; }
        public string AvatarRequestKey { get; private set; }

        public AvatarRequestData(long teamMemberId, string avatarRequestKey)
        {
            TeamMemberId = teamMemberId;
            AvatarRequestKey = avatarRequestKey;
        }
    }
}
