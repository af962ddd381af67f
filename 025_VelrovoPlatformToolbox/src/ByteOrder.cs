/*
 * Names two byte orderings; with no explicit values, Intel is 0 and Network is 1.
 */
namespace Velrovo.Platform.Toolbox;

public enum ByteOrder
{
    Intel,
    Network
}
