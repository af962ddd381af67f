/*
 * Holds one call's parties, routing, status, timing and attachments as read from an XML reply.
 * ApiObject.ParseXml fills each tagged property from the first child element with that tag: text
 * goes into strings, bool, int and long are parsed for scalars, space-split text fills lists, and
 * fax, voice box, recording and journal elements become nested ApiObjects. This override then
 * derives local DateTime copies of the millisecond timestamps, so those LocalTime properties are
 * meaningful only after ParseXml. Any failure on a tagged element stops the parse with an
 * InvalidOperationException.
 */
using System.Text.Json;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

/// <summary>
/// ApiObject's static constructor registers class-level tags, so a pickupCall element is built as a
/// Call. An element named call also reaches this class through the first-letter uppercasing lookup.
/// </summary>
[ParsingTag("pickupCall", " ")]
public class Call: ApiObject
{
    /// <summary>
    /// String tags receive the element's InnerText verbatim; an absent element keeps the empty
    /// default.
    /// </summary>
    [ParsingTag("callId", " ")] public string CallId { get; set; } = "";

    [ParsingTag("callerNumber", " ")]
    public string CallerNumber { get; set; } = "";

    [ParsingTag("callerDisplay", " ")] public string CallerDisplay { get; set; } = "";

    /// <summary>
    /// Parsed with long.Parse, so empty or non-numeric text aborts parsing with an
    /// InvalidOperationException naming the tag and property.
    /// </summary>
    [ParsingTag("callerRoute", " ")] public long CallerRoute { get; set; }

    /// <summary>
    /// bool.Parse takes true or false in any case, with surrounding whitespace allowed; text like 1
    /// or yes fails the parse.
    /// </summary>
    [ParsingTag("callerExternal", " ")] public bool CallerExternal { get; set; }

    [ParsingTag("callerOutgoing", " ")] public bool CallerOutgoing { get; set; }

    /// <summary>
    /// The parser splits the text on the first delimiter character and appends each non-blank piece
    /// converted to long, so "7  9" adds 7 and 9. The list must be non-null because items are added
    /// into the existing instance.
    /// </summary>
    [ParsingTag("callerDevices", " ")]
    public List<long> CallerDevices { get; set; } = new();

    [ParsingTag("callerActiveDevices", " ")]
    public List<long> CallerActiveDevices { get; set; } = new();

    [ParsingTag("callerPersons", " ")]
    public List<long> CallerPersons { get; set; } = new();

    [ParsingTag("callerActivePersons", " ")]
    public List<long> CallerActivePersons { get; set; } = new();
    
    [ParsingTag("callerRedirectToCall", " ")]
    public string CallerRedirectToCall { get; set; } = "";
    

    [ParsingTag("callerStatus", " ")] public string CallerStatus { get; set; } = "";

    /// <summary>
    /// if different from callerNumber
    /// </summary>
    [ParsingTag("callerDialedNumber", " ")]
    public string CallerDialedNumber { get; set; } = "";

    [ParsingTag("calleeNumber", " ")] public string CalleeNumber { get; set; } = "";
    [ParsingTag("calleeDisplay", " ")] public string CalleeDisplay { get; set; } = "";

    /// <summary>
    /// An absent calleeRoute leaves 0, which cannot be told apart from a 0 that was sent.
    /// </summary>
    [ParsingTag("calleeRoute", " ")] public long CalleeRoute { get; set; }

    [ParsingTag("calleeExternal", " ")] public bool CalleeExternal { get; set; }

    [ParsingTag("calleeOutgoing", " ")] public bool CalleeOutgoing { get; set; }
    
    [ParsingTag("calleeDevices", " ")]
    public List<long> CalleeDevices { get; set; } = new();

    [ParsingTag("calleeActiveDevices", " ")]
    public List<long> CalleeActiveDevices { get; set; } = new();

    [ParsingTag("calleePersons", " ")]
    public List<long> CalleePersons { get; set; } = new();

    [ParsingTag("calleeActivePersons", " ")]
    public List<long> CalleeActivePersons { get; set; } = new();

    [ParsingTag("calleeRedirectToCall", " ")]
    public string CalleeRedirectToCall { get; set; } = "";

    [ParsingTag("calleeStatus", " ")] public string CalleeStatus { get; set; } = "";
    /// <summary>
    /// if different from calleeNumber
    /// </summary>
    [ParsingTag("calleeDialedNumber", " ")]
    public string CalleeDialedNumber { get; set; } = "";

    [ParsingTag("callerReferNumber", " ")] public string CallerReferNumber { get; set; } = "";
    [ParsingTag("callerReferDisplay", " ")] public string CallerReferDisplay { get; set; } = "";
    [ParsingTag("callerReferDevices", " ")] public List<long> CallerReferDevices { get; set; } = new();
    [ParsingTag("callerReferPersons", " ")] public List<long> CallerReferPersons { get; set; } = new();
    
    [ParsingTag("callerReferRoute", " ")] public long CallerReferRoute { get; set; }
    [ParsingTag("calleeReferRoute", " ")] public long CalleeReferRoute { get; set; }
    [ParsingTag("referringRoute", " ")] public long ReferringRoute { get; set; }
    [ParsingTag("initialRoute", " ")] public long InitialRoute { get; set; }
    
    [ParsingTag("calleeReferNumber", " ")] public string CalleeReferNumber { get; set; } = "";
    [ParsingTag("calleeReferDisplay", " ")] public string CalleeReferDisplay { get; set; } = "";
    [ParsingTag("calleeReferDevices", " ")] public List<long> CalleeReferDevices { get; set; } = new();
    [ParsingTag("calleeReferPersons", " ")] public List<long> CalleeReferPersons { get; set; } = new();

    [ParsingTag("referringDisplay", " ")] public string ReferringDisplay { get; set; } = "";
    [ParsingTag("referringNumber", " ")] public string ReferringNumber { get; set; } = "";
    [ParsingTag("referringCallId", " ")] public string ReferringCallId { get; set; } = "";
    [ParsingTag("referringActivePersons", " ")] public List<long> referringActivePersons { get; set; } = new();

    [ParsingTag("initialDisplay", " ")] public string InitialDisplay { get; set; } = "";
    [ParsingTag("initialNumber", " ")] public string InitialNumber { get; set; } = "";
    
    /// <summary>
    /// "connecting" or "progress" or "connected" or "closed"
    /// </summary>
    [ParsingTag("status", " ")] public string Status { get; set; } = "";

    [ParsingTag("closedReason", " ")] public string ClosedReason { get; set; } = "";
    
    [ParsingTag("dialedNumber", " ")] public string DialedNumber { get; set; } = "";

    [ParsingTag("dialout", " ")] public bool Dialout { get; set; }

    [ParsingTag("dialoutNumber", " ")] public string DialoutNumber { get; set; } = "";

    [ParsingTag("callerOpen", " ")] public bool CallerOpen { get; set; }

    [ParsingTag("info", " ")] public string Info { get; set; } = "";

    /// <summary>
    /// These are millisecond Unix timestamps; ParseXml turns each into its LocalTime counterpart.
    /// </summary>
    [ParsingTag("startTime", " ")]  public long StartTimeUnixTS { get; set; }
    [ParsingTag("openTime", " ")]  public long OpenTimeUnixTS { get; set; }
    [ParsingTag("endTime", " ")]  public long EndTimeUnixTS { get; set; }
    /// <summary>
    /// The nested object's type is chosen from the element name, not from the property type. It is
    /// assigned here and also added to ChildObjects. If no class matches the name, the property
    /// stays null.
    /// </summary>
    [ParsingTag("faxMessage", " ")]  public FaxMessage? FaxMessage { get; set; }
    [ParsingTag("talkingTargetDeviceId", " ")]  public long TalkingTargetDeviceId { get; set; }
    /// <summary>
    /// int.Parse throws on values beyond the int range, which fails the whole Call parse.
    /// </summary>
    [ParsingTag("priority", " ")]  public int Priority { get; set; }

    [ParsingTag("waiting", " ")]  public bool Waiting { get; set; }
    
    [ParsingTag("ringDelay", " ")]  public bool RingDelay { get; set; }
    /// <summary>
    /// Durations stay as raw numbers; only the matching Since timestamps get local-time copies.
    /// </summary>
    [ParsingTag("ringDelayDurationMsec", " ")]  public long RingDelayDurationMsec { get; set; }
    [ParsingTag("ringDelayDurationSince", " ")]  public long RingDelayDurationSinceUnixTS { get; set; }
    
    [ParsingTag("internalRingDurationMsec", " ")]  public long InternalRingDurationMsec { get; set; }
    [ParsingTag("internalRingDurationSince", " ")]  public long InternalRingDurationSinceUnixTS { get; set; }
    
    [ParsingTag("internalTalkingDurationMsec", " ")]  public long InternalTalkingDurationMsec { get; set; }
    [ParsingTag("internalTalkingDurationSince", " ")]  public long InternalTalkingDurationSinceUnixTS { get; set; }
    
    [ParsingTag("waitDurationMsec", " ")]  public long WaitDurationMsec { get; set; }
    [ParsingTag("waitDurationSince", " ")]  public long WaitDurationSinceUnixTS { get; set; }
    
    [ParsingTag("scriptDurationMsec", " ")]  public long ScriptDurationMsec { get; set; }
    [ParsingTag("scriptDurationSince", " ")]  public long ScriptDurationSinceUnixTS { get; set; }

    /// <summary>
    /// Filled from the class resolved for a voiceBoxMessage element. That class must be assignable
    /// to VoiceBoxMessageInfo, otherwise SetValue throws and the parse fails.
    /// </summary>
    [ParsingTag("voiceBoxMessage", " ")]  public VoiceBoxMessageInfo? VoiceBoxMessage { get; set; }
    [ParsingTag("recordedCalls", " ")]  public RecordedCalls? RecordedCalls { get; set; }
    [ParsingTag("recording", " ")]  public bool Recording { get; set; }
    [ParsingTag("callJournal", " ")]  public CallJournal? CallJournal { get; set; }
    
    /// <summary>
    /// Split on spaces like the long lists, but kept as strings, so the ids are not checked for
    /// format.
    /// </summary>
    [ParsingTag("otherCallIds", " ")]
    public List<string> OtherCallIds { get; set; } = new();

    [ParsingTag("endStatus", " ")]
    public string EndStatus { get; set; } = "";

    /// <summary>
    /// These hold DateTime.MinValue only until ParseXml runs. After that, a missing timestamp shows
    /// as the Unix epoch in local time.
    /// </summary>
    public DateTime StartTimeLocalTime { get; set; } = DateTime.MinValue;
    public DateTime OpenTimeLocalTime { get; set; } = DateTime.MinValue;
    public DateTime EndTimeLocalTime { get; set; } = DateTime.MinValue;
    public DateTime RingDelayDurationSinceLocalTime { get; set; } = DateTime.MinValue;
    public DateTime InternalRingDurationSinceLocalTime { get; set; } = DateTime.MinValue;
    public DateTime InternalTalkingDurationSinceLocalTime { get; set; } = DateTime.MinValue;
    public DateTime WaitDurationSinceLocalTime { get; set; } = DateTime.MinValue;
    public DateTime ScriptDurationSinceLocalTime { get; set; } = DateTime.MinValue;

    /// <summary>
    /// Derived values are computed after the base parse, so every tagged field set there is
    /// visible. This also runs when the element has no children, and then it converts the zero
    /// defaults.
    /// </summary>
    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        
        // FromUnixTimeMilliseconds throws ArgumentOutOfRangeException for values outside the
        // DateTimeOffset range. That exception is not wrapped by the base parser's per-tag
        // handler.
        StartTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(StartTimeUnixTS).ToLocalTime().DateTime;
        OpenTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(OpenTimeUnixTS).ToLocalTime().DateTime;
        EndTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(EndTimeUnixTS).ToLocalTime().DateTime;
        // ToLocalTime uses the machine's time zone, and .DateTime drops the offset, leaving a
        // value of unspecified kind.
        WaitDurationSinceLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(WaitDurationSinceUnixTS).ToLocalTime().DateTime;
        ScriptDurationSinceLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(ScriptDurationSinceUnixTS).ToLocalTime().DateTime;
        RingDelayDurationSinceLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(RingDelayDurationSinceUnixTS).ToLocalTime().DateTime;
        InternalRingDurationSinceLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(InternalRingDurationSinceUnixTS).ToLocalTime().DateTime;
        InternalTalkingDurationSinceLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(InternalTalkingDurationSinceUnixTS).ToLocalTime().DateTime;
        
        return this;
    }
}
