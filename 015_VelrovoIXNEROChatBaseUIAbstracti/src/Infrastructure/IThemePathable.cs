namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

/// <summary>
/// A view model that carries the path of the theme its view is styled with.
/// </summary>
public interface IThemePathable
{
    string ThemePath { get; set; }
}
