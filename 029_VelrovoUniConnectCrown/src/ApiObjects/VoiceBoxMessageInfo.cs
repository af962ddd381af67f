/*
 * Maps a voice box message element to an ApiObject that holds its message id and duration.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects;
[ParsingTag("voiceBoxMessage", " ", false)]
public class VoiceBoxMessageInfo : ApiObject
{
    [ParsingTag("voiceBoxMessageId", " ", false)]
    public long? VoiceBoxMessageId { get; set; }

    [ParsingTag("durationMsec", " ", false)]
    public long DurationMsec { get; set; }
}
