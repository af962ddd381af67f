namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// What an error mail reports of the logged-in user.
/// </summary>
public interface IErrorLogProvider
{
    string Email { get; }
    string BrandingErrorMailTo { get; }
    string HotDeskingId { get; }
    string Username { get; }
    string PhoneNumber { get; }
    string SipUsername { get; }
    string JID { get; }
    byte[] GetClientLog();
}
