namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Sequential)]
  internal struct FenlarioPairingList
  {
    /// <summary>
    /// Number of entries PairedDeviceInfo points to.
    /// </summary>
    public UInt16 PairedDeviceCount;          /**< Count of paired devices in the List */
    /// <summary>
    /// Read PairedDeviceInfo as final only when search reports done.
    /// </summary>
    public DeviceSearchStatus SearchStatus;   /**< Devicelist Search status if SEARCH_DONE then DeviceList is done else still searching */
    /// <summary>
    /// Released with FreePairingList, not per entry.
    /// </summary>
    public IntPtr PairedDeviceInfo;  /**< Paired device Information - Pointer to FenlarioPairedDevice pointer array */
  }
}
