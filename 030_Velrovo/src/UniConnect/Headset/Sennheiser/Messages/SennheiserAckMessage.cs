using System.Xml;
using System.Xml.Serialization;

namespace Velrovo.UniConnect.Headset.Sennheiser.Messages;

/// <summary>
/// Represents an acknowledgment message from a Sennheiser headset.
/// </summary>
[XmlRoot(ElementName = "Ack")]
public class SennheiserAckMessage
{
    /// <summary>
    /// Gets or sets the function name associated with the acknowledgment message.
    /// </summary>
    [XmlAttribute(AttributeName = "FName")]
    public required string FunctionName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the operation was successful.
    /// </summary>
    [XmlAttribute(AttributeName = "Success")]
    public required bool Success { get; set; }

    /// <summary>
    /// Gets or sets the numerical result of the operation, if applicable.
    /// </summary>
    [XmlIgnore]
    public int? NumResult { get; set; }

    /// <summary>
    /// Gets or sets the XML attribute form of <see cref="NumResult"/>.
    /// </summary>
    [XmlAttribute(AttributeName = "NumResult")]
    public string? NumResultText
    {
        get => NumResult.HasValue ? XmlConvert.ToString(NumResult.Value) : null;
        set => NumResult = string.IsNullOrEmpty(value) ? null : XmlConvert.ToInt32(value);
    }

    /// <summary>
    /// Gets or sets the string result of the operation, if applicable.
    /// </summary>
    [XmlAttribute(AttributeName = "StrResult")]
    public string? StrResult { get; set; }
}
