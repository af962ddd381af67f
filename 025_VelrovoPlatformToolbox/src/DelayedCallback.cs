/*
 * Declares a callback that receives an optional state object and an elapsed time in milliseconds.
 */
namespace Velrovo.Platform.Toolbox;

public delegate void DelayedCallback(object? state, int elapsedMillis);
