/*
 * Network settings: a switch to block all access, base URLs for capabilities and firmware, and a
 * proxy.
 */
namespace ObmeVia
{
  public class CloudConfig: ICloudConfig
  {
    public bool BlockAllNetworkAccess { get; set; }
    public string BaseUrlCapabilities { get; set; }
    public string BaseUrlFirmware { get; set; }
    public string Proxy { get; set; }

  }
}
