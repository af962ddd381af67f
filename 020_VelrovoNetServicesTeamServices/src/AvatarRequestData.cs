namespace Velrovo.Net.Services.TeamServices
{
    /// <summary>
    /// Identifies whose avatar to fetch: the person id together with the key under which the avatar
    /// is requested.
    /// </summary>
    public class AvatarRequestData
    {
        public long PersonId { get; private set; }
        public string AvatarRequestKey { get; private set; }

        public AvatarRequestData(long personId, string avatarRequestKey)
        {
            PersonId = personId;
            AvatarRequestKey = avatarRequestKey;
        }
    }
}
