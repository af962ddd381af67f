namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    /// <summary>
    /// The presence of one resource: its availability and an optional status text.
    /// </summary>
    public interface IStatus
    {
        Available Availability { get; }
        string Message { get; }
    }
}
