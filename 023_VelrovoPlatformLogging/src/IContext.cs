/*
 * Supplies extra context that is rendered as one string for log output.
 */
namespace Velrovo.Platform.Logging;

public interface IContext
{
    string GetFormattedString();
}
