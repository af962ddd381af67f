/*
 * Holds four settable string properties for a chat user in a struct, so each assignment copies all
 * four values.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    public struct ChatUserInfo
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
