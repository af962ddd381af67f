using System;

namespace ObmeVia
{
  public class DectInfoErrorCount
  {
    /// <summary>
    /// Each counter is a UInt16, so counts stop at 65535 and can wrap past it if summed without
    /// care.
    /// </summary>
    public System.UInt16 SyncError { get; set; }

    /// <summary>
    /// A mailbox errors since last update
    /// </summary>
    public System.UInt16 AErrors { get; set; }

    /// <summary>
    /// X mailbox errors since last update
    /// </summary>
    public System.UInt16 XErrors { get; set; }

    /// <summary>
    /// Z mailbox errors since last update
    /// </summary>
    public System.UInt16 ZErrors { get; set; }
    /// <summary>
    /// Hub telegram RF carrier sync errors
    /// </summary>
    public System.UInt16 HUBSyncErrors { get; set; }

    /// <summary>
    /// Hub A-field header CRC and parity errors
    /// </summary>
    public System.UInt16 HUBAFieldErrors { get; set; }

    /// <summary>
    /// Counter for hand-overs in headses and receivers
    /// </summary>
    public System.UInt16 HandoverCount { get; set; }
  }
}
