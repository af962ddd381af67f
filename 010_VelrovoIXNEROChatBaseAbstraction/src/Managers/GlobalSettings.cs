/*
 * Declares GlobalSettings as an empty class with no fields, properties or methods.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Managers
{
    public class GlobalSettings
    {
    }
}
