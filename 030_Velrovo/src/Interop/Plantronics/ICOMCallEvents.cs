/*
 * Handler signature for a COM call-state-change event, receiving one argument marshaled as an
 * interface.
 */
namespace Interop.Plantronics
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeIdentifier makes the runtime treat this delegate as equivalent to embedded interop types
    /// with the same scope and identifier.
    /// </summary>
    [TypeIdentifier("69ED1B66-6D98-4C42-858E-7D8CB2728AB7", "Interop.Plantronics.ICOMCallEvents_onCallStateChangedEventHandler")]
    public delegate void ICOMCallEvents_onCallStateChangedEventHandler([MarshalAs(UnmanagedType.Interface), In] COMCallEventArgs callEventArgs);
}
