using System;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Crown;

/// <summary>
///     This class is serializable and, therefore suitable
///     to giving it by an IPC method to the BuroOnline system.
///     The BuroOnline system will then create an authentication
///     network connection.
/// </summary>
[Serializable]
public
class ApiConfiguration {
    /// <summary>
    /// The nullable key and login members may stay unset; readers of a deserialized configuration
    /// must check them for null.
    /// </summary>
    public
    Velrovo.UniConnect.Crown.ApiObjects.SignUpLoginname?
    ApiLoginname { get; set; }

    public
    Velrovo.UniConnect.Crown.ApiObjects.ServerPublicKey?
    ServerPublicKey { get; set; }

    public
    ClientKeyPair?
    ClientKeyPair { get; set; }

    public
    ParsingMode
    ParsingMode { get; set; }

    /// <summary>
    /// Defaults to an empty string rather than null, so a configuration built without setting it
    /// still serializes and reads back without null checks.
    /// </summary>
    public
    string
    ApiBaseUrl { get; set; } = "";

    public
    string
    Server { get; set; } = "";

    /// <summary>
    ///     Kopiert die aktuellen Konfigurations-Parameter in die
    ///     übergebene Authentication-Instanz
    /// </summary>
    /// <param name="manager">
    ///     The manager instance to be updated
    /// </param>
    public
    void
    NotifyChanged(
        ApiManager?
        manager ) {
        // A null manager is ignored, so calling this before a manager exists does nothing. The
        // manager receives the whole configuration as an XML string rather than this object, which
        // keeps the manager independent of this type's references.
        if ( manager is not null )
            manager.ConfigurationChanged(
                XmlHelper.SerializeToString(
                    this,
                    true
                ) );
    }

    /// <summary>
    ///     Erstellt die Bestandteile einer API-Konfiguration aus der
    ///     übergebenen XML-Darstellung
    /// </summary>
    /// <param name="xmlString">
    ///     The API parameters in XML format
    /// </param>
    /// <returns>
    ///     The created strongly-typed API parameter
    /// </returns>
    public static
    ApiConfiguration
    CreateFromXml(
        string
        xmlString ) =>
        XmlHelper.DeserializeFromString<ApiConfiguration>(
            xmlString );
}
