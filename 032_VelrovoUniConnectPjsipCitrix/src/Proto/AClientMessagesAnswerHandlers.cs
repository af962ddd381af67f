/*
 * Defines three protocol buffer message classes for calls: one carries call quality scores and
 * traffic counters, one asks for a call to be held or resumed, and one mutes or unmutes a call's
 * microphone. Each class follows the same cycle. Its static parser builds an empty instance,
 * MergeFrom(CodedInputStream) fills the fields tag by tag, the properties read and write plain
 * backing fields, and CalculateSize and WriteTo turn the fields back into bytes. Fields that hold
 * zero or false are skipped on the wire. Unrecognised tags are kept in _unknownFields so that a
 * read followed by a write does not lose them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Velrovo.UniConnect.Pjsip.Citrix.Proto
{
    /// <summary>
    /// Message with fourteen scalar fields: account id, call id and duration delta as varint int32;
    /// three MOS scores as fixed 32-bit floats; and eight int64 counters, which are the total and
    /// delta packet and byte counts for each direction. All fields are mutable and nothing checks
    /// their values.
    /// </summary>
    public sealed class MosUpdateAnswer : pb::IMessage<MosUpdateAnswer>
            , pb::IMessage
            , global::System.IEquatable<MosUpdateAnswer>
            , pb::IDeepCloneable<MosUpdateAnswer>
        {
        /// <summary>
        /// One shared parser for the type; its factory lambda gives every parse a fresh empty
        /// instance, which MergeFrom(CodedInputStream) then fills.
        /// </summary>
        private static readonly pb::MessageParser<MosUpdateAnswer> _parser = new pb::MessageParser<MosUpdateAnswer>(() => new MosUpdateAnswer());
        /// <summary>
        /// Stays null until a tag this class does not handle is read or another message's unknown
        /// fields are merged in; Equals, GetHashCode, WriteTo and CalculateSize all test for null
        /// before using it.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// Field numbers are combined with a wire type to form the one-byte tags used in WriteTo
        /// and MergeFrom: tag = number * 8 + wire type, so field 1 as a varint (type 0) gives 8.
        /// </summary>
        public const int AccountIdFieldNumber = 1;
        private int accountId_;
        public const int CallIdFieldNumber = 2;
        private int callId_;
        public const int DurationDeltaFieldNumber = 3;
        private int durationDelta_;
        /// <summary>
        /// Field 4 is a float and uses wire type 5 (fixed 32-bit), so its tag is 4 * 8 + 5 = 37
        /// rather than 32.
        /// </summary>
        public const int TxMosFieldNumber = 4;
        private float txMos_;
        public const int TxPacketsFieldNumber = 5;
        /// <summary>
        /// The packet and byte counters are signed 64-bit values written as plain varints, so a
        /// negative value takes ten bytes on the wire.
        /// </summary>
        private long txPackets_;
        public const int TxBytesFieldNumber = 6;
        private long txBytes_;
        public const int TxPacketsDeltaFieldNumber = 7;
        private long txPacketsDelta_;
        public const int TxBytesDeltaFieldNumber = 8;
        private long txBytesDelta_;
        public const int RxMosFieldNumber = 9;
        private float rxMos_;
        public const int RxPacketsFieldNumber = 10;
        private long rxPackets_;
        public const int RxBytesFieldNumber = 11;
        private long rxBytes_;
        public const int RxPacketsDeltaFieldNumber = 12;
        private long rxPacketsDelta_;
        public const int RxBytesDeltaFieldNumber = 13;
        private long rxBytesDelta_;
        /// <summary>
        /// Field 14, fixed 32-bit, gives tag 14 * 8 + 5 = 117; every field number here is at most
        /// 15, so every tag fits in one byte.
        /// </summary>
        public const int AverageMosFieldNumber = 14;
        private float averageMos_;

        /// <summary>
        /// Static entry point for parsing this message from bytes or streams; each call goes
        /// through the same cached _parser.
        /// </summary>
        public static pb::MessageParser<MosUpdateAnswer> Parser
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return _parser;
            }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                // The index passed is the constant RxBytesDeltaFieldNumber, which equals 13, so
                // this reads entry 13 of the shared reflection table; CallHoldAction reads 14 and
                // CallMuteMicrophoneAction reads 15.
                return CallMessagesReflection.Descriptor.MessageTypes[RxBytesDeltaFieldNumber];
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get
            {
                // The interface's Descriptor property forwards to the static one, so
                // reflection-based code such as JsonFormatter sees the same descriptor.
                return Descriptor;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MosUpdateAnswer()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; every field is a value type, so plain assignment gives
        /// an independent copy, and only the unknown-field set needs an explicit clone.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MosUpdateAnswer(MosUpdateAnswer other) : this()
        {
            accountId_ = other.accountId_;
            callId_ = other.callId_;
            durationDelta_ = other.durationDelta_;
            txMos_ = other.txMos_;
            txPackets_ = other.txPackets_;
            txBytes_ = other.txBytes_;
            txPacketsDelta_ = other.txPacketsDelta_;
            txBytesDelta_ = other.txBytesDelta_;
            rxMos_ = other.rxMos_;
            rxPackets_ = other.rxPackets_;
            rxBytes_ = other.rxBytes_;
            rxPacketsDelta_ = other.rxPacketsDelta_;
            rxBytesDelta_ = other.rxBytesDelta_;
            averageMos_ = other.averageMos_;
            // The unknown fields are cloned rather than shared, so merging more unknown data into
            // the copy later does not change the source message.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MosUpdateAnswer Clone()
        {
            // Deep copy as required by IDeepCloneable; the result is equal to this instance under
            // Equals until either one is changed.
            return new MosUpdateAnswer(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int AccountId
        {
            get
            {
                return accountId_;
            }
            set
            {
                accountId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CallId
        {
            get
            {
                return callId_;
            }
            set
            {
                callId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int DurationDelta
        {
            get
            {
                return durationDelta_;
            }
            set
            {
                durationDelta_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public float TxMos
        {
            get
            {
                return txMos_;
            }
            set
            {
                txMos_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long TxPackets
        {
            get
            {
                return txPackets_;
            }
            set
            {
                txPackets_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long TxBytes
        {
            get
            {
                return txBytes_;
            }
            set
            {
                txBytes_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long TxPacketsDelta
        {
            get
            {
                return txPacketsDelta_;
            }
            set
            {
                txPacketsDelta_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long TxBytesDelta
        {
            get
            {
                return txBytesDelta_;
            }
            set
            {
                txBytesDelta_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public float RxMos
        {
            get
            {
                return rxMos_;
            }
            set
            {
                rxMos_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long RxPackets
        {
            get
            {
                return rxPackets_;
            }
            set
            {
                rxPackets_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long RxBytes
        {
            get
            {
                return rxBytes_;
            }
            set
            {
                rxBytes_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long RxPacketsDelta
        {
            get
            {
                return rxPacketsDelta_;
            }
            set
            {
                rxPacketsDelta_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public long RxBytesDelta
        {
            get
            {
                return rxBytesDelta_;
            }
            set
            {
                rxBytesDelta_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public float AverageMos
        {
            get
            {
                return averageMos_;
            }
            set
            {
                averageMos_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other)
        {
            return Equals(other as MosUpdateAnswer);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(MosUpdateAnswer other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Comparing an instance with itself skips all field checks.
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (AccountId != other.AccountId)
            {
                return false;
            }

            if (CallId != other.CallId)
            {
                return false;
            }

            if (DurationDelta != other.DurationDelta)
            {
                return false;
            }

            // Floats are compared by bit pattern, so two NaNs with the same bits are equal, while
            // 0.0 and -0.0 are not equal even though == would call them equal.
            if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TxMos, other.TxMos))
            {
                return false;
            }

            if (TxPackets != other.TxPackets)
            {
                return false;
            }

            if (TxBytes != other.TxBytes)
            {
                return false;
            }

            if (TxPacketsDelta != other.TxPacketsDelta)
            {
                return false;
            }

            if (TxBytesDelta != other.TxBytesDelta)
            {
                return false;
            }

            if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(RxMos, other.RxMos))
            {
                return false;
            }

            if (RxPackets != other.RxPackets)
            {
                return false;
            }

            if (RxBytes != other.RxBytes)
            {
                return false;
            }

            if (RxPacketsDelta != other.RxPacketsDelta)
            {
                return false;
            }

            if (RxBytesDelta != other.RxBytesDelta)
            {
                return false;
            }

            if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AverageMos, other.AverageMos))
            {
                return false;
            }

            // Static object.Equals treats two null sets as equal and one null and one non-null set
            // as unequal, before it uses the set's own Equals.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode()
        {
            int hash = 1;
            if (AccountId != 0)
            {
                hash ^= AccountId.GetHashCode();
            }

            if (CallId != 0)
            {
                hash ^= CallId.GetHashCode();
            }

            if (DurationDelta != 0)
            {
                hash ^= DurationDelta.GetHashCode();
            }

            // The test uses ==, so -0.0 is skipped here just like 0.0. That is still consistent
            // with the bitwise Equals, because unequal messages may share a hash.
            if (TxMos != 0F)
            {
                // The bitwise comparer hashes the bit pattern, matching the bitwise test in
                // Equals.
                hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TxMos);
            }

            if (TxPackets != 0L)
            {
                hash ^= TxPackets.GetHashCode();
            }

            if (TxBytes != 0L)
            {
                hash ^= TxBytes.GetHashCode();
            }

            if (TxPacketsDelta != 0L)
            {
                hash ^= TxPacketsDelta.GetHashCode();
            }

            if (TxBytesDelta != 0L)
            {
                hash ^= TxBytesDelta.GetHashCode();
            }

            if (RxMos != 0F)
            {
                hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(RxMos);
            }

            if (RxPackets != 0L)
            {
                hash ^= RxPackets.GetHashCode();
            }

            if (RxBytes != 0L)
            {
                hash ^= RxBytes.GetHashCode();
            }

            if (RxPacketsDelta != 0L)
            {
                hash ^= RxPacketsDelta.GetHashCode();
            }

            if (RxBytesDelta != 0L)
            {
                hash ^= RxBytesDelta.GetHashCode();
            }

            if (AverageMos != 0F)
            {
                hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AverageMos);
            }

            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }

            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString()
        {
            // Renders the message as JSON through the library's diagnostic formatter for logs and
            // debugging; the result is not the binary wire form.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output)
        {
            if (AccountId != 0)
            {
                // Tag 8 is field 1 with varint wire type 0.
                output.WriteRawTag(8);
                output.WriteInt32(AccountId);
            }

            if (CallId != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(CallId);
            }

            if (DurationDelta != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(DurationDelta);
            }

            // Uses != 0F, so -0.0 is treated as unset and is not written; a reader then sees plain
            // 0.
            if (TxMos != 0F)
            {
                // Tag 37 is field 4 with wire type 5, followed by exactly four little-endian
                // bytes.
                output.WriteRawTag(37);
                output.WriteFloat(TxMos);
            }

            if (TxPackets != 0L)
            {
                output.WriteRawTag(40);
                output.WriteInt64(TxPackets);
            }

            if (TxBytes != 0L)
            {
                output.WriteRawTag(48);
                output.WriteInt64(TxBytes);
            }

            if (TxPacketsDelta != 0L)
            {
                output.WriteRawTag(56);
                output.WriteInt64(TxPacketsDelta);
            }

            if (TxBytesDelta != 0L)
            {
                output.WriteRawTag(64);
                output.WriteInt64(TxBytesDelta);
            }

            if (RxMos != 0F)
            {
                // Tag 77 is field 9 (9 * 8 + 5) as fixed 32-bit.
                output.WriteRawTag(77);
                output.WriteFloat(RxMos);
            }

            if (RxPackets != 0L)
            {
                // Tag 80 is field 10 with varint wire type 0; the int64 counters use tags 40 to 64
                // and 80 to 104, in steps of 8.
                output.WriteRawTag(80);
                output.WriteInt64(RxPackets);
            }

            if (RxBytes != 0L)
            {
                output.WriteRawTag(88);
                output.WriteInt64(RxBytes);
            }

            if (RxPacketsDelta != 0L)
            {
                output.WriteRawTag(96);
                output.WriteInt64(RxPacketsDelta);
            }

            if (RxBytesDelta != 0L)
            {
                output.WriteRawTag(104);
                output.WriteInt64(RxBytesDelta);
            }

            if (AverageMos != 0F)
            {
                // Tag 117 is field 14 as fixed 32-bit.
                output.WriteRawTag(117);
                output.WriteFloat(AverageMos);
            }

            if (_unknownFields != null)
            {
                // Unknown fields are written last, after all known fields, in the order they were
                // collected.
                _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize()
        {
            int size = 0;
            if (AccountId != 0)
            {
                // One byte for the tag plus the varint length. For example, AccountId 300 needs a
                // two-byte varint, giving 3 bytes, while AccountId -1 takes 1 + 10 = 11 bytes
                // because a negative int32 is sign-extended to ten bytes.
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(AccountId);
            }

            if (CallId != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(CallId);
            }

            if (DurationDelta != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(DurationDelta);
            }

            if (TxMos != 0F)
            {
                // One tag byte plus a fixed four-byte float, so every set MOS field adds exactly 5
                // bytes.
                size += 1 + 4;
            }

            if (TxPackets != 0L)
            {
                // The int64 counters add one tag byte plus their varint length, which ranges from
                // 1 byte (values 1 to 127) to 10 bytes for any negative value.
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(TxPackets);
            }

            if (TxBytes != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(TxBytes);
            }

            if (TxPacketsDelta != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(TxPacketsDelta);
            }

            if (TxBytesDelta != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(TxBytesDelta);
            }

            if (RxMos != 0F)
            {
                size += 1 + 4;
            }

            if (RxPackets != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(RxPackets);
            }

            if (RxBytes != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(RxBytes);
            }

            if (RxPacketsDelta != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(RxPacketsDelta);
            }

            if (RxBytesDelta != 0L)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt64Size(RxBytesDelta);
            }

            if (AverageMos != 0F)
            {
                size += 1 + 4;
            }

            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }

            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(MosUpdateAnswer other)
        {
            // A null source is ignored rather than rejected.
            if (other == null)
            {
                return;
            }

            if (other.AccountId != 0)
            {
                AccountId = other.AccountId;
            }

            if (other.CallId != 0)
            {
                CallId = other.CallId;
            }

            if (other.DurationDelta != 0)
            {
                DurationDelta = other.DurationDelta;
            }

            // Uses != 0F, so NaN and -0.0 behave differently: NaN is copied over, while -0.0 is
            // skipped and leaves the current value in place.
            if (other.TxMos != 0F)
            {
                TxMos = other.TxMos;
            }

            if (other.TxPackets != 0L)
            {
                TxPackets = other.TxPackets;
            }

            if (other.TxBytes != 0L)
            {
                TxBytes = other.TxBytes;
            }

            if (other.TxPacketsDelta != 0L)
            {
                TxPacketsDelta = other.TxPacketsDelta;
            }

            if (other.TxBytesDelta != 0L)
            {
                TxBytesDelta = other.TxBytesDelta;
            }

            if (other.RxMos != 0F)
            {
                RxMos = other.RxMos;
            }

            if (other.RxPackets != 0L)
            {
                RxPackets = other.RxPackets;
            }

            if (other.RxBytes != 0L)
            {
                RxBytes = other.RxBytes;
            }

            if (other.RxPacketsDelta != 0L)
            {
                RxPacketsDelta = other.RxPacketsDelta;
            }

            if (other.RxBytesDelta != 0L)
            {
                RxBytesDelta = other.RxBytesDelta;
            }

            if (other.AverageMos != 0F)
            {
                AverageMos = other.AverageMos;
            }

            // Combines this message's unknown fields with other's, so fields unknown to both are
            // carried forward.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Any tag not listed below, including a known field number sent with a
                    // different wire type, is stored in _unknownFields instead of being dropped.
                    // WriteTo writes such fields back out after the known fields.
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    case 8:
                        {
                            AccountId = input.ReadInt32();
                            break;
                        }
                    case 16:
                        {
                            CallId = input.ReadInt32();
                            break;
                        }
                    case 24:
                        {
                            DurationDelta = input.ReadInt32();
                            break;
                        }
                    // Matches only field 4 sent as fixed 32-bit; field 4 sent as a varint (tag 32)
                    // would fall to the default branch.
                    case 37:
                        {
                            TxMos = input.ReadFloat();
                            break;
                        }
                    case 40:
                        {
                            // A varint larger than 32 bits is read in full as a 64-bit value, so
                            // large counters keep their full range.
                            TxPackets = input.ReadInt64();
                            break;
                        }
                    case 48:
                        {
                            TxBytes = input.ReadInt64();
                            break;
                        }
                    case 56:
                        {
                            TxPacketsDelta = input.ReadInt64();
                            break;
                        }
                    case 64:
                        {
                            TxBytesDelta = input.ReadInt64();
                            break;
                        }
                    case 77:
                        {
                            RxMos = input.ReadFloat();
                            break;
                        }
                    case 80:
                        {
                            RxPackets = input.ReadInt64();
                            break;
                        }
                    case 88:
                        {
                            RxBytes = input.ReadInt64();
                            break;
                        }
                    case 96:
                        {
                            RxPacketsDelta = input.ReadInt64();
                            break;
                        }
                    case 104:
                        {
                            RxBytesDelta = input.ReadInt64();
                            break;
                        }
                    // Tag 117, field 14 as fixed 32-bit; the last known case, after which any
                    // other tag goes to the default branch.
                    case 117:
                        {
                            AverageMos = input.ReadFloat();
                            break;
                        }
                }
            }
        }

    }

    /// <summary>
    /// Message with four fields: account id and call id as varint int32, plus two boolean flags,
    /// hold and auto-hold-others. It follows the same parse, merge, size and write cycle as
    /// MosUpdateAnswer.
    /// </summary>
    public sealed class CallHoldAction : pb::IMessage<CallHoldAction>
            , pb::IMessage
            , global::System.IEquatable<CallHoldAction>
            , pb::IDeepCloneable<CallHoldAction>
        {
        /// <summary>
        /// Shared parser; each parse starts from a new instance created by the factory.
        /// </summary>
        private static readonly pb::MessageParser<CallHoldAction> _parser = new pb::MessageParser<CallHoldAction>(() => new CallHoldAction());
        private pb::UnknownFieldSet _unknownFields;
        public const int AccountIdFieldNumber = 1;
        private int accountId_;
        public const int CallIdFieldNumber = 2;
        private int callId_;
        /// <summary>
        /// Field 3 is a bool, carried as a varint (wire type 0), so its tag is 24; field 4 gives
        /// tag 32.
        /// </summary>
        public const int HoldFieldNumber = 3;
        private bool hold_;
        public const int AutoHoldOthersFieldNumber = 4;
        private bool autoHoldOthers_;

        public static pb::MessageParser<CallHoldAction> Parser
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return _parser;
            }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                // Entry 14 of the shared reflection table describes this message.
                return CallMessagesReflection.Descriptor.MessageTypes[14];
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get
            {
                return Descriptor;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallHoldAction()
        {
        }

        /// <summary>
        /// Copy constructor behind Clone; the ids and flags are value types copied directly, and
        /// the unknown fields are cloned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallHoldAction(CallHoldAction other) : this()
        {
            accountId_ = other.accountId_;
            callId_ = other.callId_;
            hold_ = other.hold_;
            autoHoldOthers_ = other.autoHoldOthers_;
            // The unknown-field set is cloned so that the copy and the source do not share one
            // mutable set.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallHoldAction Clone()
        {
            return new CallHoldAction(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int AccountId
        {
            get
            {
                return accountId_;
            }
            set
            {
                accountId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CallId
        {
            get
            {
                return callId_;
            }
            set
            {
                callId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Hold
        {
            get
            {
                return hold_;
            }
            set
            {
                hold_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool AutoHoldOthers
        {
            get
            {
                return autoHoldOthers_;
            }
            set
            {
                autoHoldOthers_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other)
        {
            return Equals(other as CallHoldAction);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(CallHoldAction other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (AccountId != other.AccountId)
            {
                return false;
            }

            if (CallId != other.CallId)
            {
                return false;
            }

            if (Hold != other.Hold)
            {
                return false;
            }

            if (AutoHoldOthers != other.AutoHoldOthers)
            {
                return false;
            }

            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode()
        {
            // XOR of the hashes of the non-default fields, starting from 1; false flags and zero
            // ids add nothing.
            int hash = 1;
            if (AccountId != 0)
            {
                hash ^= AccountId.GetHashCode();
            }

            if (CallId != 0)
            {
                hash ^= CallId.GetHashCode();
            }

            if (Hold != false)
            {
                hash ^= Hold.GetHashCode();
            }

            if (AutoHoldOthers != false)
            {
                hash ^= AutoHoldOthers.GetHashCode();
            }

            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }

            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output)
        {
            if (AccountId != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(AccountId);
            }

            if (CallId != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(CallId);
            }

            if (Hold != false)
            {
                // Tag 24 is field 3 as a varint; WriteBool emits a single byte, 1, since only true
                // reaches this point.
                output.WriteRawTag(24);
                output.WriteBool(Hold);
            }

            if (AutoHoldOthers != false)
            {
                // Tag 32 is field 4 as a varint.
                output.WriteRawTag(32);
                output.WriteBool(AutoHoldOthers);
            }

            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize()
        {
            int size = 0;
            if (AccountId != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(AccountId);
            }

            if (CallId != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(CallId);
            }

            if (Hold != false)
            {
                // A true bool always costs one tag byte plus one value byte.
                size += 1 + 1;
            }

            if (AutoHoldOthers != false)
            {
                size += 1 + 1;
            }

            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }

            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(CallHoldAction other)
        {
            if (other == null)
            {
                return;
            }

            if (other.AccountId != 0)
            {
                AccountId = other.AccountId;
            }

            if (other.CallId != 0)
            {
                CallId = other.CallId;
            }

            if (other.Hold != false)
            {
                Hold = other.Hold;
            }

            if (other.AutoHoldOthers != false)
            {
                AutoHoldOthers = other.AutoHoldOthers;
            }

            // Folds other's unknown fields into this message's set.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Tags not listed, such as a field this class does not define, are kept as
                    // unknown fields.
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    case 8:
                        {
                            AccountId = input.ReadInt32();
                            break;
                        }
                    case 16:
                        {
                            CallId = input.ReadInt32();
                            break;
                        }
                    case 24:
                        {
                            // ReadBool treats any non-zero varint as true.
                            Hold = input.ReadBool();
                            break;
                        }
                    case 32:
                        {
                            AutoHoldOthers = input.ReadBool();
                            break;
                        }
                }
            }
        }

    }

    /// <summary>
    /// Message with three fields: account id and call id as varint int32, plus a mute flag. It uses
    /// the same cycle as the other two messages in this namespace.
    /// </summary>
    public sealed class CallMuteMicrophoneAction : pb::IMessage<CallMuteMicrophoneAction>
            , pb::IMessage
            , global::System.IEquatable<CallMuteMicrophoneAction>
            , pb::IDeepCloneable<CallMuteMicrophoneAction>
        {
        /// <summary>
        /// Shared parser whose factory creates empty instances for MergeFrom to fill.
        /// </summary>
        private static readonly pb::MessageParser<CallMuteMicrophoneAction> _parser = new pb::MessageParser<CallMuteMicrophoneAction>(() => new CallMuteMicrophoneAction());
        private pb::UnknownFieldSet _unknownFields;

        public const int AccountIdFieldNumber = 1;
        private int accountId_;
        public const int CallIdFieldNumber = 2;
        private int callId_;
        /// <summary>
        /// Field 3 as a varint gives tag 24.
        /// </summary>
        public const int MuteFieldNumber = 3;
        private bool mute_;

        public static pb::MessageParser<CallMuteMicrophoneAction> Parser
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return _parser;
            }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                // Entry 15 of the shared reflection table describes this message.
                return CallMessagesReflection.Descriptor.MessageTypes[15];
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get
            {
                return Descriptor;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallMuteMicrophoneAction()
        {
        }

        /// <summary>
        /// Copy constructor behind Clone; it copies the two ids and the flag, then clones the
        /// unknown fields so the two instances stay independent.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallMuteMicrophoneAction(CallMuteMicrophoneAction other) : this()
        {
            accountId_ = other.accountId_;
            callId_ = other.callId_;
            mute_ = other.mute_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public CallMuteMicrophoneAction Clone()
        {
            return new CallMuteMicrophoneAction(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int AccountId
        {
            get
            {
                return accountId_;
            }
            set
            {
                accountId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CallId
        {
            get
            {
                return callId_;
            }
            set
            {
                callId_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Mute
        {
            get
            {
                return mute_;
            }
            set
            {
                mute_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other)
        {
            return Equals(other as CallMuteMicrophoneAction);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(CallMuteMicrophoneAction other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (AccountId != other.AccountId)
            {
                return false;
            }

            if (CallId != other.CallId)
            {
                return false;
            }

            if (Mute != other.Mute)
            {
                return false;
            }

            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode()
        {
            int hash = 1;
            if (AccountId != 0)
            {
                hash ^= AccountId.GetHashCode();
            }

            if (CallId != 0)
            {
                hash ^= CallId.GetHashCode();
            }

            if (Mute != false)
            {
                hash ^= Mute.GetHashCode();
            }

            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }

            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output)
        {
            if (AccountId != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(AccountId);
            }

            if (CallId != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(CallId);
            }

            if (Mute != false)
            {
                output.WriteRawTag(24);
                output.WriteBool(Mute);
            }

            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize()
        {
            int size = 0;
            if (AccountId != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(AccountId);
            }

            if (CallId != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(CallId);
            }

            if (Mute != false)
            {
                // One tag byte plus one value byte for a true flag.
                size += 1 + 1;
            }

            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }

            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(CallMuteMicrophoneAction other)
        {
            if (other == null)
            {
                return;
            }

            if (other.AccountId != 0)
            {
                AccountId = other.AccountId;
            }

            if (other.CallId != 0)
            {
                CallId = other.CallId;
            }

            if (other.Mute != false)
            {
                Mute = other.Mute;
            }

            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Unhandled tags go to the unknown-field set, which WriteTo writes back out.
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    case 8:
                        {
                            AccountId = input.ReadInt32();
                            break;
                        }
                    case 16:
                        {
                            CallId = input.ReadInt32();
                            break;
                        }
                    case 24:
                        {
                            // Any non-zero varint read here gives Mute true.
                            Mute = input.ReadBool();
                            break;
                        }
                }
            }
        }

    }
}

#endregion
