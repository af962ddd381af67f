/*
 * Carries an exception and an optional reason string, set once when created.
 */
namespace Velrovo.IXNERO.ChatBase.EventArgs;

public class ExceptionEventArgs : System.EventArgs {
    internal ExceptionEventArgs(Exception e, string reason = null) {
        Exception = e;
        Reason = reason;
    }

    public Exception Exception { get; private set; }

    public string Reason { get; private set; }
}
