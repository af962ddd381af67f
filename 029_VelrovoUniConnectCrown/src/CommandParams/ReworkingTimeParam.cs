namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// <b>Reworking time</b>
/// <para>Start a reworking time period, possibly in connection with call finalizing.</para>
/// </summary>
/// <remarks>Use personId to identify what user to perform this operation for. As it is normally a user doing this, the operation is typically identified with the mine attribute, but clients may need to perform it on behalf of other users.  </remarks>
public class ReworkingTimeParam:CommandParam
{
    /// <summary>
    /// PersonId is a plain long and is always sent. TimeMillis starts at 0 rather than null, so
    /// timeMsecs 0 is sent unless it is set to null.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        this.NullableStringXml(this.PersonId, "personId") +
        this.NullableStringXml(this.TimeMillis, "timeMsecs");
    /// <summary>The person doing the reworkingtime</summary>
    public long PersonId { get; set; }
    /// <summary>timeMsecs - An optional parameter specifying a fixed duration for the reworking time.</summary>
    public long? TimeMillis { get; set; } = 0L;
}
