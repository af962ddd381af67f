using pjsua2;
using System;
using System.Collections.Generic;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

/// MosCalculator object is accessible from any MOS-related components, such as a monitor widget in the UI.
/// A single instance is tied to a single call, and is responsible for computing Mos values every n seconds.
/// Each InternalSIPCall holds a MosCalculator instance. Call conferencing also means that multiple calls hold multiple MosCalculators.
class MosCalculator
{
    /// ptime is packetization time of audio, e.g. "Send audio every x milliseconds".
    /// 20ms is standard for G.711, see https://en.wikipedia.org/wiki/Voice_frame
    /// 20ms per audio frame means 1000 / 20 = 50 audio frames per second. Each frame maps to one RTP packet.
    internal const int EXPECTED_PACKETS_PER_SECOND = 50;

    internal static readonly Dictionary<string, float> CODEC_MOS_VALUES = new Dictionary<string, float>()
    {
        // Based on: http://pjsip.org/pjsip/docs/html/structpj__codec__param.htm

        // Get exact value by codec (example: "G722/16000/1").
        { "G722/16000/1", 10f },
        { "G729/8000/1", 24f },
        { "GSM/8000/1", 28f },
        { "iLBC/8000/1", 32f },
        { "opus/48000/2", 11f },
        { "PCMA/8000/1", 7f },
        { "PCMU/8000/1", 7f },
        { "speex/8000/1", 18f },
        { "speex/16000/1", 10f },
        { "speex/32000/1", 9f },

        // Fallbacks by codec. Value that will be used if the full exact codec value is not configured. Will pick highest quality of e.g. speex.
        { "PCMA", 7f },
        { "PCMU", 7f },
        { "ILBC", 32f },
        { "SPEEX", 10f },
        { "G722", 10f },
        { "G729", 24f },
        { "GSM", 28f },
        { "OPUS", 11f },

        // Default. Must exist as a constant!
        { "", 30f }
    };

    internal const float ALERT_THRESHOLD_RED = 3.0f;
    internal const float ALERT_THRESHOLD_YELLOW = 3.9f;
    internal const float PERFECT_MOS = 4.5f;

    private readonly InternalSIPCall call;
    private readonly int timerIntervalMillis;

    private int mosCount;
    private float mosSum;

    private long statRxPackets;
    private long statTxPackets;
    private long statRxBytes;
    private long statTxBytes;
    public MosStatHolder RxData { get; private set; } = new MosStatHolder();
    public MosStatHolder TxData { get; private set; } = new MosStatHolder();

    private long statDuration;

    private long deltaStatRxPackets;
    private long deltaStatTxPackets;
    private long deltaStatRxBytes;
    private long deltaStatTxBytes;

    // Workaround to make AlertCleared events possible:
    private bool lastWasRed;

    /// MOS < 3: Red area (be cautious)
    public event EventHandler MosAlert;
    protected virtual void OnMosAlert(EventArgs e)
    {
        MosAlert?.Invoke(this, e);
    }

    /// Returning from red area
    public event EventHandler MosAlertCleared;
    protected virtual void OnMosAlertCleared(EventArgs e)
    {
        MosAlertCleared?.Invoke(this, e);
    }

    public bool IsIncomingMosAlert { get; private set; }

    public bool IsOutgoingMosAlert { get; private set; }

    public MosCalculator(InternalSIPCall call, int timerIntervalMillis)
    {
        this.call = call;
        this.timerIntervalMillis = timerIntervalMillis;
        statDuration = DateTime.Now.Ticks;
    }

    /// Gets the lower of the incoming and outgoing MOS values.
    public float CurrentMos => Math.Min(RxData.GetMos(), TxData.GetMos());

    /// 'stat' can be obtained with in a single PJSUA call, or obtained via call.GetAudioStreamStat();
    public RtcpStreamStat GetRxStreamStat(StreamStat stat = null)
    {
        try
        {
            // Every PJSUA access here goes through CheckThread first. An exception is logged and
            // null is returned.
            Sip.Instance.CheckThread();

            if (stat == null)
            {
                stat = call.GetAudioStreamStat();
            }

            if (stat != null)
            {
                return stat.rtcp.rxStat;
            }
        }
        catch (Exception e)
        {
            Log.Error("Exception caught in getRxStreamStat.", null, Tag.Pjsip, null, e);
        }
        return null;
    }

    /// 'stat' can be obtained with in a single PJSUA call, or obtained via call.GetAudioStreamStat();
    public RtcpStreamStat GetTxStreamStat(StreamStat stat = null)
    {
        try
        {
            Sip.Instance.CheckThread();

            if (stat == null)
            {
                stat = call.GetAudioStreamStat();
            }

            if (stat != null)
            {
                return stat.rtcp.txStat;
            }
        }
        catch (Exception e)
        {
            Log.Error("Exception caught in getTxStreamStat.", null, Tag.Pjsip, null, e);
        }
        return null;
    }

    /// If hold() has deinitialized the audio, resetting is required or alert/low MOS thresholds are not cleared.
    public void ResetAfterHold()
    {
        // Required to remove alerts due to unsafe MOS.
        RxData.Reset();
        TxData.Reset();
    }

    /// Calculates MOS values after each n milliseconds, and pushes MOS-alerts and -alert-clearances.
    public void UpdateMos()
    {
        // Skip logging, skip event push if no audio is available (e.g. putting parties on hold).
        if (call?.HasActiveAudio != true)
        {
            return;
        }

        try
        {
            Sip.Instance.CheckThread();

            if (call != null && call.CallState == CallState.Confirmed)
            {
                StreamStat streamStat = call.GetAudioStreamStat();

                if (streamStat != null)
                {
                    // RX / incoming part: Listener is unable to hear the other's voice well.
                    UpdatePacketCountsRx(streamStat, RxData);
                    float rR = ComputeR(streamStat, streamStat.rtcp.rxStat, RxData);
                    // RX is smoothed over the last three R values, while TX uses the single latest
                    // R.
                    RxData.PushR(rR);
                    float avgR = RxData.GetAverageR();
                    RxData.SetMos(ComputeMos(avgR));

                    // TX / outgoing part: The other party's listener is complaining about our voice.
                    long txReportCount = streamStat.rtcp.txStat.updateCount;
                    // With updateCount at zero, no remote report exists yet, so TX is treated as
                    // perfect rather than computed from empty counters.
                    if (txReportCount == 0)
                    {
                        // No TX report received at all.
                        TxData.SetMos(PERFECT_MOS);
                    }
                    else
                    {
                        // MOS computation may run TX tasks only after the remote reported what the host is sending...
                        if (txReportCount > TxData.lossUpdateCount)
                        {
                            UpdatePacketCountsTx(streamStat, TxData);
                            float tR = ComputeR(streamStat, streamStat.rtcp.txStat, TxData);
                            TxData.PushR(tR);
                            TxData.SetMos(ComputeMos(tR));
                        }
                    }
                    // The count and timestamp are stored after the comparison and the TX
                    // computation, so the next tick measures against this report.
                    TxData.lossUpdateCount = txReportCount;
                    TimeVal receivedLastUpdate = streamStat.rtcp.txStat.update;
                    TxData.lastLossUpdateMsec = (receivedLastUpdate.sec * 1000) + receivedLastUpdate.msec;
                }

                // CurrentMos takes the worse direction, so either direction alone can set isRed.
                bool isRed = CurrentMos < ALERT_THRESHOLD_RED;

                // MosAlert fires on every tick after a red tick that is still red, so it needs two
                // red ticks in a row. MosAlertCleared fires on the first non-red tick after a red
                // one.
                if (lastWasRed)
                {
                    if (isRed)
                    {
                        IsIncomingMosAlert = RxData.GetMos() < ALERT_THRESHOLD_RED;
                        IsOutgoingMosAlert = TxData.GetMos() < ALERT_THRESHOLD_RED;
                        OnMosAlert(EventArgs.Empty);
                    }
                    else
                    {
                        OnMosAlertCleared(EventArgs.Empty);
                    }
                }
                lastWasRed = isRed;
            }
            else
            {
                Log.Warn($"Mos calculation skipped. Call is not in a confirmed state: callId={call?.PjsipCallId.ToString() ?? "null"};", null, Tag.Pjsip);
            }
        }
        catch (Exception e)
        {
            Log.Error("Exception caught in UpdateMos.", null, Tag.Pjsip, null, e);
        }
    }

    #region MOS computing

    private float ComputeR(StreamStat streamStat, RtcpStreamStat rtcpStreamStat, MosStatHolder holder)
    {
        float Ro = 93.2f;
        float Codec = GetCodecValue(call.CodecNameFull);
        float Delay = ComputeDelay(streamStat, rtcpStreamStat);
        float PacketLoss = holder.ComputePacketLoss();

        // Worked example with PCMU, no delay and no loss: 93.2 - 7 - 0 - 0 = 86.2. A 100% packet
        // loss subtracts 100 on its own, which pushes R below zero.
        return Ro - Codec - Delay - PacketLoss;
    }

    /// https://getvoip.com/blog/2020/09/30/codec-bandwidth/
    private float ComputeMos(float R)
    {
        // Negative R is pinned to the floor of 1, and R above 100 to PERFECT_MOS, so the result
        // always stays between 1 and 4.5.
        if (R < 0)
        {
            return 1;
        }
        if (R <= 100)
        {
            // Worked example: R = 86.2 gives 1 + 3.017 + (86.2 × 26.2 × 13.8 × 0.000007 ≈ 0.218) ≈
            // 4.24. The cubic term is negative below R = 60 and positive between 60 and 100.
            return 1 + (0.035f * R) + (R * (R - 60) * (100 - R) * 0.000007f);
        }
        else
        {
            return PERFECT_MOS;
        }
    }

    /// <br/>1. Round-trip delay :=      divided by 2 && converted from microseconds to milliseconds
    /// <br/>2. Jitter delay :=          converted from microseconds to milliseconds   && multiplied by 2
    ///
    /// rtt = https://www.pjsip.org/pjsip/docs/html/structpj__stun__sock__info.htm#class_member_rtt
    /// jitter = https://www.pjsip.org/pjsip/docs/html/structpj__rtcp__stream__stat.htm#class_member_jitterusec
    private float ComputeDelay(StreamStat streamStat, RtcpStreamStat rtcpStreamStat)
    {
        // https://www.pjsip.org/pjsip/docs/html/structpj__stun__sock__info.htm#class_member_rtt
        int oneWayDelayMs = streamStat.rtcp.rttUsec.last / 2000;

        // https://www.pjsip.org/pjsip/docs/html/structpj__rtcp__stream__stat.htm#class_member_jitterusec
        int jitterDelayMs = (rtcpStreamStat.jitterUsec.last * 2) / 1000;

        int totalDelayMs = oneWayDelayMs + jitterDelayMs;

        // The pieces meet at each boundary, so the penalty has no jumps: 100 gives 2, 200 gives 8,
        // 300 gives 20, 400 gives 36. Example: 150 ms gives 0.06 × 150 - 4 = 5.
        if (totalDelayMs < 100)
        {
            return 0.02f * totalDelayMs;
        }
        else if (totalDelayMs < 200)
        {
            return (0.06f * totalDelayMs) - 4;
        }
        else if (totalDelayMs < 300)
        {
            return (0.12f * totalDelayMs) - 16;
        }
        else if (totalDelayMs < 400)
        {
            return (0.16f * totalDelayMs) - 28;
        }
        else
        {
            return (0.06f * totalDelayMs) + 12;
        }
    }

    #endregion MOS computing

    private float GetCodecValue(string codecName)
    {
        // The exact key is looked up first, case-sensitively. Only then is the upper-cased codec
        // family tried.
        if (CODEC_MOS_VALUES.ContainsKey(codecName))
        {
            return CODEC_MOS_VALUES[codecName];
        }

        // Sample: speex/44100/1 -> SPEEX
        string codec = codecName.Split('/')[0].ToUpper();
        if (CODEC_MOS_VALUES.ContainsKey(codec))
        {
            return CODEC_MOS_VALUES[codec];
        }
        else
        {
            Log.Warn($"{nameof(MosCalculator)} encountered unknown codec: {nameof(codecName)}=\"{codecName}\";", null, Tag.Pjsip);
            // Return marginal quality on unknown codecs.
            return CODEC_MOS_VALUES[""];
        }
    }

    private void UpdatePacketCountsRx(StreamStat stat, MosStatHolder holder)
    {
        // The multiplication comes before the division so integer truncation happens only once. A
        // 1000 ms timer gives 1000 × 50 / 1000 = 50 expected packets.
        holder.deltaPacketsExpected = timerIntervalMillis * EXPECTED_PACKETS_PER_SECOND / 1000;

        long packetLost = stat.rtcp.rxStat.loss;
        long packetRecv = stat.rtcp.rxStat.pkt;
        holder.deltaPacketsLost = packetLost - holder.lastPacketsLost;

        // User did not speak (or output audio is missing).
        if (packetRecv == holder.lastPacketsReceived)
        {
            // When no new packet has arrived since the last tick, the whole interval counts as
            // lost. That is 100% loss, which drives this direction's MOS to 1.
            holder.deltaPacketsLost = holder.deltaPacketsExpected;
        }

        holder.lastPacketsReceived = packetRecv;
        holder.lastPacketsLost = packetLost;
    }

    private void UpdatePacketCountsTx(StreamStat stat, MosStatHolder holder)
    {
        TimeVal statTxLast = stat.rtcp.txStat.update;
        long packetRecv = stat.rtcp.txStat.pkt;
        long packetLost = stat.rtcp.txStat.loss;
        // This is the span between the previous and the current remote report. It depends on
        // lastLossUpdateMsec, which UpdateMos stores after this call returns.
        long updateMillis = (statTxLast.sec * 1000) + statTxLast.msec - holder.lastLossUpdateMsec;

        // Expected packets are based on the time since the last remote report.
        holder.deltaPacketsExpected = EXPECTED_PACKETS_PER_SECOND * updateMillis / 1000;

        holder.deltaPacketsLost = packetLost - holder.lastPacketsLost;

        // User did not speak (or output audio is missing).
        if (packetRecv == holder.lastPacketsReceived)
        {
            holder.deltaPacketsLost = holder.deltaPacketsExpected;
        }

        holder.lastPacketsReceived = packetRecv;
        holder.lastPacketsLost = packetLost;
    }

    public void LogRunningStats(int callId)
    {
        try
        {
            Sip.Instance.CheckThread();

            StreamStat stat = null;
            try
            {
                stat = call.GetAudioStreamStat();
            }
            catch
            {
                // Fallback to null stat.
            }

            RtcpStreamStat rxStat = GetRxStreamStat(stat);
            RtcpStreamStat txStat = GetTxStreamStat(stat);

            if (rxStat == null || txStat == null)
                return;

            long currentRxPackets = rxStat.pkt;
            long currentTxPackets = txStat.pkt;
            long currentRxBytes = rxStat.bytes;
            long currentTxBytes = txStat.bytes;
            long currentTime = DateTime.Now.Ticks;
            long deltaTime = DateTime.Now.Ticks - statDuration;

            // The deltas accumulate over every call and are only zeroed when a summary is logged,
            // so they cover the whole logged period.
            deltaStatRxPackets += (rxStat.pkt - statRxPackets);
            deltaStatTxPackets += (txStat.pkt - statTxPackets);
            deltaStatRxBytes += (rxStat.bytes - statRxBytes);
            deltaStatTxBytes += (txStat.bytes - statTxBytes);

            statRxPackets = currentRxPackets;
            statTxPackets = currentTxPackets;
            statRxBytes = currentRxBytes;
            statTxBytes = currentTxBytes;

            Level logLevel = Level.Info;
            string message = "";

            mosSum += CurrentMos;
            // A summary is written on every fifth call. Its average MOS covers those five samples.
            if (++mosCount >= 5)
            {
                float mosSumAvg = mosSum / mosCount;
                mosCount = 0;
                mosSum = 0;
                logLevel = Level.Info;
                // One tick is 100 ns, so ticks / 10000 gives milliseconds.
                message = $"Call statistics for the last {deltaTime / TimeSpan.TicksPerMillisecond:0000}ms: callId={callId}; tx={statTxPackets} ({deltaStatTxPackets}); rx={statRxPackets} ({deltaStatRxPackets}); txBytes={statTxBytes} ({deltaStatTxBytes}); rxBytes={statRxBytes} ({deltaStatRxBytes}); duration={call.DurationMillis / 1000}s; codec=\"{call.CodecName}\"; mosTx={TxData.GetMos():n2}; mosRx={RxData.GetMos():n2}; avgMos={mosSumAvg:n2};";

                // The period start moves only when a summary is logged, matching the accumulated
                // deltas.
                statDuration = currentTime;

                deltaStatTxPackets = 0;
                deltaStatRxPackets = 0;
                deltaStatTxBytes = 0;
                deltaStatRxBytes = 0;
            }

            if (message != "")
            {
                Log.Instance.Log(logLevel, message, null, Tag.Pjsip);
            }
        }
        catch (Exception e)
        {
            Log.Error("Exception caught in LogRunningStats.", null, Tag.Pjsip, null, e);
        }
    }
}

class MosStatHolder
{
    public long lastPacketsReceived;
    public long lastPacketsLost;
    public long deltaPacketsExpected;
    public long deltaPacketsLost;
    public long lossUpdateCount;
    public long lastLossUpdateMsec;
    /// <summary>
    /// The history starts at R = 100. PushR advances the index before writing, so the first value
    /// lands in slot 1.
    /// </summary>
    public float[] lastRValues = { 100, 100, 100 };
    private float mos = MosCalculator.PERFECT_MOS;
    private int lastRValueIndex;
    private bool rxRoundTripDone;

    /// In percent. 4% means that 96% of packets are accepted. Desired range is between 0 and 3.5%.
    public float ComputePacketLoss()
    {
        // Example: 5 lost out of 50 expected gives 10 (percent). The loss counters are cumulative,
        // so only the delta since the previous tick enters here.
        float fract = (float)deltaPacketsLost / (float)deltaPacketsExpected;
        float percent = fract * 100.0f;

        return percent;
    }

    public void PushR(float R)
    {
        lastRValueIndex++;
        if (lastRValueIndex >= lastRValues.Length)
        {
            lastRValueIndex = 0;
            // The flag is set on the third push. Until then GetMos reports PERFECT_MOS whatever
            // SetMos stored.
            rxRoundTripDone = true;
        }

        lastRValues[lastRValueIndex] = R;
    }

    public float GetAverageR()
    {
        float avg = 0;

        foreach (float R in lastRValues)
        {
            avg += R;
        }

        avg /= lastRValues.Length;

        return avg;
    }

    public float GetMos()
    {
        if (!rxRoundTripDone)
        {
            return MosCalculator.PERFECT_MOS;
        }

        return mos;
    }

    internal void SetMos(float mos)
    {
        this.mos = mos;
    }

    internal void Reset()
    {
        // Only the R history and the stored MOS are reset. The index, the round-trip flag and the
        // packet counters keep their values.
        lastRValues = [100f, 100f, 100f];
        mos = MosCalculator.PERFECT_MOS;
    }
}
