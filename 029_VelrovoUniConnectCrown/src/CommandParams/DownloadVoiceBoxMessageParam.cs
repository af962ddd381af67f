namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// Download the contents of a voice box message.
/// </summary>
public class DownloadVoiceBoxMessageParam : CommandParam
{
    /// <summary>
    /// The id is a plain long, so the tag is always sent, as 0 when unset.
    /// </summary>
    internal override string GetCommandTagsXml() => NullableStringXml(VoiceBoxMessageId, "voiceBoxMessageId") ?? "";

    public long VoiceBoxMessageId { get; set; }
}
