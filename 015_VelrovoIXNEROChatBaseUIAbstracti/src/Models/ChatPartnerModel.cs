namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;

/// <summary>
/// A partner of a chat; IsActive tells whether the partner still takes part.
/// </summary>
public class ChatPartnerModel
{
    public string ExternalId { get; set; }
    public string ChatId { get; set; }
    public bool IsActive { get; set; }
}
