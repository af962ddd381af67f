namespace Velrovo.IXNERO.ChatBase.UI.Extensions;

public static class FileExtensions
{
    /// <summary>
    /// Returns the input unchanged unless it ends in ".lnk" (a case-sensitive match) and the
    /// shortcut has a target path.
    /// </summary>
    public static string FollowShortCutFile(this string file)
    {
        if (!file.EndsWith(".lnk"))
        {
            return file;
        }

        var shell = new IWshRuntimeLibrary.WshShell(); //Create a new WshShell Interface
        var link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(file); //Link the interface to our shortcut

        if (string.IsNullOrEmpty(link.TargetPath))
        {
            return file;
        }

        return link.TargetPath;
    }
}
