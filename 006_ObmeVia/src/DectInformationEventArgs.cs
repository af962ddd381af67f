/*
 * Event data pairing a device id with its DECT information.
 */
using System;

namespace ObmeVia
{
  public class DectInformationEventArgs : EventArgs
  {
    public int DeviceId { get; set; }
  
    public DectInformation DectInformation { get; set; }
  }
}
