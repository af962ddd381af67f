/*
 * Groups a device catalogue and cloud settings behind IConfigurationParams.
 */
namespace ObmeVia
{
  public class ConfigurationParams: IConfigurationParams
  {
    public IDeviceCatalogue DeviceCatalogue { get; set; }
    public ICloudConfig CloudConfig { get; set; }
    public string Reserved2 { get; set; }
  }
}
