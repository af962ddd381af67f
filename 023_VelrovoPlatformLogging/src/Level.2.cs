/*
 * Severity levels ordered from Debug up to Fatal, with None last.
 */
namespace Velrovo.Platform.Logging;

public enum Level
{
    Debug,
    Info,
    Warn,
    Error,
    Fatal,
    None
}
