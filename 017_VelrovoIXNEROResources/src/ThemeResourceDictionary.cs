using System.Windows;

namespace Velrovo.IXNERO.Resources
{
    /// <summary>This class represents the <see cref="ResourceDictionary" /> of the Telefon application.</summary>
    public class ThemeResourceDictionary : ResourceDictionary
    { }
}
