namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;

/// <summary>
/// A chat as a window needs it, with its stored window size and position.
/// </summary>
public class ChatInfoData
{
    public string ChatId { get; set; }
    public string ChatName { get; set; }
    public bool IsGroupChat { get; set; }
    public bool IsReadonly { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double WindowX { get; set; }
    public double WindowY { get; set; }
}
