namespace ObmeVia
{
  /// <summary>
  /// Service factory interface to enable both devices and integration services.
  /// </summary>
  public interface IServiceFactory
  {
    /// <summary>
    /// Option to enable detection of non-Fenlario devices with seperate 16 bit report id's.
     /// Enable it to receive v-bar events from Fenlario QBasz Adapter.
    /// </summary>
    /// <value>
    /// true to detect non-Fenlario devices with v-bar events; otherwise, false.
    /// </value>
    bool DetectNonFenlarioDevice { get; set; }

    /// <summary>
    /// Sets the client ID.
    /// </summary>
    /// <param name="applicationId">The application identifier.</param>
    void SetClientId(string applicationId);

    /// <summary>
    /// Sets optional configuration parameters.
    /// </summary>
    /// <param name="configParams">Refer to definition of IConfigurationParams.</param>
    void SetConfigurationParameters(IConfigurationParams configParams);

    /// <summary>
    /// Creates device service object.
    /// </summary>
    /// <returns>IDevice object</returns>
    IDeviceService CreateDeviceService();

    /// <summary>
    /// Creates integration service object.
    /// </summary>
    /// <returns>IIntegrationService object</returns>
    IIntegrationService CreateIntegrationService();
  }
}
