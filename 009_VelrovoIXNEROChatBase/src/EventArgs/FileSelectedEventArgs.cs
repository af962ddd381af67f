/*
 * Carries a file name with the event, and handlers can change it.
 */
namespace Velrovo.IXNERO.ChatBase.EventArgs;

public class FileSelectedEventArgs(string fileName) : System.EventArgs {
    public string FileName { get; set; } = fileName;
}
