/*
 * Defines a protocol-buffer envelope that carries at most one of 59 sub-message types in a oneof
 * named "inner". One object field holds whichever sub-message is set, and an enum field records
 * which case it is. Every typed property, the copy constructor, equality, hashing, sizing, writing
 * and both merge paths branch on that enum. WriteTo emits the active sub-message as a single
 * length-delimited field tagged with its field number. The stream parser reads tags until the
 * input ends, and keeps any field it does not recognise so that WriteTo can emit it again after
 * the known field.
 */
using pb = global::Google.Protobuf;
namespace Velrovo.UniConnect.Pjsip.Citrix.Proto {

  /// <summary>
  /// Implements the library's IMessage&lt;T&gt; contract, so the library's parser, JSON formatter
  /// and extension methods such as ToByteArray work on this type through the members below. The
  /// whole message state is the oneof pair (inner_ and innerCase_) plus the unknown-field set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  public sealed class CitrixMessage : pb::IMessage<CitrixMessage>
  {
    /// <summary>
    /// One parser is shared by all callers. Its factory makes a blank envelope, which the library
    /// then fills through MergeFrom(CodedInputStream) when ParseFrom is called.
    /// </summary>
    private static readonly pb::MessageParser<CitrixMessage> _parser = new pb::MessageParser<CitrixMessage>(() => new CitrixMessage());
    /// <summary>
    /// Holds fields whose tags the parse switch does not match, including a known field number sent
    /// with an unexpected wire type. It stays null until MergeFieldFrom or a merge creates it,
    /// which is why WriteTo, CalculateSize and GetHashCode check it for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Entry point for decoding, as in Parser.ParseFrom(bytes). The result's InnerCase is set by
    /// the last recognised field in the data; if the same field occurs repeatedly, its occurrences
    /// are merged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<CitrixMessage> Parser { get { return _parser; } }

    /// <summary>
    /// Returns entry 0 of the reflection class's message list as this message's descriptor.
    /// JsonFormatter and other reflection-based code read field names and numbers through it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::Reflection.MessageDescriptor Descriptor {
      get { return global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CitrixMessageReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// Explicit interface implementation, so code that holds an IMessage reaches the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// A new instance has InnerCase None, a null inner_ and no unknown fields. WriteTo on it emits
    /// nothing and CalculateSize returns 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public CitrixMessage() {
    }

    /// <summary>
    /// Copy constructor used by Clone. It chains to the empty constructor and then rebuilds only
    /// the active case, because the two oneof fields can hold only one case at a time.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public CitrixMessage(CitrixMessage other) : this() {
      // The switch runs on the source's case. When the source holds None, no branch matches and
      // the copy stays empty apart from unknown fields.
      switch (other.InnerCase) {
        case InnerOneofCase.Ack:
          // Assigning through the property rather than to inner_ sets innerCase_ in the same step,
          // so the copy reports the same InnerCase as the source.
          Ack = other.Ack.Clone();
          break;
        case InnerOneofCase.ObjectIdResponse:
          // Each branch calls Clone on the source getter for the case the switch just matched.
          // That getter is non-null here because the setters never pair a case with a null value.
          ObjectIdResponse = other.ObjectIdResponse.Clone();
          break;
        case InnerOneofCase.SipStackStartAction:
          SipStackStartAction = other.SipStackStartAction.Clone();
          break;
        case InnerOneofCase.SipStackStopAction:
          SipStackStopAction = other.SipStackStopAction.Clone();
          break;
        case InnerOneofCase.SipStackStatusQuery:
          SipStackStatusQuery = other.SipStackStatusQuery.Clone();
          break;
        case InnerOneofCase.SipStackStatusAnswer:
          SipStackStatusAnswer = other.SipStackStatusAnswer.Clone();
          break;
        case InnerOneofCase.SipStackCodecPrioAction:
          SipStackCodecPrioAction = other.SipStackCodecPrioAction.Clone();
          break;
        case InnerOneofCase.CreateAccountAction:
          CreateAccountAction = other.CreateAccountAction.Clone();
          break;
        case InnerOneofCase.CreateAccountAnswer:
          CreateAccountAnswer = other.CreateAccountAnswer.Clone();
          break;
        case InnerOneofCase.DeleteAccountAction:
          DeleteAccountAction = other.DeleteAccountAction.Clone();
          break;
        case InnerOneofCase.SetRegistrationAction:
          SetRegistrationAction = other.SetRegistrationAction.Clone();
          break;
        case InnerOneofCase.UpdateAccountPasswordAction:
          UpdateAccountPasswordAction = other.UpdateAccountPasswordAction.Clone();
          break;
        case InnerOneofCase.AccountRegStateChangedNotification:
          AccountRegStateChangedNotification = other.AccountRegStateChangedNotification.Clone();
          break;
        case InnerOneofCase.AudioPlayerCreateAction:
          AudioPlayerCreateAction = other.AudioPlayerCreateAction.Clone();
          break;
        case InnerOneofCase.AudioPlayerPlayAction:
          AudioPlayerPlayAction = other.AudioPlayerPlayAction.Clone();
          break;
        case InnerOneofCase.AudioPlayerStopAction:
          AudioPlayerStopAction = other.AudioPlayerStopAction.Clone();
          break;
        case InnerOneofCase.AudioPlayerDisposeAction:
          AudioPlayerDisposeAction = other.AudioPlayerDisposeAction.Clone();
          break;
        case InnerOneofCase.AudioRecorderCreateAction:
          AudioRecorderCreateAction = other.AudioRecorderCreateAction.Clone();
          break;
        case InnerOneofCase.AudioRecorderStartAction:
          AudioRecorderStartAction = other.AudioRecorderStartAction.Clone();
          break;
        case InnerOneofCase.AudioRecorderStopAction:
          AudioRecorderStopAction = other.AudioRecorderStopAction.Clone();
          break;
        case InnerOneofCase.AudioRecorderDisposeAction:
          AudioRecorderDisposeAction = other.AudioRecorderDisposeAction.Clone();
          break;
        case InnerOneofCase.AudioDeviceManagerCreateAction:
          AudioDeviceManagerCreateAction = other.AudioDeviceManagerCreateAction.Clone();
          break;
        // Field 58 is handled here between fields 22 and 23, following the order of the
        // properties. A switch matches by value, so the position of a case has no effect.
        case InnerOneofCase.AudioDeviceManagerCreateAnswer:
          AudioDeviceManagerCreateAnswer = other.AudioDeviceManagerCreateAnswer.Clone();
          break;
        case InnerOneofCase.AudioDeviceNotification:
          AudioDeviceNotification = other.AudioDeviceNotification.Clone();
          break;
        case InnerOneofCase.AudioDeviceDefaultChangedAction:
          AudioDeviceDefaultChangedAction = other.AudioDeviceDefaultChangedAction.Clone();
          break;
        case InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction:
          AudioDeviceSetExtraPlaybackDeviceAction = other.AudioDeviceSetExtraPlaybackDeviceAction.Clone();
          break;
        case InnerOneofCase.IncomingCallNotification:
          IncomingCallNotification = other.IncomingCallNotification.Clone();
          break;
        case InnerOneofCase.EarlyCallNotification:
          EarlyCallNotification = other.EarlyCallNotification.Clone();
          break;
        case InnerOneofCase.ConfirmedCallNotification:
          ConfirmedCallNotification = other.ConfirmedCallNotification.Clone();
          break;
        case InnerOneofCase.TerminatedCallNotification:
          TerminatedCallNotification = other.TerminatedCallNotification.Clone();
          break;
        case InnerOneofCase.CallMediaStateNotification:
          CallMediaStateNotification = other.CallMediaStateNotification.Clone();
          break;
        case InnerOneofCase.HoldStateChangedNotification:
          HoldStateChangedNotification = other.HoldStateChangedNotification.Clone();
          break;
        case InnerOneofCase.MakeCallAction:
          MakeCallAction = other.MakeCallAction.Clone();
          break;
        case InnerOneofCase.DialAction:
          DialAction = other.DialAction.Clone();
          break;
        case InnerOneofCase.HangUpAction:
          HangUpAction = other.HangUpAction.Clone();
          break;
        case InnerOneofCase.AnswerAudioAction:
          AnswerAudioAction = other.AnswerAudioAction.Clone();
          break;
        case InnerOneofCase.GetCallAction:
          GetCallAction = other.GetCallAction.Clone();
          break;
        case InnerOneofCase.DialDtmfAction:
          DialDtmfAction = other.DialDtmfAction.Clone();
          break;
        case InnerOneofCase.ForwardAction:
          ForwardAction = other.ForwardAction.Clone();
          break;
        case InnerOneofCase.MosUpdateAction:
          MosUpdateAction = other.MosUpdateAction.Clone();
          break;
        case InnerOneofCase.MosUpdateAnswer:
          MosUpdateAnswer = other.MosUpdateAnswer.Clone();
          break;
        case InnerOneofCase.CallHoldAction:
          CallHoldAction = other.CallHoldAction.Clone();
          break;
        case InnerOneofCase.CallMuteMicrophoneAction:
          CallMuteMicrophoneAction = other.CallMuteMicrophoneAction.Clone();
          break;
        case InnerOneofCase.CallMuteSpeakerAction:
          CallMuteSpeakerAction = other.CallMuteSpeakerAction.Clone();
          break;
        case InnerOneofCase.CallMergeAction:
          CallMergeAction = other.CallMergeAction.Clone();
          break;
        case InnerOneofCase.PlaybackLevelAction:
          PlaybackLevelAction = other.PlaybackLevelAction.Clone();
          break;
        case InnerOneofCase.CaptureLevelAction:
          CaptureLevelAction = other.CaptureLevelAction.Clone();
          break;
        case InnerOneofCase.MuteMicrophoneAction:
          MuteMicrophoneAction = other.MuteMicrophoneAction.Clone();
          break;
        case InnerOneofCase.StartConferenceAction:
          StartConferenceAction = other.StartConferenceAction.Clone();
          break;
        case InnerOneofCase.StopConferenceAction:
          StopConferenceAction = other.StopConferenceAction.Clone();
          break;
        case InnerOneofCase.JoinConferenceAction:
          JoinConferenceAction = other.JoinConferenceAction.Clone();
          break;
        case InnerOneofCase.LeaveConferenceAction:
          LeaveConferenceAction = other.LeaveConferenceAction.Clone();
          break;
        case InnerOneofCase.AppStartAction:
          AppStartAction = other.AppStartAction.Clone();
          break;
        case InnerOneofCase.AppStartAnswer:
          AppStartAnswer = other.AppStartAnswer.Clone();
          break;
        case InnerOneofCase.AppStartLogTransferAction:
          AppStartLogTransferAction = other.AppStartLogTransferAction.Clone();
          break;
        case InnerOneofCase.AppStartLogTransferAnswer:
          AppStartLogTransferAnswer = other.AppStartLogTransferAnswer.Clone();
          break;
        case InnerOneofCase.AppStopLogTransferAction:
          AppStopLogTransferAction = other.AppStopLogTransferAction.Clone();
          break;
        case InnerOneofCase.AppTransferLogPartAction:
          AppTransferLogPartAction = other.AppTransferLogPartAction.Clone();
          break;
        case InnerOneofCase.AppTransferLogPartAnswer:
          AppTransferLogPartAnswer = other.AppTransferLogPartAnswer.Clone();
          break;
      }

      // Unknown fields read from a stream are carried into the copy too, so writing the copy emits
      // them just as writing the original would.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a new envelope built by the copy constructor. It holds whatever the active
    /// sub-message's Clone returns, and unknown fields from UnknownFieldSet.Clone. Changing the
    /// clone's case afterwards leaves this envelope's case untouched, because each instance has its
    /// own inner_ and innerCase_.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public CitrixMessage Clone() {
      return new CitrixMessage(this);
    }

    /// <summary>Field number for the "ack" field.</summary>
    public const int AckFieldNumber = 1;
    /// <summary>
    /// Field 1 travels under tag 10, which is 1 × 8 plus wire type 2 for length-delimited data. Any
    /// tag below 128 fits in one varint byte, which is why CalculateSize charges a single tag byte
    /// here and for every field up to 15.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.Ack Ack {
      // The getter casts inner_ only when the enum says Ack. Reading Ack while another case is
      // active therefore returns null instead of throwing an invalid-cast error, and Equals relies
      // on that null for every inactive property.
      get { return innerCase_ == InnerOneofCase.Ack ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.Ack) inner_ : null; }
      // Setting replaces whatever case was active before, because inner_ and innerCase_ are single
      // slots shared by all 59 properties; there is no separate storage per field.
      set {
        inner_ = value;
        // A null value turns the whole oneof back to None. For example, assigning Ack = null while
        // DialAction is active also discards the DialAction.
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.Ack;
      }
    }

    /// <summary>Field number for the "object_id_response" field.</summary>
    public const int ObjectIdResponseFieldNumber = 2;
    /// <summary>
    /// Field 2 uses tag 18 (2 × 8 + 2). The getter returns the stored object itself, not a copy, so
    /// changes made through the returned reference alter what this envelope serializes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ObjectIdResponse ObjectIdResponse {
      get { return innerCase_ == InnerOneofCase.ObjectIdResponse ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ObjectIdResponse) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.ObjectIdResponse;
      }
    }

    /// <summary>Field number for the "sip_stack_start_action" field.</summary>
    public const int SipStackStartActionFieldNumber = 3;
    /// <summary>
    /// Field 3 uses tag 26 (3 × 8 + 2). Assigning an instance makes InnerCase SipStackStartAction
    /// at once. The enum value 3 equals the field number, and that pairing holds for every member
    /// except None.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStartAction SipStackStartAction {
      get { return innerCase_ == InnerOneofCase.SipStackStartAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStartAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SipStackStartAction;
      }
    }

    /// <summary>Field number for the "sip_stack_stop_action" field.</summary>
    public const int SipStackStopActionFieldNumber = 4;
    /// <summary>
    /// Field 4 uses tag 34. The setter stores the reference it is given, so one sub-message object
    /// assigned to two envelopes is shared by both. A later MergeFrom(CitrixMessage) into either
    /// envelope's matching case then mutates it for both.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStopAction SipStackStopAction {
      get { return innerCase_ == InnerOneofCase.SipStackStopAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStopAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SipStackStopAction;
      }
    }

    /// <summary>Field number for the "sip_stack_status_query" field.</summary>
    public const int SipStackStatusQueryFieldNumber = 5;
    /// <summary>
    /// Field 5 uses tag 42 (5 × 8 + 2). Every case here is message-typed, so every tag in this
    /// class has 010 as its low three bits and is an even number.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusQuery SipStackStatusQuery {
      get { return innerCase_ == InnerOneofCase.SipStackStatusQuery ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusQuery) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SipStackStatusQuery;
      }
    }

    /// <summary>Field number for the "sip_stack_status_answer" field.</summary>
    public const int SipStackStatusAnswerFieldNumber = 6;
    /// <summary>
    /// Field 6 uses tag 50. The parse loop matches the decoded tag value 50, not the bare field
    /// number. If field 6 arrives with another wire type, for example tag 48 for a varint, it lands
    /// in the default branch and is kept as an unknown field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusAnswer SipStackStatusAnswer {
      get { return innerCase_ == InnerOneofCase.SipStackStatusAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SipStackStatusAnswer;
      }
    }

    /// <summary>Field number for the "sip_stack_codec_prio_action" field.</summary>
    public const int SipStackCodecPrioActionFieldNumber = 7;
    /// <summary>
    /// Field 7 uses tag 58 (7 × 8 + 2). The number 58 is also the field number of
    /// AudioDeviceManagerCreateAnswer. They do not collide because that field's tag is 466, and the
    /// parse switch compares whole tags.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackCodecPrioAction SipStackCodecPrioAction {
      get { return innerCase_ == InnerOneofCase.SipStackCodecPrioAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackCodecPrioAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SipStackCodecPrioAction;
      }
    }

    /// <summary>Field number for the "create_account_action" field.</summary>
    public const int CreateAccountActionFieldNumber = 8;
    /// <summary>
    /// Field 8 uses tag 66. When this case is active, WriteTo emits one known field: the byte 66,
    /// then the sub-message's length and bytes, followed by any retained unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAction CreateAccountAction {
      get { return innerCase_ == InnerOneofCase.CreateAccountAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CreateAccountAction;
      }
    }

    /// <summary>Field number for the "create_account_answer" field.</summary>
    public const int CreateAccountAnswerFieldNumber = 9;
    /// <summary>
    /// Field 9 uses tag 74 (9 × 8 + 2). An empty instance still counts as set: InnerCase becomes
    /// CreateAccountAnswer, and WriteTo emits the tag and a length prefix, so a receiver can tell
    /// it apart from an envelope with no case.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAnswer CreateAccountAnswer {
      get { return innerCase_ == InnerOneofCase.CreateAccountAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CreateAccountAnswer;
      }
    }

    /// <summary>Field number for the "delete_account_action" field.</summary>
    public const int DeleteAccountActionFieldNumber = 10;
    /// <summary>
    /// Field 10 uses tag 82. In Equals, two envelopes holding this case are compared through the
    /// sub-message's own Equals, so equality of envelopes is only as deep as that type's Equals
    /// makes it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DeleteAccountAction DeleteAccountAction {
      get { return innerCase_ == InnerOneofCase.DeleteAccountAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DeleteAccountAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.DeleteAccountAction;
      }
    }

    /// <summary>Field number for the "set_registration_action" field.</summary>
    public const int SetRegistrationActionFieldNumber = 11;
    /// <summary>
    /// Field 11 uses tag 90 (11 × 8 + 2). In GetHashCode its contribution is the sub-message's hash
    /// XORed with the starting value 1 and the case value 11.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SetRegistrationAction SetRegistrationAction {
      get { return innerCase_ == InnerOneofCase.SetRegistrationAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SetRegistrationAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.SetRegistrationAction;
      }
    }

    /// <summary>Field number for the "update_account_password_action" field.</summary>
    public const int UpdateAccountPasswordActionFieldNumber = 12;
    /// <summary>
    /// Field 12 uses tag 98. ToString renders the active sub-message through
    /// JsonFormatter.ToDiagnosticString, so this sub-message's field values appear wherever an
    /// envelope holding it is turned into a string.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.UpdateAccountPasswordAction UpdateAccountPasswordAction {
      get { return innerCase_ == InnerOneofCase.UpdateAccountPasswordAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.UpdateAccountPasswordAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.UpdateAccountPasswordAction;
      }
    }

    /// <summary>Field number for the "account_reg_state_changed_notification" field.</summary>
    public const int AccountRegStateChangedNotificationFieldNumber = 13;
    /// <summary>
    /// Field 13 uses tag 106 (13 × 8 + 2). The copy constructor reproduces this case by calling the
    /// sub-message's Clone and assigning the result, which also sets InnerCase on the copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AccountRegStateChangedNotification AccountRegStateChangedNotification {
      get { return innerCase_ == InnerOneofCase.AccountRegStateChangedNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AccountRegStateChangedNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AccountRegStateChangedNotification;
      }
    }

    /// <summary>Field number for the "audio_player_create_action" field.</summary>
    public const int AudioPlayerCreateActionFieldNumber = 14;
    /// <summary>
    /// Field 14 uses tag 114. If this envelope holds a different case or none,
    /// MergeFrom(CitrixMessage) first installs an empty AudioPlayerCreateAction here, then merges
    /// the other envelope's one into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerCreateAction AudioPlayerCreateAction {
      get { return innerCase_ == InnerOneofCase.AudioPlayerCreateAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerCreateAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioPlayerCreateAction;
      }
    }

    /// <summary>Field number for the "audio_player_play_action" field.</summary>
    public const int AudioPlayerPlayActionFieldNumber = 15;
    /// <summary>
    /// Field 15 uses tag 122 (15 × 8 + 2). This is the largest tag here that fits in a single
    /// varint byte; from field 16 onward, tags take two bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerPlayAction AudioPlayerPlayAction {
      get { return innerCase_ == InnerOneofCase.AudioPlayerPlayAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerPlayAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioPlayerPlayAction;
      }
    }

    /// <summary>Field number for the "audio_player_stop_action" field.</summary>
    public const int AudioPlayerStopActionFieldNumber = 16;
    /// <summary>
    /// Field 16 gives tag 130, which no longer fits in seven bits. WriteTo therefore sends the
    /// varint bytes 130 and 1: first the low seven bits (2) with the continuation bit added (2 +
    /// 128 = 130), then 130 &gt;&gt; 7 = 1. CalculateSize charges 2 tag bytes for it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerStopAction AudioPlayerStopAction {
      get { return innerCase_ == InnerOneofCase.AudioPlayerStopAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerStopAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioPlayerStopAction;
      }
    }

    /// <summary>Field number for the "audio_player_dispose_action" field.</summary>
    public const int AudioPlayerDisposeActionFieldNumber = 17;
    /// <summary>
    /// Field 17 uses tag 138, sent as bytes 138, 1 (10 + 128, then 1). ReadTag hands the parse loop
    /// the decoded value 138, which is why its case label is 138 and not the byte pair.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerDisposeAction AudioPlayerDisposeAction {
      get { return innerCase_ == InnerOneofCase.AudioPlayerDisposeAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerDisposeAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioPlayerDisposeAction;
      }
    }

    /// <summary>Field number for the "audio_recorder_create_action" field.</summary>
    public const int AudioRecorderCreateActionFieldNumber = 18;
    /// <summary>
    /// Field 18 uses tag 146 (18 × 8 + 2), sent as 146, 1. If a stream contains this field twice,
    /// the parse loop merges the second occurrence into the first instead of dropping the first.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderCreateAction AudioRecorderCreateAction {
      get { return innerCase_ == InnerOneofCase.AudioRecorderCreateAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderCreateAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioRecorderCreateAction;
      }
    }

    /// <summary>Field number for the "audio_recorder_start_action" field.</summary>
    public const int AudioRecorderStartActionFieldNumber = 19;
    /// <summary>
    /// Field 19 uses tag 154 (bytes 154, 1). If a stream holds this field followed by a different
    /// case, the later one wins and this one is discarded, because both use the single inner_ slot.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStartAction AudioRecorderStartAction {
      get { return innerCase_ == InnerOneofCase.AudioRecorderStartAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStartAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioRecorderStartAction;
      }
    }

    /// <summary>Field number for the "audio_recorder_stop_action" field.</summary>
    public const int AudioRecorderStopActionFieldNumber = 20;
    /// <summary>
    /// Field 20 uses tag 162, sent as 162, 1. GetHashCode XORs in the enum value 20. Two envelopes
    /// whose sub-messages hash alike but whose cases differ therefore still get different hashes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStopAction AudioRecorderStopAction {
      get { return innerCase_ == InnerOneofCase.AudioRecorderStopAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStopAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioRecorderStopAction;
      }
    }

    /// <summary>Field number for the "audio_recorder_dispose_action" field.</summary>
    public const int AudioRecorderDisposeActionFieldNumber = 21;
    /// <summary>
    /// Field 21 uses tag 170 (bytes 170, 1). It can be cleared either through ClearInner or by
    /// assigning null; both leave InnerCase at None and inner_ null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderDisposeAction AudioRecorderDisposeAction {
      get { return innerCase_ == InnerOneofCase.AudioRecorderDisposeAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderDisposeAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioRecorderDisposeAction;
      }
    }

    /// <summary>Field number for the "audio_device_manager_create_action" field.</summary>
    public const int AudioDeviceManagerCreateActionFieldNumber = 22;
    /// <summary>
    /// Field 22 uses tag 178, sent as 178, 1. The next property, AudioDeviceManagerCreateAnswer,
    /// uses field 58 rather than 23, so the order of the properties does not follow field numbers.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAction AudioDeviceManagerCreateAction {
      get { return innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioDeviceManagerCreateAction;
      }
    }

    /// <summary>Field number for the "audio_device_manager_create_answer" field.</summary>
    public const int AudioDeviceManagerCreateAnswerFieldNumber = 58;
    /// <summary>
    /// Field 58 yields tag 466 (58 × 8 + 2), sent as bytes 210, 3: 466 &amp; 127 = 82, plus 128
    /// gives 210, and 466 &gt;&gt; 7 = 3. WriteTo emits it near the end because its blocks run in
    /// field-number order, not in the order of these properties.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAnswer AudioDeviceManagerCreateAnswer {
      get { return innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioDeviceManagerCreateAnswer;
      }
    }

    /// <summary>Field number for the "audio_device_notification" field.</summary>
    public const int AudioDeviceNotificationFieldNumber = 23;
    /// <summary>
    /// Field 23 uses tag 186, sent as 186, 1. The byte 186 also starts the tags of field 39 (186,
    /// 2) and field 55 (186, 3), but only the fully decoded value reaches the parse switch, so
    /// these never mix.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceNotification AudioDeviceNotification {
      get { return innerCase_ == InnerOneofCase.AudioDeviceNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioDeviceNotification;
      }
    }

    /// <summary>Field number for the "audio_device_default_changed_action" field.</summary>
    public const int AudioDeviceDefaultChangedActionFieldNumber = 24;
    /// <summary>
    /// Field 24 uses tag 194 (bytes 194, 1). Changing a field number means editing the constant,
    /// the enum value, the raw tag bytes in WriteTo, the tag length in CalculateSize and the parse
    /// case label, because each of these holds the number on its own.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceDefaultChangedAction AudioDeviceDefaultChangedAction {
      get { return innerCase_ == InnerOneofCase.AudioDeviceDefaultChangedAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceDefaultChangedAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioDeviceDefaultChangedAction;
      }
    }

    /// <summary>Field number for the "audio_device_set_extra_playback_device_action" field.</summary>
    public const int AudioDeviceSetExtraPlaybackDeviceActionFieldNumber = 56;
    /// <summary>
    /// Field 56 yields tag 450 (56 × 8 + 2), sent as 194, 3: 450 − 384 = 66, 66 + 128 = 194, and
    /// 450 &gt;&gt; 7 = 3. A two-byte varint holds tags up to field 2047, so the 2 that
    /// CalculateSize adds still holds here.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceSetExtraPlaybackDeviceAction AudioDeviceSetExtraPlaybackDeviceAction {
      get { return innerCase_ == InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceSetExtraPlaybackDeviceAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction;
      }
    }

    /// <summary>Field number for the "incoming_call_notification" field.</summary>
    public const int IncomingCallNotificationFieldNumber = 25;
    /// <summary>
    /// Field 25 uses tag 202 (bytes 202, 1). Receiving code can switch on InnerCase and then read
    /// this property, which is non-null only while InnerCase is IncomingCallNotification.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.IncomingCallNotification IncomingCallNotification {
      get { return innerCase_ == InnerOneofCase.IncomingCallNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.IncomingCallNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.IncomingCallNotification;
      }
    }

    /// <summary>Field number for the "early_call_notification" field.</summary>
    public const int EarlyCallNotificationFieldNumber = 26;
    /// <summary>
    /// Field 26 uses tag 210 (26 × 8 + 2), sent as 210, 1. When the parser meets this field again
    /// after it is already set, it builds a new instance seeded from the current one. A reference
    /// taken earlier from this getter then no longer reflects the envelope's content.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.EarlyCallNotification EarlyCallNotification {
      get { return innerCase_ == InnerOneofCase.EarlyCallNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.EarlyCallNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.EarlyCallNotification;
      }
    }

    /// <summary>Field number for the "confirmed_call_notification" field.</summary>
    public const int ConfirmedCallNotificationFieldNumber = 27;
    /// <summary>
    /// Field 27 uses tag 218 (bytes 218, 1). The byte 218 also starts field 43's tag (218, 2) and
    /// field 59's (218, 3); the second byte is what tells them apart.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ConfirmedCallNotification ConfirmedCallNotification {
      get { return innerCase_ == InnerOneofCase.ConfirmedCallNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ConfirmedCallNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.ConfirmedCallNotification;
      }
    }

    /// <summary>Field number for the "terminated_call_notification" field.</summary>
    public const int TerminatedCallNotificationFieldNumber = 28;
    /// <summary>
    /// Field 28 uses tag 226 (bytes 226, 1). When this case is set, the encoded envelope is 2 tag
    /// bytes plus the length prefix and body that ComputeMessageSize counts, plus any unknown
    /// fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.TerminatedCallNotification TerminatedCallNotification {
      get { return innerCase_ == InnerOneofCase.TerminatedCallNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.TerminatedCallNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.TerminatedCallNotification;
      }
    }

    /// <summary>Field number for the "call_media_state_notification" field.</summary>
    public const int CallMediaStateNotificationFieldNumber = 29;
    /// <summary>
    /// Field 29 uses tag 234, sent as 234, 1. Equals checks every property pair before comparing
    /// InnerCase. All pairs are null on both sides except the ones for each envelope's active case.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMediaStateNotification CallMediaStateNotification {
      get { return innerCase_ == InnerOneofCase.CallMediaStateNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMediaStateNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CallMediaStateNotification;
      }
    }

    /// <summary>Field number for the "hold_state_changed_notification" field.</summary>
    public const int HoldStateChangedNotificationFieldNumber = 30;
    /// <summary>
    /// Field 30 uses tag 242 (30 × 8 + 2), sent as 242, 1. When both envelopes hold this case,
    /// MergeFrom(CitrixMessage) mutates the existing instance in place, so any other holder of that
    /// instance sees the merged values.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HoldStateChangedNotification HoldStateChangedNotification {
      get { return innerCase_ == InnerOneofCase.HoldStateChangedNotification ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HoldStateChangedNotification) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.HoldStateChangedNotification;
      }
    }

    /// <summary>Field number for the "make_call_action" field.</summary>
    public const int MakeCallActionFieldNumber = 31;
    /// <summary>
    /// Field 31 uses tag 250, sent as 250, 1. This is the last tag whose second byte is 1; field 32
    /// gives 258, which moves the second byte to 2.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MakeCallAction MakeCallAction {
      get { return innerCase_ == InnerOneofCase.MakeCallAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MakeCallAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.MakeCallAction;
      }
    }

    /// <summary>Field number for the "dial_action" field.</summary>
    public const int DialActionFieldNumber = 32;
    /// <summary>
    /// Field 32 uses tag 258 (32 × 8 + 2), sent as 130, 2: 258 &amp; 127 = 2, with the continuation
    /// bit that makes 130, and 258 &gt;&gt; 7 = 2.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialAction DialAction {
      get { return innerCase_ == InnerOneofCase.DialAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.DialAction;
      }
    }

    /// <summary>Field number for the "hang_up_action" field.</summary>
    public const int HangUpActionFieldNumber = 33;
    /// <summary>
    /// Field 33 uses tag 266, sent as 138, 2 (266 − 256 = 10, 10 + 128 = 138). CalculateSize still
    /// adds 2 for the tag, exactly as for field 16.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HangUpAction HangUpAction {
      get { return innerCase_ == InnerOneofCase.HangUpAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HangUpAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.HangUpAction;
      }
    }

    /// <summary>Field number for the "answer_audio_action" field.</summary>
    public const int AnswerAudioActionFieldNumber = 34;
    /// <summary>
    /// Field 34 uses tag 274, sent as 146, 2. Assigning it to an envelope that already holds
    /// another case replaces that case outright; nothing is merged across different types.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AnswerAudioAction AnswerAudioAction {
      get { return innerCase_ == InnerOneofCase.AnswerAudioAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AnswerAudioAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AnswerAudioAction;
      }
    }

    /// <summary>Field number for the "get_call_action" field.</summary>
    public const int GetCallActionFieldNumber = 35;
    /// <summary>
    /// Field 35 uses tag 282 (35 × 8 + 2), sent as 154, 2. An envelope holding it equals another
    /// only if the other also holds a GetCallAction that is equal by that type's Equals, and both
    /// unknown-field sets compare equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.GetCallAction GetCallAction {
      get { return innerCase_ == InnerOneofCase.GetCallAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.GetCallAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.GetCallAction;
      }
    }

    /// <summary>Field number for the "dial_dtmf_action" field.</summary>
    public const int DialDtmfActionFieldNumber = 36;
    /// <summary>
    /// Field 36 uses tag 290, sent as 162, 2. Assigning null here has the same effect as
    /// ClearInner: case None and an empty slot, with unknown fields kept.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialDtmfAction DialDtmfAction {
      get { return innerCase_ == InnerOneofCase.DialDtmfAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialDtmfAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.DialDtmfAction;
      }
    }

    /// <summary>Field number for the "forward_action" field.</summary>
    public const int ForwardActionFieldNumber = 57;
    /// <summary>
    /// Field 57 yields tag 458 (57 × 8 + 2), sent as 202, 3 (458 − 384 = 74, 74 + 128 = 202). It
    /// sits among the call properties, but WriteTo writes it after field 56 because the write
    /// blocks are ordered by field number.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ForwardAction ForwardAction {
      get { return innerCase_ == InnerOneofCase.ForwardAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ForwardAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.ForwardAction;
      }
    }

    /// <summary>Field number for the "mos_update_action" field.</summary>
    public const int MosUpdateActionFieldNumber = 37;
    /// <summary>
    /// Field 37 uses tag 298, sent as 170, 2 (298 − 256 = 42, plus 128 = 170). Its enum value 37 is
    /// what GetHashCode XORs in when this case is active.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAction MosUpdateAction {
      get { return innerCase_ == InnerOneofCase.MosUpdateAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.MosUpdateAction;
      }
    }

    /// <summary>Field number for the "mos_update_answer" field.</summary>
    public const int MosUpdateAnswerFieldNumber = 38;
    /// <summary>
    /// Field 38 uses tag 306 (38 × 8 + 2), sent as 178, 2. The parse switch matches 306, and a
    /// repeated occurrence in one stream is merged into the existing instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAnswer MosUpdateAnswer {
      get { return innerCase_ == InnerOneofCase.MosUpdateAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.MosUpdateAnswer;
      }
    }

    /// <summary>Field number for the "call_hold_action" field.</summary>
    public const int CallHoldActionFieldNumber = 39;
    /// <summary>
    /// Field 39 uses tag 314, sent as 186, 2. While this case is active, CalculateSize is 2 +
    /// ComputeMessageSize(CallHoldAction) plus any unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallHoldAction CallHoldAction {
      get { return innerCase_ == InnerOneofCase.CallHoldAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallHoldAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CallHoldAction;
      }
    }

    /// <summary>Field number for the "call_mute_microphone_action" field.</summary>
    public const int CallMuteMicrophoneActionFieldNumber = 40;
    /// <summary>
    /// Field 40 uses tag 322, sent as 194, 2. This case is separate from MuteMicrophoneAction
    /// (field 59); the two share only the oneof slot, so setting one clears the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteMicrophoneAction CallMuteMicrophoneAction {
      get { return innerCase_ == InnerOneofCase.CallMuteMicrophoneAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteMicrophoneAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CallMuteMicrophoneAction;
      }
    }

    /// <summary>Field number for the "call_mute_speaker_action" field.</summary>
    public const int CallMuteSpeakerActionFieldNumber = 41;
    /// <summary>
    /// Field 41 uses tag 330 (41 × 8 + 2), sent as 202, 2. As with every case, the copy constructor
    /// clones it and MergeFrom(CitrixMessage) merges into it only when both envelopes hold this
    /// same case.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteSpeakerAction CallMuteSpeakerAction {
      get { return innerCase_ == InnerOneofCase.CallMuteSpeakerAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteSpeakerAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CallMuteSpeakerAction;
      }
    }

    /// <summary>Field number for the "call_merge_action" field.</summary>
    public const int CallMergeActionFieldNumber = 42;
    /// <summary>
    /// Field 42 uses tag 338, sent as 210, 2. The getter returns null unless InnerCase is
    /// CallMergeAction, even though inner_ may hold some other sub-message at that moment.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMergeAction CallMergeAction {
      get { return innerCase_ == InnerOneofCase.CallMergeAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMergeAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CallMergeAction;
      }
    }

    /// <summary>Field number for the "playback_level_action" field.</summary>
    public const int PlaybackLevelActionFieldNumber = 43;
    /// <summary>
    /// Field 43 uses tag 346, sent as 218, 2 (346 − 256 = 90, 90 + 128 = 218).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.PlaybackLevelAction PlaybackLevelAction {
      get { return innerCase_ == InnerOneofCase.PlaybackLevelAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.PlaybackLevelAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.PlaybackLevelAction;
      }
    }

    /// <summary>Field number for the "capture_level_action" field.</summary>
    public const int CaptureLevelActionFieldNumber = 44;
    /// <summary>
    /// Field 44 uses tag 354 (44 × 8 + 2), sent as 226, 2. It is the last field numbered below 45;
    /// field 59 is placed after it in the property order but written last in WriteTo.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CaptureLevelAction CaptureLevelAction {
      get { return innerCase_ == InnerOneofCase.CaptureLevelAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CaptureLevelAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.CaptureLevelAction;
      }
    }

    /// <summary>Field number for the "mute_microphone_action" field.</summary>
    public const int MuteMicrophoneActionFieldNumber = 59;
    /// <summary>
    /// Field 59 yields tag 474, sent as 218, 3 (474 − 384 = 90, 90 + 128 = 218, 474 &gt;&gt; 7 =
    /// 3). It is the highest field number here, and its block is the last one in WriteTo and in the
    /// parse switch.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MuteMicrophoneAction MuteMicrophoneAction {
      get { return innerCase_ == InnerOneofCase.MuteMicrophoneAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MuteMicrophoneAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.MuteMicrophoneAction;
      }
    }

    /// <summary>Field number for the "start_conference_action" field.</summary>
    public const int StartConferenceActionFieldNumber = 45;
    /// <summary>
    /// Field 45 uses tag 362, sent as 234, 2. Like every case here, reading it after a parse shows
    /// the last value the stream assigned to the oneof.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StartConferenceAction StartConferenceAction {
      get { return innerCase_ == InnerOneofCase.StartConferenceAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StartConferenceAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.StartConferenceAction;
      }
    }

    /// <summary>Field number for the "stop_conference_action" field.</summary>
    public const int StopConferenceActionFieldNumber = 46;
    /// <summary>
    /// Field 46 uses tag 370 (46 × 8 + 2), sent as 242, 2.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StopConferenceAction StopConferenceAction {
      get { return innerCase_ == InnerOneofCase.StopConferenceAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StopConferenceAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.StopConferenceAction;
      }
    }

    /// <summary>Field number for the "join_conference_action" field.</summary>
    public const int JoinConferenceActionFieldNumber = 47;
    /// <summary>
    /// Field 47 uses tag 378, sent as 250, 2. The next field, 48, moves the second byte to 3.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.JoinConferenceAction JoinConferenceAction {
      get { return innerCase_ == InnerOneofCase.JoinConferenceAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.JoinConferenceAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.JoinConferenceAction;
      }
    }

    /// <summary>Field number for the "leave_conference_action" field.</summary>
    public const int LeaveConferenceActionFieldNumber = 48;
    /// <summary>
    /// Field 48 uses tag 386, sent as 130, 3: 386 − 384 = 2, 2 + 128 = 130, and 386 &gt;&gt; 7 = 3.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.LeaveConferenceAction LeaveConferenceAction {
      get { return innerCase_ == InnerOneofCase.LeaveConferenceAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.LeaveConferenceAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.LeaveConferenceAction;
      }
    }

    /// <summary>Field number for the "app_start_action" field.</summary>
    public const int AppStartActionFieldNumber = 49;
    /// <summary>
    /// Field 49 uses tag 394 (49 × 8 + 2), sent as 138, 3. Setting it replaces any case held
    /// before.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAction AppStartAction {
      get { return innerCase_ == InnerOneofCase.AppStartAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppStartAction;
      }
    }

    /// <summary>Field number for the "app_start_answer" field.</summary>
    public const int AppStartAnswerFieldNumber = 50;
    /// <summary>
    /// Field 50 uses tag 402, sent as 146, 3 (402 − 384 = 18, 18 + 128 = 146).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAnswer AppStartAnswer {
      get { return innerCase_ == InnerOneofCase.AppStartAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppStartAnswer;
      }
    }

    /// <summary>Field number for the "app_start_log_transfer_action" field.</summary>
    public const int AppStartLogTransferActionFieldNumber = 51;
    /// <summary>
    /// Field 51 uses tag 410, sent as 154, 3. Its getter, like the others, hands out the stored
    /// reference, not a copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAction AppStartLogTransferAction {
      get { return innerCase_ == InnerOneofCase.AppStartLogTransferAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppStartLogTransferAction;
      }
    }

    /// <summary>Field number for the "app_start_log_transfer_answer" field.</summary>
    public const int AppStartLogTransferAnswerFieldNumber = 52;
    /// <summary>
    /// Field 52 uses tag 418 (52 × 8 + 2), sent as 162, 3.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAnswer AppStartLogTransferAnswer {
      get { return innerCase_ == InnerOneofCase.AppStartLogTransferAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppStartLogTransferAnswer;
      }
    }

    /// <summary>Field number for the "app_stop_log_transfer_action" field.</summary>
    public const int AppStopLogTransferActionFieldNumber = 53;
    /// <summary>
    /// Field 53 uses tag 426, sent as 170, 3 (426 − 384 = 42, 42 + 128 = 170).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStopLogTransferAction AppStopLogTransferAction {
      get { return innerCase_ == InnerOneofCase.AppStopLogTransferAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStopLogTransferAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppStopLogTransferAction;
      }
    }

    /// <summary>Field number for the "app_transfer_log_part_action" field.</summary>
    public const int AppTransferLogPartActionFieldNumber = 54;
    /// <summary>
    /// Field 54 uses tag 434, sent as 178, 3. A stream that carries several of these merges them
    /// into one instance, because the parse loop seeds each new occurrence from the current one.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAction AppTransferLogPartAction {
      get { return innerCase_ == InnerOneofCase.AppTransferLogPartAction ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAction) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppTransferLogPartAction;
      }
    }

    /// <summary>Field number for the "app_transfer_log_part_answer" field.</summary>
    public const int AppTransferLogPartAnswerFieldNumber = 55;
    /// <summary>
    /// Field 55 uses tag 442 (55 × 8 + 2), sent as 186, 3. It is the last field of the unbroken run
    /// 23 to 55; fields 56 to 59 are declared earlier among related properties.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAnswer AppTransferLogPartAnswer {
      get { return innerCase_ == InnerOneofCase.AppTransferLogPartAnswer ? (global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAnswer) inner_ : null; }
      set {
        inner_ = value;
        innerCase_ = value == null ? InnerOneofCase.None : InnerOneofCase.AppTransferLogPartAnswer;
      }
    }

    /// <summary>
    /// This single slot holds the active sub-message. It is typed object so that one field can hold
    /// any of the 59 types. It is read only through getters that first check innerCase_, which is
    /// what keeps their casts valid.
    /// </summary>
    private object inner_;
    /// <summary>Enum of possible cases for the "inner" oneof.</summary>
    public enum InnerOneofCase {
      /// <summary>
      /// None (0) is not a valid field number, so it can mean "no case set". Every other member's
      /// value equals its field number, and GetHashCode mixes that value in through (int)
      /// innerCase_.
      /// </summary>
      None = 0,
      Ack = 1,
      ObjectIdResponse = 2,
      SipStackStartAction = 3,
      SipStackStopAction = 4,
      SipStackStatusQuery = 5,
      SipStackStatusAnswer = 6,
      SipStackCodecPrioAction = 7,
      CreateAccountAction = 8,
      CreateAccountAnswer = 9,
      DeleteAccountAction = 10,
      SetRegistrationAction = 11,
      UpdateAccountPasswordAction = 12,
      AccountRegStateChangedNotification = 13,
      AudioPlayerCreateAction = 14,
      AudioPlayerPlayAction = 15,
      AudioPlayerStopAction = 16,
      AudioPlayerDisposeAction = 17,
      AudioRecorderCreateAction = 18,
      AudioRecorderStartAction = 19,
      AudioRecorderStopAction = 20,
      AudioRecorderDisposeAction = 21,
      AudioDeviceManagerCreateAction = 22,
      /// <summary>
      /// This member and those valued 56, 57 and 59 are out of numeric order. The enum values serve
      /// only for case checks and hashing; the wire tags are written out separately in WriteTo and
      /// the parse switch, so renumbering a member here would not change the encoding.
      /// </summary>
      AudioDeviceManagerCreateAnswer = 58,
      AudioDeviceNotification = 23,
      AudioDeviceDefaultChangedAction = 24,
      AudioDeviceSetExtraPlaybackDeviceAction = 56,
      IncomingCallNotification = 25,
      EarlyCallNotification = 26,
      ConfirmedCallNotification = 27,
      TerminatedCallNotification = 28,
      CallMediaStateNotification = 29,
      HoldStateChangedNotification = 30,
      MakeCallAction = 31,
      DialAction = 32,
      HangUpAction = 33,
      AnswerAudioAction = 34,
      GetCallAction = 35,
      DialDtmfAction = 36,
      ForwardAction = 57,
      MosUpdateAction = 37,
      MosUpdateAnswer = 38,
      CallHoldAction = 39,
      CallMuteMicrophoneAction = 40,
      CallMuteSpeakerAction = 41,
      CallMergeAction = 42,
      PlaybackLevelAction = 43,
      CaptureLevelAction = 44,
      MuteMicrophoneAction = 59,
      StartConferenceAction = 45,
      StopConferenceAction = 46,
      JoinConferenceAction = 47,
      LeaveConferenceAction = 48,
      AppStartAction = 49,
      AppStartAnswer = 50,
      AppStartLogTransferAction = 51,
      AppStartLogTransferAnswer = 52,
      AppStopLogTransferAction = 53,
      AppTransferLogPartAction = 54,
      AppTransferLogPartAnswer = 55,
    }
    /// <summary>
    /// The case tag that pairs with inner_. The setters and ClearInner always update both fields
    /// together, and every accessor decides from this field alone which cast is valid.
    /// </summary>
    private InnerOneofCase innerCase_;
    /// <summary>
    /// Read-only view of the case. Callers switch on it to choose which property to read; it
    /// changes only through the property setters and ClearInner.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public InnerOneofCase InnerCase {
      get { return innerCase_; }
    }

    /// <summary>
    /// Resets the oneof to None. Unknown fields are left as they are, so a cleared envelope can
    /// still write bytes and still differ from a new one under Equals.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void ClearInner() {
      innerCase_ = InnerOneofCase.None;
      inner_ = null;
    }

    /// <summary>
    /// Routes any object through the typed overload. Anything that is not a CitrixMessage becomes
    /// null through "as" and therefore compares unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as CitrixMessage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(CitrixMessage other) {
      // Null is never equal, so x.Equals(null) is false even when x is an empty envelope.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same reference returns true at once, without walking the 59 property comparisons.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive getters yield null, so when both envelopes hold the same case, all but one
      // comparison is null against null. object.Equals treats two nulls as equal, returns false
      // when exactly one side is null, and otherwise calls the sub-message's Equals.
      if (!object.Equals(Ack, other.Ack)) return false;
      if (!object.Equals(ObjectIdResponse, other.ObjectIdResponse)) return false;
      if (!object.Equals(SipStackStartAction, other.SipStackStartAction)) return false;
      if (!object.Equals(SipStackStopAction, other.SipStackStopAction)) return false;
      if (!object.Equals(SipStackStatusQuery, other.SipStackStatusQuery)) return false;
      if (!object.Equals(SipStackStatusAnswer, other.SipStackStatusAnswer)) return false;
      if (!object.Equals(SipStackCodecPrioAction, other.SipStackCodecPrioAction)) return false;
      if (!object.Equals(CreateAccountAction, other.CreateAccountAction)) return false;
      if (!object.Equals(CreateAccountAnswer, other.CreateAccountAnswer)) return false;
      if (!object.Equals(DeleteAccountAction, other.DeleteAccountAction)) return false;
      if (!object.Equals(SetRegistrationAction, other.SetRegistrationAction)) return false;
      if (!object.Equals(UpdateAccountPasswordAction, other.UpdateAccountPasswordAction)) return false;
      if (!object.Equals(AccountRegStateChangedNotification, other.AccountRegStateChangedNotification)) return false;
      if (!object.Equals(AudioPlayerCreateAction, other.AudioPlayerCreateAction)) return false;
      if (!object.Equals(AudioPlayerPlayAction, other.AudioPlayerPlayAction)) return false;
      if (!object.Equals(AudioPlayerStopAction, other.AudioPlayerStopAction)) return false;
      if (!object.Equals(AudioPlayerDisposeAction, other.AudioPlayerDisposeAction)) return false;
      if (!object.Equals(AudioRecorderCreateAction, other.AudioRecorderCreateAction)) return false;
      if (!object.Equals(AudioRecorderStartAction, other.AudioRecorderStartAction)) return false;
      if (!object.Equals(AudioRecorderStopAction, other.AudioRecorderStopAction)) return false;
      if (!object.Equals(AudioRecorderDisposeAction, other.AudioRecorderDisposeAction)) return false;
      if (!object.Equals(AudioDeviceManagerCreateAction, other.AudioDeviceManagerCreateAction)) return false;
      if (!object.Equals(AudioDeviceManagerCreateAnswer, other.AudioDeviceManagerCreateAnswer)) return false;
      if (!object.Equals(AudioDeviceNotification, other.AudioDeviceNotification)) return false;
      if (!object.Equals(AudioDeviceDefaultChangedAction, other.AudioDeviceDefaultChangedAction)) return false;
      if (!object.Equals(AudioDeviceSetExtraPlaybackDeviceAction, other.AudioDeviceSetExtraPlaybackDeviceAction)) return false;
      if (!object.Equals(IncomingCallNotification, other.IncomingCallNotification)) return false;
      if (!object.Equals(EarlyCallNotification, other.EarlyCallNotification)) return false;
      if (!object.Equals(ConfirmedCallNotification, other.ConfirmedCallNotification)) return false;
      if (!object.Equals(TerminatedCallNotification, other.TerminatedCallNotification)) return false;
      if (!object.Equals(CallMediaStateNotification, other.CallMediaStateNotification)) return false;
      if (!object.Equals(HoldStateChangedNotification, other.HoldStateChangedNotification)) return false;
      if (!object.Equals(MakeCallAction, other.MakeCallAction)) return false;
      if (!object.Equals(DialAction, other.DialAction)) return false;
      if (!object.Equals(HangUpAction, other.HangUpAction)) return false;
      if (!object.Equals(AnswerAudioAction, other.AnswerAudioAction)) return false;
      if (!object.Equals(GetCallAction, other.GetCallAction)) return false;
      if (!object.Equals(DialDtmfAction, other.DialDtmfAction)) return false;
      if (!object.Equals(ForwardAction, other.ForwardAction)) return false;
      if (!object.Equals(MosUpdateAction, other.MosUpdateAction)) return false;
      if (!object.Equals(MosUpdateAnswer, other.MosUpdateAnswer)) return false;
      if (!object.Equals(CallHoldAction, other.CallHoldAction)) return false;
      if (!object.Equals(CallMuteMicrophoneAction, other.CallMuteMicrophoneAction)) return false;
      if (!object.Equals(CallMuteSpeakerAction, other.CallMuteSpeakerAction)) return false;
      if (!object.Equals(CallMergeAction, other.CallMergeAction)) return false;
      if (!object.Equals(PlaybackLevelAction, other.PlaybackLevelAction)) return false;
      if (!object.Equals(CaptureLevelAction, other.CaptureLevelAction)) return false;
      if (!object.Equals(MuteMicrophoneAction, other.MuteMicrophoneAction)) return false;
      if (!object.Equals(StartConferenceAction, other.StartConferenceAction)) return false;
      if (!object.Equals(StopConferenceAction, other.StopConferenceAction)) return false;
      if (!object.Equals(JoinConferenceAction, other.JoinConferenceAction)) return false;
      if (!object.Equals(LeaveConferenceAction, other.LeaveConferenceAction)) return false;
      if (!object.Equals(AppStartAction, other.AppStartAction)) return false;
      if (!object.Equals(AppStartAnswer, other.AppStartAnswer)) return false;
      if (!object.Equals(AppStartLogTransferAction, other.AppStartLogTransferAction)) return false;
      if (!object.Equals(AppStartLogTransferAnswer, other.AppStartLogTransferAnswer)) return false;
      if (!object.Equals(AppStopLogTransferAction, other.AppStopLogTransferAction)) return false;
      if (!object.Equals(AppTransferLogPartAction, other.AppTransferLogPartAction)) return false;
      if (!object.Equals(AppTransferLogPartAnswer, other.AppTransferLogPartAnswer)) return false;
      if (InnerCase != other.InnerCase) return false;
      // Finally compares the retained unknown fields through the static object.Equals, so two
      // envelopes whose sets are both null count as equal here.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// The hash covers the same three things Equals compares: the active sub-message, the case
    /// value and the unknown fields. Equal envelopes therefore produce equal hashes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1. For an empty envelope with no unknown fields, the result is 1 ^ 0 = 1. With
      // an Ack whose hash is h, the result is 1 ^ h ^ 1 = h, because Ack's case value is also 1.
      int hash = 1;
      // Each line tests the case before calling the getter, so GetHashCode is never called on the
      // null that inactive getters return.
      if (innerCase_ == InnerOneofCase.Ack) hash ^= Ack.GetHashCode();
      if (innerCase_ == InnerOneofCase.ObjectIdResponse) hash ^= ObjectIdResponse.GetHashCode();
      if (innerCase_ == InnerOneofCase.SipStackStartAction) hash ^= SipStackStartAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.SipStackStopAction) hash ^= SipStackStopAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.SipStackStatusQuery) hash ^= SipStackStatusQuery.GetHashCode();
      if (innerCase_ == InnerOneofCase.SipStackStatusAnswer) hash ^= SipStackStatusAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.SipStackCodecPrioAction) hash ^= SipStackCodecPrioAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CreateAccountAction) hash ^= CreateAccountAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CreateAccountAnswer) hash ^= CreateAccountAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.DeleteAccountAction) hash ^= DeleteAccountAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.SetRegistrationAction) hash ^= SetRegistrationAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.UpdateAccountPasswordAction) hash ^= UpdateAccountPasswordAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AccountRegStateChangedNotification) hash ^= AccountRegStateChangedNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioPlayerCreateAction) hash ^= AudioPlayerCreateAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioPlayerPlayAction) hash ^= AudioPlayerPlayAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioPlayerStopAction) hash ^= AudioPlayerStopAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioPlayerDisposeAction) hash ^= AudioPlayerDisposeAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioRecorderCreateAction) hash ^= AudioRecorderCreateAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioRecorderStartAction) hash ^= AudioRecorderStartAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioRecorderStopAction) hash ^= AudioRecorderStopAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioRecorderDisposeAction) hash ^= AudioRecorderDisposeAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAction) hash ^= AudioDeviceManagerCreateAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAnswer) hash ^= AudioDeviceManagerCreateAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioDeviceNotification) hash ^= AudioDeviceNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioDeviceDefaultChangedAction) hash ^= AudioDeviceDefaultChangedAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction) hash ^= AudioDeviceSetExtraPlaybackDeviceAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.IncomingCallNotification) hash ^= IncomingCallNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.EarlyCallNotification) hash ^= EarlyCallNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.ConfirmedCallNotification) hash ^= ConfirmedCallNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.TerminatedCallNotification) hash ^= TerminatedCallNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.CallMediaStateNotification) hash ^= CallMediaStateNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.HoldStateChangedNotification) hash ^= HoldStateChangedNotification.GetHashCode();
      if (innerCase_ == InnerOneofCase.MakeCallAction) hash ^= MakeCallAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.DialAction) hash ^= DialAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.HangUpAction) hash ^= HangUpAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AnswerAudioAction) hash ^= AnswerAudioAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.GetCallAction) hash ^= GetCallAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.DialDtmfAction) hash ^= DialDtmfAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.ForwardAction) hash ^= ForwardAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.MosUpdateAction) hash ^= MosUpdateAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.MosUpdateAnswer) hash ^= MosUpdateAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.CallHoldAction) hash ^= CallHoldAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CallMuteMicrophoneAction) hash ^= CallMuteMicrophoneAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CallMuteSpeakerAction) hash ^= CallMuteSpeakerAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CallMergeAction) hash ^= CallMergeAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.PlaybackLevelAction) hash ^= PlaybackLevelAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.CaptureLevelAction) hash ^= CaptureLevelAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.MuteMicrophoneAction) hash ^= MuteMicrophoneAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.StartConferenceAction) hash ^= StartConferenceAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.StopConferenceAction) hash ^= StopConferenceAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.JoinConferenceAction) hash ^= JoinConferenceAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.LeaveConferenceAction) hash ^= LeaveConferenceAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppStartAction) hash ^= AppStartAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppStartAnswer) hash ^= AppStartAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAction) hash ^= AppStartLogTransferAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAnswer) hash ^= AppStartLogTransferAnswer.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppStopLogTransferAction) hash ^= AppStopLogTransferAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAction) hash ^= AppTransferLogPartAction.GetHashCode();
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAnswer) hash ^= AppTransferLogPartAnswer.GetHashCode();
      // Mixing in the case number separates envelopes whose sub-messages hash alike. With sub-hash
      // h, case 3 gives 1 ^ h ^ 3 and case 4 gives 1 ^ h ^ 4, and these differ.
      hash ^= (int) innerCase_;
      // Unknown fields join the hash only when some have been stored; a null set leaves the hash
      // unchanged.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Produces the library's JSON diagnostic text, which names the active case's field and shows
    /// its contents. It is meant for logs and debugging, not for the wire.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Serializes to the library's coded stream. For the active case it writes the tag varint, then
    /// WriteMessage writes the sub-message's length followed by its bytes; unknown fields come
    /// after. The total matches CalculateSize, which the library's ToByteArray uses to size its
    /// buffer before calling this method.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // These are plain ifs rather than else-ifs, yet at most one of them matches, because
      // innerCase_ holds a single value.
      if (innerCase_ == InnerOneofCase.Ack) {
        // Raw tag 10 is field 1 with wire type 2, already varint-encoded, so WriteRawTag writes
        // the byte as it is without computing anything.
        output.WriteRawTag(10);
        output.WriteMessage(Ack);
      }
      if (innerCase_ == InnerOneofCase.ObjectIdResponse) {
        output.WriteRawTag(18);
        output.WriteMessage(ObjectIdResponse);
      }
      if (innerCase_ == InnerOneofCase.SipStackStartAction) {
        output.WriteRawTag(26);
        output.WriteMessage(SipStackStartAction);
      }
      if (innerCase_ == InnerOneofCase.SipStackStopAction) {
        output.WriteRawTag(34);
        output.WriteMessage(SipStackStopAction);
      }
      if (innerCase_ == InnerOneofCase.SipStackStatusQuery) {
        output.WriteRawTag(42);
        output.WriteMessage(SipStackStatusQuery);
      }
      if (innerCase_ == InnerOneofCase.SipStackStatusAnswer) {
        output.WriteRawTag(50);
        output.WriteMessage(SipStackStatusAnswer);
      }
      if (innerCase_ == InnerOneofCase.SipStackCodecPrioAction) {
        output.WriteRawTag(58);
        output.WriteMessage(SipStackCodecPrioAction);
      }
      if (innerCase_ == InnerOneofCase.CreateAccountAction) {
        output.WriteRawTag(66);
        output.WriteMessage(CreateAccountAction);
      }
      if (innerCase_ == InnerOneofCase.CreateAccountAnswer) {
        output.WriteRawTag(74);
        output.WriteMessage(CreateAccountAnswer);
      }
      if (innerCase_ == InnerOneofCase.DeleteAccountAction) {
        output.WriteRawTag(82);
        output.WriteMessage(DeleteAccountAction);
      }
      if (innerCase_ == InnerOneofCase.SetRegistrationAction) {
        output.WriteRawTag(90);
        output.WriteMessage(SetRegistrationAction);
      }
      if (innerCase_ == InnerOneofCase.UpdateAccountPasswordAction) {
        output.WriteRawTag(98);
        output.WriteMessage(UpdateAccountPasswordAction);
      }
      if (innerCase_ == InnerOneofCase.AccountRegStateChangedNotification) {
        output.WriteRawTag(106);
        output.WriteMessage(AccountRegStateChangedNotification);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerCreateAction) {
        output.WriteRawTag(114);
        output.WriteMessage(AudioPlayerCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerPlayAction) {
        output.WriteRawTag(122);
        output.WriteMessage(AudioPlayerPlayAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerStopAction) {
        // From field 16 on, the tag is two raw bytes: 130, 1 decodes as (130 − 128) + 1 × 128 =
        // 130, which is 16 × 8 + 2.
        output.WriteRawTag(130, 1);
        output.WriteMessage(AudioPlayerStopAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerDisposeAction) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(AudioPlayerDisposeAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderCreateAction) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(AudioRecorderCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderStartAction) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(AudioRecorderStartAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderStopAction) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(AudioRecorderStopAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderDisposeAction) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(AudioRecorderDisposeAction);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAction) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(AudioDeviceManagerCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceNotification) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(AudioDeviceNotification);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceDefaultChangedAction) {
        output.WriteRawTag(194, 1);
        output.WriteMessage(AudioDeviceDefaultChangedAction);
      }
      if (innerCase_ == InnerOneofCase.IncomingCallNotification) {
        output.WriteRawTag(202, 1);
        output.WriteMessage(IncomingCallNotification);
      }
      if (innerCase_ == InnerOneofCase.EarlyCallNotification) {
        output.WriteRawTag(210, 1);
        output.WriteMessage(EarlyCallNotification);
      }
      if (innerCase_ == InnerOneofCase.ConfirmedCallNotification) {
        output.WriteRawTag(218, 1);
        output.WriteMessage(ConfirmedCallNotification);
      }
      if (innerCase_ == InnerOneofCase.TerminatedCallNotification) {
        output.WriteRawTag(226, 1);
        output.WriteMessage(TerminatedCallNotification);
      }
      if (innerCase_ == InnerOneofCase.CallMediaStateNotification) {
        output.WriteRawTag(234, 1);
        output.WriteMessage(CallMediaStateNotification);
      }
      if (innerCase_ == InnerOneofCase.HoldStateChangedNotification) {
        output.WriteRawTag(242, 1);
        output.WriteMessage(HoldStateChangedNotification);
      }
      if (innerCase_ == InnerOneofCase.MakeCallAction) {
        output.WriteRawTag(250, 1);
        output.WriteMessage(MakeCallAction);
      }
      if (innerCase_ == InnerOneofCase.DialAction) {
        // Field 32: the bytes 130, 2 decode to 2 + 2 × 128 = 258 = 32 × 8 + 2. The second byte
        // counts how many 128s the tag holds.
        output.WriteRawTag(130, 2);
        output.WriteMessage(DialAction);
      }
      if (innerCase_ == InnerOneofCase.HangUpAction) {
        output.WriteRawTag(138, 2);
        output.WriteMessage(HangUpAction);
      }
      if (innerCase_ == InnerOneofCase.AnswerAudioAction) {
        output.WriteRawTag(146, 2);
        output.WriteMessage(AnswerAudioAction);
      }
      if (innerCase_ == InnerOneofCase.GetCallAction) {
        output.WriteRawTag(154, 2);
        output.WriteMessage(GetCallAction);
      }
      if (innerCase_ == InnerOneofCase.DialDtmfAction) {
        output.WriteRawTag(162, 2);
        output.WriteMessage(DialDtmfAction);
      }
      if (innerCase_ == InnerOneofCase.MosUpdateAction) {
        output.WriteRawTag(170, 2);
        output.WriteMessage(MosUpdateAction);
      }
      if (innerCase_ == InnerOneofCase.MosUpdateAnswer) {
        output.WriteRawTag(178, 2);
        output.WriteMessage(MosUpdateAnswer);
      }
      if (innerCase_ == InnerOneofCase.CallHoldAction) {
        output.WriteRawTag(186, 2);
        output.WriteMessage(CallHoldAction);
      }
      if (innerCase_ == InnerOneofCase.CallMuteMicrophoneAction) {
        output.WriteRawTag(194, 2);
        output.WriteMessage(CallMuteMicrophoneAction);
      }
      if (innerCase_ == InnerOneofCase.CallMuteSpeakerAction) {
        output.WriteRawTag(202, 2);
        output.WriteMessage(CallMuteSpeakerAction);
      }
      if (innerCase_ == InnerOneofCase.CallMergeAction) {
        output.WriteRawTag(210, 2);
        output.WriteMessage(CallMergeAction);
      }
      if (innerCase_ == InnerOneofCase.PlaybackLevelAction) {
        output.WriteRawTag(218, 2);
        output.WriteMessage(PlaybackLevelAction);
      }
      if (innerCase_ == InnerOneofCase.CaptureLevelAction) {
        output.WriteRawTag(226, 2);
        output.WriteMessage(CaptureLevelAction);
      }
      if (innerCase_ == InnerOneofCase.StartConferenceAction) {
        output.WriteRawTag(234, 2);
        output.WriteMessage(StartConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.StopConferenceAction) {
        output.WriteRawTag(242, 2);
        output.WriteMessage(StopConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.JoinConferenceAction) {
        output.WriteRawTag(250, 2);
        output.WriteMessage(JoinConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.LeaveConferenceAction) {
        // Field 48 moves the second byte to 3: the bytes 130, 3 decode to 2 + 3 × 128 = 386 = 48 ×
        // 8 + 2.
        output.WriteRawTag(130, 3);
        output.WriteMessage(LeaveConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartAction) {
        output.WriteRawTag(138, 3);
        output.WriteMessage(AppStartAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartAnswer) {
        output.WriteRawTag(146, 3);
        output.WriteMessage(AppStartAnswer);
      }
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAction) {
        output.WriteRawTag(154, 3);
        output.WriteMessage(AppStartLogTransferAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAnswer) {
        output.WriteRawTag(162, 3);
        output.WriteMessage(AppStartLogTransferAnswer);
      }
      if (innerCase_ == InnerOneofCase.AppStopLogTransferAction) {
        output.WriteRawTag(170, 3);
        output.WriteMessage(AppStopLogTransferAction);
      }
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAction) {
        output.WriteRawTag(178, 3);
        output.WriteMessage(AppTransferLogPartAction);
      }
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAnswer) {
        output.WriteRawTag(186, 3);
        output.WriteMessage(AppTransferLogPartAnswer);
      }
      // Fields 56 to 59 come last here because these blocks follow field-number order. Since only
      // one block can run, this order has no effect on the output.
      if (innerCase_ == InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction) {
        output.WriteRawTag(194, 3);
        output.WriteMessage(AudioDeviceSetExtraPlaybackDeviceAction);
      }
      // Field 57: the bytes 202, 3 decode to 74 + 3 × 128 = 458 = 57 × 8 + 2.
      if (innerCase_ == InnerOneofCase.ForwardAction) {
        output.WriteRawTag(202, 3);
        output.WriteMessage(ForwardAction);
      }
      // Field 58: the bytes 210, 3 decode to 82 + 384 = 466 = 58 × 8 + 2.
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAnswer) {
        output.WriteRawTag(210, 3);
        output.WriteMessage(AudioDeviceManagerCreateAnswer);
      }
      // Field 59: the bytes 218, 3 decode to 90 + 384 = 474 = 59 × 8 + 2.
      if (innerCase_ == InnerOneofCase.MuteMicrophoneAction) {
        output.WriteRawTag(218, 3);
        output.WriteMessage(MuteMicrophoneAction);
      }
      // Unknown fields are appended after the known case. Bytes kept from an earlier parse are
      // therefore sent again, even if the envelope's case was changed in between.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Returns the exact length WriteTo will produce: the tag bytes, plus ComputeMessageSize (which
    /// counts the sub-message's length prefix and body), plus the size of the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Starts at 0, which is also the final result for an envelope with no case and no unknown
      // fields.
      int size = 0;
      if (innerCase_ == InnerOneofCase.Ack) {
        // One tag byte for fields 1 to 15. For example, an Ack whose body encodes to 3 bytes gives
        // 1 + (1 length byte + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ack);
      }
      if (innerCase_ == InnerOneofCase.ObjectIdResponse) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ObjectIdResponse);
      }
      if (innerCase_ == InnerOneofCase.SipStackStartAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipStackStartAction);
      }
      if (innerCase_ == InnerOneofCase.SipStackStopAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipStackStopAction);
      }
      if (innerCase_ == InnerOneofCase.SipStackStatusQuery) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipStackStatusQuery);
      }
      if (innerCase_ == InnerOneofCase.SipStackStatusAnswer) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipStackStatusAnswer);
      }
      if (innerCase_ == InnerOneofCase.SipStackCodecPrioAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SipStackCodecPrioAction);
      }
      if (innerCase_ == InnerOneofCase.CreateAccountAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreateAccountAction);
      }
      if (innerCase_ == InnerOneofCase.CreateAccountAnswer) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreateAccountAnswer);
      }
      if (innerCase_ == InnerOneofCase.DeleteAccountAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DeleteAccountAction);
      }
      if (innerCase_ == InnerOneofCase.SetRegistrationAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetRegistrationAction);
      }
      if (innerCase_ == InnerOneofCase.UpdateAccountPasswordAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateAccountPasswordAction);
      }
      if (innerCase_ == InnerOneofCase.AccountRegStateChangedNotification) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AccountRegStateChangedNotification);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerCreateAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioPlayerCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerPlayAction) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioPlayerPlayAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerStopAction) {
        // Two tag bytes from field 16 on, matching the two raw bytes WriteTo sends. If a field
        // here were renumbered below 16, this 2 would have to become 1 to keep the size exact.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioPlayerStopAction);
      }
      if (innerCase_ == InnerOneofCase.AudioPlayerDisposeAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioPlayerDisposeAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderCreateAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioRecorderCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderStartAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioRecorderStartAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderStopAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioRecorderStopAction);
      }
      if (innerCase_ == InnerOneofCase.AudioRecorderDisposeAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioRecorderDisposeAction);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceManagerCreateAction);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAnswer) {
        // Field 58's tag 466 also needs two bytes, so this block adds 2 even though it sits
        // between fields 22 and 23.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceManagerCreateAnswer);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceNotification);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceDefaultChangedAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceDefaultChangedAction);
      }
      if (innerCase_ == InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceSetExtraPlaybackDeviceAction);
      }
      if (innerCase_ == InnerOneofCase.IncomingCallNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(IncomingCallNotification);
      }
      if (innerCase_ == InnerOneofCase.EarlyCallNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(EarlyCallNotification);
      }
      if (innerCase_ == InnerOneofCase.ConfirmedCallNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ConfirmedCallNotification);
      }
      if (innerCase_ == InnerOneofCase.TerminatedCallNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TerminatedCallNotification);
      }
      if (innerCase_ == InnerOneofCase.CallMediaStateNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CallMediaStateNotification);
      }
      if (innerCase_ == InnerOneofCase.HoldStateChangedNotification) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HoldStateChangedNotification);
      }
      if (innerCase_ == InnerOneofCase.MakeCallAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MakeCallAction);
      }
      if (innerCase_ == InnerOneofCase.DialAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DialAction);
      }
      if (innerCase_ == InnerOneofCase.HangUpAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HangUpAction);
      }
      if (innerCase_ == InnerOneofCase.AnswerAudioAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AnswerAudioAction);
      }
      if (innerCase_ == InnerOneofCase.GetCallAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(GetCallAction);
      }
      if (innerCase_ == InnerOneofCase.DialDtmfAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DialDtmfAction);
      }
      if (innerCase_ == InnerOneofCase.ForwardAction) {
        // Field 57 (tag 458) takes two tag bytes as well; any error in this constant would make
        // the computed size disagree with what WriteTo emits.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ForwardAction);
      }
      if (innerCase_ == InnerOneofCase.MosUpdateAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MosUpdateAction);
      }
      if (innerCase_ == InnerOneofCase.MosUpdateAnswer) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MosUpdateAnswer);
      }
      if (innerCase_ == InnerOneofCase.CallHoldAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CallHoldAction);
      }
      if (innerCase_ == InnerOneofCase.CallMuteMicrophoneAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CallMuteMicrophoneAction);
      }
      if (innerCase_ == InnerOneofCase.CallMuteSpeakerAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CallMuteSpeakerAction);
      }
      if (innerCase_ == InnerOneofCase.CallMergeAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CallMergeAction);
      }
      if (innerCase_ == InnerOneofCase.PlaybackLevelAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlaybackLevelAction);
      }
      if (innerCase_ == InnerOneofCase.CaptureLevelAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CaptureLevelAction);
      }
      if (innerCase_ == InnerOneofCase.MuteMicrophoneAction) {
        // Field 59 (tag 474) is the largest tag here and still fits in two varint bytes.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MuteMicrophoneAction);
      }
      if (innerCase_ == InnerOneofCase.StartConferenceAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StartConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.StopConferenceAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StopConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.JoinConferenceAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(JoinConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.LeaveConferenceAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LeaveConferenceAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppStartAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartAnswer) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppStartAnswer);
      }
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppStartLogTransferAction);
      }
      if (innerCase_ == InnerOneofCase.AppStartLogTransferAnswer) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppStartLogTransferAnswer);
      }
      if (innerCase_ == InnerOneofCase.AppStopLogTransferAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppStopLogTransferAction);
      }
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppTransferLogPartAction);
      }
      if (innerCase_ == InnerOneofCase.AppTransferLogPartAnswer) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AppTransferLogPartAnswer);
      }
      // The unknown fields' size is added only when a set exists, mirroring the null check in
      // WriteTo.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges another envelope into this one. If the other envelope has a case, this one ends up
    /// with that case, either by merging into its own sub-message of the same type or by starting
    /// from an empty one. Unknown fields from both sides are combined.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(CitrixMessage other) {
      // A null source is ignored rather than thrown on, and this envelope stays unchanged.
      if (other == null) {
        return;
      }
      // When the other envelope holds None, no branch runs, so this envelope keeps its current
      // case and only the unknown fields are merged.
      switch (other.InnerCase) {
        case InnerOneofCase.Ack:
          // The getter is null both when nothing is set and when a different case is set. Either
          // way a fresh Ack replaces inner_, so a different active sub-message is dropped, not
          // merged.
          if (Ack == null) {
            Ack = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.Ack();
          }
          // Merging into the existing instance mutates it in place, so other references to this
          // Ack see the change. The source's Ack is passed to MergeFrom, not assigned into this
          // envelope.
          Ack.MergeFrom(other.Ack);
          break;
        case InnerOneofCase.ObjectIdResponse:
          // Same pattern for field 2: a null getter means ObjectIdResponse is not the current
          // case, so the envelope switches to a new empty ObjectIdResponse before merging.
          if (ObjectIdResponse == null) {
            ObjectIdResponse = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ObjectIdResponse();
          }
          ObjectIdResponse.MergeFrom(other.ObjectIdResponse);
          break;
        case InnerOneofCase.SipStackStartAction:
          if (SipStackStartAction == null) {
            SipStackStartAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStartAction();
          }
          SipStackStartAction.MergeFrom(other.SipStackStartAction);
          break;
        case InnerOneofCase.SipStackStopAction:
          if (SipStackStopAction == null) {
            SipStackStopAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStopAction();
          }
          SipStackStopAction.MergeFrom(other.SipStackStopAction);
          break;
        case InnerOneofCase.SipStackStatusQuery:
          if (SipStackStatusQuery == null) {
            SipStackStatusQuery = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusQuery();
          }
          SipStackStatusQuery.MergeFrom(other.SipStackStatusQuery);
          break;
        case InnerOneofCase.SipStackStatusAnswer:
          if (SipStackStatusAnswer == null) {
            SipStackStatusAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusAnswer();
          }
          SipStackStatusAnswer.MergeFrom(other.SipStackStatusAnswer);
          break;
        case InnerOneofCase.SipStackCodecPrioAction:
          if (SipStackCodecPrioAction == null) {
            SipStackCodecPrioAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackCodecPrioAction();
          }
          SipStackCodecPrioAction.MergeFrom(other.SipStackCodecPrioAction);
          break;
        case InnerOneofCase.CreateAccountAction:
          if (CreateAccountAction == null) {
            CreateAccountAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAction();
          }
          CreateAccountAction.MergeFrom(other.CreateAccountAction);
          break;
        case InnerOneofCase.CreateAccountAnswer:
          if (CreateAccountAnswer == null) {
            CreateAccountAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAnswer();
          }
          CreateAccountAnswer.MergeFrom(other.CreateAccountAnswer);
          break;
        case InnerOneofCase.DeleteAccountAction:
          if (DeleteAccountAction == null) {
            DeleteAccountAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DeleteAccountAction();
          }
          DeleteAccountAction.MergeFrom(other.DeleteAccountAction);
          break;
        case InnerOneofCase.SetRegistrationAction:
          if (SetRegistrationAction == null) {
            SetRegistrationAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SetRegistrationAction();
          }
          SetRegistrationAction.MergeFrom(other.SetRegistrationAction);
          break;
        case InnerOneofCase.UpdateAccountPasswordAction:
          if (UpdateAccountPasswordAction == null) {
            UpdateAccountPasswordAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.UpdateAccountPasswordAction();
          }
          UpdateAccountPasswordAction.MergeFrom(other.UpdateAccountPasswordAction);
          break;
        case InnerOneofCase.AccountRegStateChangedNotification:
          if (AccountRegStateChangedNotification == null) {
            AccountRegStateChangedNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AccountRegStateChangedNotification();
          }
          AccountRegStateChangedNotification.MergeFrom(other.AccountRegStateChangedNotification);
          break;
        case InnerOneofCase.AudioPlayerCreateAction:
          if (AudioPlayerCreateAction == null) {
            AudioPlayerCreateAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerCreateAction();
          }
          AudioPlayerCreateAction.MergeFrom(other.AudioPlayerCreateAction);
          break;
        case InnerOneofCase.AudioPlayerPlayAction:
          if (AudioPlayerPlayAction == null) {
            AudioPlayerPlayAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerPlayAction();
          }
          AudioPlayerPlayAction.MergeFrom(other.AudioPlayerPlayAction);
          break;
        case InnerOneofCase.AudioPlayerStopAction:
          if (AudioPlayerStopAction == null) {
            AudioPlayerStopAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerStopAction();
          }
          AudioPlayerStopAction.MergeFrom(other.AudioPlayerStopAction);
          break;
        case InnerOneofCase.AudioPlayerDisposeAction:
          if (AudioPlayerDisposeAction == null) {
            AudioPlayerDisposeAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerDisposeAction();
          }
          AudioPlayerDisposeAction.MergeFrom(other.AudioPlayerDisposeAction);
          break;
        case InnerOneofCase.AudioRecorderCreateAction:
          if (AudioRecorderCreateAction == null) {
            AudioRecorderCreateAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderCreateAction();
          }
          AudioRecorderCreateAction.MergeFrom(other.AudioRecorderCreateAction);
          break;
        case InnerOneofCase.AudioRecorderStartAction:
          if (AudioRecorderStartAction == null) {
            AudioRecorderStartAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStartAction();
          }
          AudioRecorderStartAction.MergeFrom(other.AudioRecorderStartAction);
          break;
        case InnerOneofCase.AudioRecorderStopAction:
          if (AudioRecorderStopAction == null) {
            AudioRecorderStopAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStopAction();
          }
          AudioRecorderStopAction.MergeFrom(other.AudioRecorderStopAction);
          break;
        case InnerOneofCase.AudioRecorderDisposeAction:
          if (AudioRecorderDisposeAction == null) {
            AudioRecorderDisposeAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderDisposeAction();
          }
          AudioRecorderDisposeAction.MergeFrom(other.AudioRecorderDisposeAction);
          break;
        case InnerOneofCase.AudioDeviceManagerCreateAction:
          if (AudioDeviceManagerCreateAction == null) {
            AudioDeviceManagerCreateAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAction();
          }
          AudioDeviceManagerCreateAction.MergeFrom(other.AudioDeviceManagerCreateAction);
          break;
        case InnerOneofCase.AudioDeviceManagerCreateAnswer:
          // Field 58 follows the same steps. Its place among the cases has no effect, because the
          // switch matches by value.
          if (AudioDeviceManagerCreateAnswer == null) {
            AudioDeviceManagerCreateAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAnswer();
          }
          AudioDeviceManagerCreateAnswer.MergeFrom(other.AudioDeviceManagerCreateAnswer);
          break;
        case InnerOneofCase.AudioDeviceNotification:
          if (AudioDeviceNotification == null) {
            AudioDeviceNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceNotification();
          }
          AudioDeviceNotification.MergeFrom(other.AudioDeviceNotification);
          break;
        case InnerOneofCase.AudioDeviceDefaultChangedAction:
          if (AudioDeviceDefaultChangedAction == null) {
            AudioDeviceDefaultChangedAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceDefaultChangedAction();
          }
          AudioDeviceDefaultChangedAction.MergeFrom(other.AudioDeviceDefaultChangedAction);
          break;
        case InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction:
          if (AudioDeviceSetExtraPlaybackDeviceAction == null) {
            AudioDeviceSetExtraPlaybackDeviceAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceSetExtraPlaybackDeviceAction();
          }
          AudioDeviceSetExtraPlaybackDeviceAction.MergeFrom(other.AudioDeviceSetExtraPlaybackDeviceAction);
          break;
        case InnerOneofCase.IncomingCallNotification:
          if (IncomingCallNotification == null) {
            IncomingCallNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.IncomingCallNotification();
          }
          IncomingCallNotification.MergeFrom(other.IncomingCallNotification);
          break;
        case InnerOneofCase.EarlyCallNotification:
          if (EarlyCallNotification == null) {
            EarlyCallNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.EarlyCallNotification();
          }
          EarlyCallNotification.MergeFrom(other.EarlyCallNotification);
          break;
        case InnerOneofCase.ConfirmedCallNotification:
          if (ConfirmedCallNotification == null) {
            ConfirmedCallNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ConfirmedCallNotification();
          }
          ConfirmedCallNotification.MergeFrom(other.ConfirmedCallNotification);
          break;
        case InnerOneofCase.TerminatedCallNotification:
          if (TerminatedCallNotification == null) {
            TerminatedCallNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.TerminatedCallNotification();
          }
          TerminatedCallNotification.MergeFrom(other.TerminatedCallNotification);
          break;
        case InnerOneofCase.CallMediaStateNotification:
          if (CallMediaStateNotification == null) {
            CallMediaStateNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMediaStateNotification();
          }
          CallMediaStateNotification.MergeFrom(other.CallMediaStateNotification);
          break;
        case InnerOneofCase.HoldStateChangedNotification:
          if (HoldStateChangedNotification == null) {
            HoldStateChangedNotification = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HoldStateChangedNotification();
          }
          HoldStateChangedNotification.MergeFrom(other.HoldStateChangedNotification);
          break;
        case InnerOneofCase.MakeCallAction:
          if (MakeCallAction == null) {
            MakeCallAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MakeCallAction();
          }
          MakeCallAction.MergeFrom(other.MakeCallAction);
          break;
        case InnerOneofCase.DialAction:
          if (DialAction == null) {
            DialAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialAction();
          }
          DialAction.MergeFrom(other.DialAction);
          break;
        case InnerOneofCase.HangUpAction:
          if (HangUpAction == null) {
            HangUpAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HangUpAction();
          }
          HangUpAction.MergeFrom(other.HangUpAction);
          break;
        case InnerOneofCase.AnswerAudioAction:
          if (AnswerAudioAction == null) {
            AnswerAudioAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AnswerAudioAction();
          }
          AnswerAudioAction.MergeFrom(other.AnswerAudioAction);
          break;
        case InnerOneofCase.GetCallAction:
          if (GetCallAction == null) {
            GetCallAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.GetCallAction();
          }
          GetCallAction.MergeFrom(other.GetCallAction);
          break;
        case InnerOneofCase.DialDtmfAction:
          if (DialDtmfAction == null) {
            DialDtmfAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialDtmfAction();
          }
          DialDtmfAction.MergeFrom(other.DialDtmfAction);
          break;
        case InnerOneofCase.ForwardAction:
          if (ForwardAction == null) {
            ForwardAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ForwardAction();
          }
          ForwardAction.MergeFrom(other.ForwardAction);
          break;
        case InnerOneofCase.MosUpdateAction:
          if (MosUpdateAction == null) {
            MosUpdateAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAction();
          }
          MosUpdateAction.MergeFrom(other.MosUpdateAction);
          break;
        case InnerOneofCase.MosUpdateAnswer:
          if (MosUpdateAnswer == null) {
            MosUpdateAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAnswer();
          }
          MosUpdateAnswer.MergeFrom(other.MosUpdateAnswer);
          break;
        case InnerOneofCase.CallHoldAction:
          if (CallHoldAction == null) {
            CallHoldAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallHoldAction();
          }
          CallHoldAction.MergeFrom(other.CallHoldAction);
          break;
        case InnerOneofCase.CallMuteMicrophoneAction:
          if (CallMuteMicrophoneAction == null) {
            CallMuteMicrophoneAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteMicrophoneAction();
          }
          CallMuteMicrophoneAction.MergeFrom(other.CallMuteMicrophoneAction);
          break;
        case InnerOneofCase.CallMuteSpeakerAction:
          if (CallMuteSpeakerAction == null) {
            CallMuteSpeakerAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteSpeakerAction();
          }
          CallMuteSpeakerAction.MergeFrom(other.CallMuteSpeakerAction);
          break;
        case InnerOneofCase.CallMergeAction:
          if (CallMergeAction == null) {
            CallMergeAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMergeAction();
          }
          CallMergeAction.MergeFrom(other.CallMergeAction);
          break;
        case InnerOneofCase.PlaybackLevelAction:
          if (PlaybackLevelAction == null) {
            PlaybackLevelAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.PlaybackLevelAction();
          }
          PlaybackLevelAction.MergeFrom(other.PlaybackLevelAction);
          break;
        case InnerOneofCase.CaptureLevelAction:
          if (CaptureLevelAction == null) {
            CaptureLevelAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CaptureLevelAction();
          }
          CaptureLevelAction.MergeFrom(other.CaptureLevelAction);
          break;
        case InnerOneofCase.MuteMicrophoneAction:
          // For field 59, an envelope holding CallMuteMicrophoneAction (field 40) gets a fresh
          // MuteMicrophoneAction here; the two types are never merged into each other.
          if (MuteMicrophoneAction == null) {
            MuteMicrophoneAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MuteMicrophoneAction();
          }
          MuteMicrophoneAction.MergeFrom(other.MuteMicrophoneAction);
          break;
        case InnerOneofCase.StartConferenceAction:
          if (StartConferenceAction == null) {
            StartConferenceAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StartConferenceAction();
          }
          StartConferenceAction.MergeFrom(other.StartConferenceAction);
          break;
        case InnerOneofCase.StopConferenceAction:
          if (StopConferenceAction == null) {
            StopConferenceAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StopConferenceAction();
          }
          StopConferenceAction.MergeFrom(other.StopConferenceAction);
          break;
        case InnerOneofCase.JoinConferenceAction:
          if (JoinConferenceAction == null) {
            JoinConferenceAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.JoinConferenceAction();
          }
          JoinConferenceAction.MergeFrom(other.JoinConferenceAction);
          break;
        case InnerOneofCase.LeaveConferenceAction:
          if (LeaveConferenceAction == null) {
            LeaveConferenceAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.LeaveConferenceAction();
          }
          LeaveConferenceAction.MergeFrom(other.LeaveConferenceAction);
          break;
        case InnerOneofCase.AppStartAction:
          if (AppStartAction == null) {
            AppStartAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAction();
          }
          AppStartAction.MergeFrom(other.AppStartAction);
          break;
        case InnerOneofCase.AppStartAnswer:
          if (AppStartAnswer == null) {
            AppStartAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAnswer();
          }
          AppStartAnswer.MergeFrom(other.AppStartAnswer);
          break;
        case InnerOneofCase.AppStartLogTransferAction:
          if (AppStartLogTransferAction == null) {
            AppStartLogTransferAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAction();
          }
          AppStartLogTransferAction.MergeFrom(other.AppStartLogTransferAction);
          break;
        case InnerOneofCase.AppStartLogTransferAnswer:
          if (AppStartLogTransferAnswer == null) {
            AppStartLogTransferAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAnswer();
          }
          AppStartLogTransferAnswer.MergeFrom(other.AppStartLogTransferAnswer);
          break;
        case InnerOneofCase.AppStopLogTransferAction:
          if (AppStopLogTransferAction == null) {
            AppStopLogTransferAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStopLogTransferAction();
          }
          AppStopLogTransferAction.MergeFrom(other.AppStopLogTransferAction);
          break;
        case InnerOneofCase.AppTransferLogPartAction:
          if (AppTransferLogPartAction == null) {
            AppTransferLogPartAction = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAction();
          }
          AppTransferLogPartAction.MergeFrom(other.AppTransferLogPartAction);
          break;
        case InnerOneofCase.AppTransferLogPartAnswer:
          if (AppTransferLogPartAnswer == null) {
            AppTransferLogPartAnswer = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAnswer();
          }
          AppTransferLogPartAnswer.MergeFrom(other.AppTransferLogPartAnswer);
          break;
      }

      // Combines the unknown fields of both envelopes, so merging keeps bytes that this code
      // cannot interpret from either side.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses wire data into this envelope. Each tag is read and dispatched on its whole decoded
    /// value: recognised tags load a sub-message and set the case, and everything else goes to the
    /// unknown-field set. Because existing state is built on rather than reset, calling this on a
    /// non-empty envelope merges the data into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message.
      // Field numbers start at 1, so a real tag is never 0, and 0 can serve as the stop signal.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Unrecognised tags, including a known field number sent with another wire type, are
          // read and stored rather than skipped, so they survive a later WriteTo.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Tag 10 is field 1 with wire type 2.
          case 10: {
            // A fresh sub-message is built for every occurrence of the tag, whatever case is
            // currently active.
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.Ack subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.Ack();
            // If Ack is already the active case, the new instance is first seeded with its
            // contents, so a repeated field 1 merges rather than overwrites. If another case is
            // active, that case is not copied and is replaced below.
            if (innerCase_ == InnerOneofCase.Ack) {
              subBuilder.MergeFrom(Ack);
            }
            // ReadMessage reads the length prefix and then parses exactly that many bytes into
            // subBuilder through the sub-message's own merge logic.
            input.ReadMessage(subBuilder);
            // Assigning through the setter swaps in the new instance and sets the case. An object
            // obtained earlier from the Ack getter is therefore no longer the one held here.
            Ack = subBuilder;
            break;
          }
          // 18 is field 2 (2 × 8 + 2). The same build, seed, read and assign steps repeat for
          // every case below.
          case 18: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ObjectIdResponse subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ObjectIdResponse();
            if (innerCase_ == InnerOneofCase.ObjectIdResponse) {
              subBuilder.MergeFrom(ObjectIdResponse);
            }
            input.ReadMessage(subBuilder);
            ObjectIdResponse = subBuilder;
            break;
          }
          case 26: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStartAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStartAction();
            if (innerCase_ == InnerOneofCase.SipStackStartAction) {
              subBuilder.MergeFrom(SipStackStartAction);
            }
            input.ReadMessage(subBuilder);
            SipStackStartAction = subBuilder;
            break;
          }
          case 34: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStopAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStopAction();
            if (innerCase_ == InnerOneofCase.SipStackStopAction) {
              subBuilder.MergeFrom(SipStackStopAction);
            }
            input.ReadMessage(subBuilder);
            SipStackStopAction = subBuilder;
            break;
          }
          case 42: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusQuery subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusQuery();
            if (innerCase_ == InnerOneofCase.SipStackStatusQuery) {
              subBuilder.MergeFrom(SipStackStatusQuery);
            }
            input.ReadMessage(subBuilder);
            SipStackStatusQuery = subBuilder;
            break;
          }
          case 50: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackStatusAnswer();
            if (innerCase_ == InnerOneofCase.SipStackStatusAnswer) {
              subBuilder.MergeFrom(SipStackStatusAnswer);
            }
            input.ReadMessage(subBuilder);
            SipStackStatusAnswer = subBuilder;
            break;
          }
          case 58: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackCodecPrioAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SipStackCodecPrioAction();
            if (innerCase_ == InnerOneofCase.SipStackCodecPrioAction) {
              subBuilder.MergeFrom(SipStackCodecPrioAction);
            }
            input.ReadMessage(subBuilder);
            SipStackCodecPrioAction = subBuilder;
            break;
          }
          case 66: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAction();
            if (innerCase_ == InnerOneofCase.CreateAccountAction) {
              subBuilder.MergeFrom(CreateAccountAction);
            }
            input.ReadMessage(subBuilder);
            CreateAccountAction = subBuilder;
            break;
          }
          case 74: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CreateAccountAnswer();
            if (innerCase_ == InnerOneofCase.CreateAccountAnswer) {
              subBuilder.MergeFrom(CreateAccountAnswer);
            }
            input.ReadMessage(subBuilder);
            CreateAccountAnswer = subBuilder;
            break;
          }
          case 82: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DeleteAccountAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DeleteAccountAction();
            if (innerCase_ == InnerOneofCase.DeleteAccountAction) {
              subBuilder.MergeFrom(DeleteAccountAction);
            }
            input.ReadMessage(subBuilder);
            DeleteAccountAction = subBuilder;
            break;
          }
          case 90: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SetRegistrationAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.SetRegistrationAction();
            if (innerCase_ == InnerOneofCase.SetRegistrationAction) {
              subBuilder.MergeFrom(SetRegistrationAction);
            }
            input.ReadMessage(subBuilder);
            SetRegistrationAction = subBuilder;
            break;
          }
          case 98: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.UpdateAccountPasswordAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.UpdateAccountPasswordAction();
            if (innerCase_ == InnerOneofCase.UpdateAccountPasswordAction) {
              subBuilder.MergeFrom(UpdateAccountPasswordAction);
            }
            input.ReadMessage(subBuilder);
            UpdateAccountPasswordAction = subBuilder;
            break;
          }
          case 106: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AccountRegStateChangedNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AccountRegStateChangedNotification();
            if (innerCase_ == InnerOneofCase.AccountRegStateChangedNotification) {
              subBuilder.MergeFrom(AccountRegStateChangedNotification);
            }
            input.ReadMessage(subBuilder);
            AccountRegStateChangedNotification = subBuilder;
            break;
          }
          case 114: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerCreateAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerCreateAction();
            if (innerCase_ == InnerOneofCase.AudioPlayerCreateAction) {
              subBuilder.MergeFrom(AudioPlayerCreateAction);
            }
            input.ReadMessage(subBuilder);
            AudioPlayerCreateAction = subBuilder;
            break;
          }
          case 122: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerPlayAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerPlayAction();
            if (innerCase_ == InnerOneofCase.AudioPlayerPlayAction) {
              subBuilder.MergeFrom(AudioPlayerPlayAction);
            }
            input.ReadMessage(subBuilder);
            AudioPlayerPlayAction = subBuilder;
            break;
          }
          // Case labels are decoded tag values: 130 is field 16 (16 × 8 + 2), whose wire bytes are
          // 130, 1.
          case 130: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerStopAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerStopAction();
            if (innerCase_ == InnerOneofCase.AudioPlayerStopAction) {
              subBuilder.MergeFrom(AudioPlayerStopAction);
            }
            input.ReadMessage(subBuilder);
            AudioPlayerStopAction = subBuilder;
            break;
          }
          case 138: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerDisposeAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioPlayerDisposeAction();
            if (innerCase_ == InnerOneofCase.AudioPlayerDisposeAction) {
              subBuilder.MergeFrom(AudioPlayerDisposeAction);
            }
            input.ReadMessage(subBuilder);
            AudioPlayerDisposeAction = subBuilder;
            break;
          }
          case 146: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderCreateAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderCreateAction();
            if (innerCase_ == InnerOneofCase.AudioRecorderCreateAction) {
              subBuilder.MergeFrom(AudioRecorderCreateAction);
            }
            input.ReadMessage(subBuilder);
            AudioRecorderCreateAction = subBuilder;
            break;
          }
          case 154: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStartAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStartAction();
            if (innerCase_ == InnerOneofCase.AudioRecorderStartAction) {
              subBuilder.MergeFrom(AudioRecorderStartAction);
            }
            input.ReadMessage(subBuilder);
            AudioRecorderStartAction = subBuilder;
            break;
          }
          case 162: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStopAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderStopAction();
            if (innerCase_ == InnerOneofCase.AudioRecorderStopAction) {
              subBuilder.MergeFrom(AudioRecorderStopAction);
            }
            input.ReadMessage(subBuilder);
            AudioRecorderStopAction = subBuilder;
            break;
          }
          case 170: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderDisposeAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioRecorderDisposeAction();
            if (innerCase_ == InnerOneofCase.AudioRecorderDisposeAction) {
              subBuilder.MergeFrom(AudioRecorderDisposeAction);
            }
            input.ReadMessage(subBuilder);
            AudioRecorderDisposeAction = subBuilder;
            break;
          }
          case 178: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAction();
            if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAction) {
              subBuilder.MergeFrom(AudioDeviceManagerCreateAction);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceManagerCreateAction = subBuilder;
            break;
          }
          case 186: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceNotification();
            if (innerCase_ == InnerOneofCase.AudioDeviceNotification) {
              subBuilder.MergeFrom(AudioDeviceNotification);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceNotification = subBuilder;
            break;
          }
          case 194: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceDefaultChangedAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceDefaultChangedAction();
            if (innerCase_ == InnerOneofCase.AudioDeviceDefaultChangedAction) {
              subBuilder.MergeFrom(AudioDeviceDefaultChangedAction);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceDefaultChangedAction = subBuilder;
            break;
          }
          // 202 is field 25. ReadTag has already combined its wire bytes 202, 1 into this single
          // number.
          case 202: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.IncomingCallNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.IncomingCallNotification();
            if (innerCase_ == InnerOneofCase.IncomingCallNotification) {
              subBuilder.MergeFrom(IncomingCallNotification);
            }
            input.ReadMessage(subBuilder);
            IncomingCallNotification = subBuilder;
            break;
          }
          case 210: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.EarlyCallNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.EarlyCallNotification();
            if (innerCase_ == InnerOneofCase.EarlyCallNotification) {
              subBuilder.MergeFrom(EarlyCallNotification);
            }
            input.ReadMessage(subBuilder);
            EarlyCallNotification = subBuilder;
            break;
          }
          case 218: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ConfirmedCallNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ConfirmedCallNotification();
            if (innerCase_ == InnerOneofCase.ConfirmedCallNotification) {
              subBuilder.MergeFrom(ConfirmedCallNotification);
            }
            input.ReadMessage(subBuilder);
            ConfirmedCallNotification = subBuilder;
            break;
          }
          case 226: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.TerminatedCallNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.TerminatedCallNotification();
            if (innerCase_ == InnerOneofCase.TerminatedCallNotification) {
              subBuilder.MergeFrom(TerminatedCallNotification);
            }
            input.ReadMessage(subBuilder);
            TerminatedCallNotification = subBuilder;
            break;
          }
          case 234: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMediaStateNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMediaStateNotification();
            if (innerCase_ == InnerOneofCase.CallMediaStateNotification) {
              subBuilder.MergeFrom(CallMediaStateNotification);
            }
            input.ReadMessage(subBuilder);
            CallMediaStateNotification = subBuilder;
            break;
          }
          case 242: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HoldStateChangedNotification subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HoldStateChangedNotification();
            if (innerCase_ == InnerOneofCase.HoldStateChangedNotification) {
              subBuilder.MergeFrom(HoldStateChangedNotification);
            }
            input.ReadMessage(subBuilder);
            HoldStateChangedNotification = subBuilder;
            break;
          }
          case 250: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MakeCallAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MakeCallAction();
            if (innerCase_ == InnerOneofCase.MakeCallAction) {
              subBuilder.MergeFrom(MakeCallAction);
            }
            input.ReadMessage(subBuilder);
            MakeCallAction = subBuilder;
            break;
          }
          // 258 is field 32; ReadTag has already combined the bytes 130, 2 into this single
          // number.
          case 258: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialAction();
            if (innerCase_ == InnerOneofCase.DialAction) {
              subBuilder.MergeFrom(DialAction);
            }
            input.ReadMessage(subBuilder);
            DialAction = subBuilder;
            break;
          }
          case 266: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HangUpAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.HangUpAction();
            if (innerCase_ == InnerOneofCase.HangUpAction) {
              subBuilder.MergeFrom(HangUpAction);
            }
            input.ReadMessage(subBuilder);
            HangUpAction = subBuilder;
            break;
          }
          case 274: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AnswerAudioAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AnswerAudioAction();
            if (innerCase_ == InnerOneofCase.AnswerAudioAction) {
              subBuilder.MergeFrom(AnswerAudioAction);
            }
            input.ReadMessage(subBuilder);
            AnswerAudioAction = subBuilder;
            break;
          }
          case 282: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.GetCallAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.GetCallAction();
            if (innerCase_ == InnerOneofCase.GetCallAction) {
              subBuilder.MergeFrom(GetCallAction);
            }
            input.ReadMessage(subBuilder);
            GetCallAction = subBuilder;
            break;
          }
          case 290: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialDtmfAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.DialDtmfAction();
            if (innerCase_ == InnerOneofCase.DialDtmfAction) {
              subBuilder.MergeFrom(DialDtmfAction);
            }
            input.ReadMessage(subBuilder);
            DialDtmfAction = subBuilder;
            break;
          }
          case 298: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAction();
            if (innerCase_ == InnerOneofCase.MosUpdateAction) {
              subBuilder.MergeFrom(MosUpdateAction);
            }
            input.ReadMessage(subBuilder);
            MosUpdateAction = subBuilder;
            break;
          }
          case 306: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MosUpdateAnswer();
            if (innerCase_ == InnerOneofCase.MosUpdateAnswer) {
              subBuilder.MergeFrom(MosUpdateAnswer);
            }
            input.ReadMessage(subBuilder);
            MosUpdateAnswer = subBuilder;
            break;
          }
          case 314: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallHoldAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallHoldAction();
            if (innerCase_ == InnerOneofCase.CallHoldAction) {
              subBuilder.MergeFrom(CallHoldAction);
            }
            input.ReadMessage(subBuilder);
            CallHoldAction = subBuilder;
            break;
          }
          case 322: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteMicrophoneAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteMicrophoneAction();
            if (innerCase_ == InnerOneofCase.CallMuteMicrophoneAction) {
              subBuilder.MergeFrom(CallMuteMicrophoneAction);
            }
            input.ReadMessage(subBuilder);
            CallMuteMicrophoneAction = subBuilder;
            break;
          }
          case 330: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteSpeakerAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMuteSpeakerAction();
            if (innerCase_ == InnerOneofCase.CallMuteSpeakerAction) {
              subBuilder.MergeFrom(CallMuteSpeakerAction);
            }
            input.ReadMessage(subBuilder);
            CallMuteSpeakerAction = subBuilder;
            break;
          }
          case 338: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMergeAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CallMergeAction();
            if (innerCase_ == InnerOneofCase.CallMergeAction) {
              subBuilder.MergeFrom(CallMergeAction);
            }
            input.ReadMessage(subBuilder);
            CallMergeAction = subBuilder;
            break;
          }
          case 346: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.PlaybackLevelAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.PlaybackLevelAction();
            if (innerCase_ == InnerOneofCase.PlaybackLevelAction) {
              subBuilder.MergeFrom(PlaybackLevelAction);
            }
            input.ReadMessage(subBuilder);
            PlaybackLevelAction = subBuilder;
            break;
          }
          case 354: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CaptureLevelAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CaptureLevelAction();
            if (innerCase_ == InnerOneofCase.CaptureLevelAction) {
              subBuilder.MergeFrom(CaptureLevelAction);
            }
            input.ReadMessage(subBuilder);
            CaptureLevelAction = subBuilder;
            break;
          }
          case 362: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StartConferenceAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StartConferenceAction();
            if (innerCase_ == InnerOneofCase.StartConferenceAction) {
              subBuilder.MergeFrom(StartConferenceAction);
            }
            input.ReadMessage(subBuilder);
            StartConferenceAction = subBuilder;
            break;
          }
          case 370: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StopConferenceAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.StopConferenceAction();
            if (innerCase_ == InnerOneofCase.StopConferenceAction) {
              subBuilder.MergeFrom(StopConferenceAction);
            }
            input.ReadMessage(subBuilder);
            StopConferenceAction = subBuilder;
            break;
          }
          case 378: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.JoinConferenceAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.JoinConferenceAction();
            if (innerCase_ == InnerOneofCase.JoinConferenceAction) {
              subBuilder.MergeFrom(JoinConferenceAction);
            }
            input.ReadMessage(subBuilder);
            JoinConferenceAction = subBuilder;
            break;
          }
          // 386 is field 48, sent as the bytes 130, 3.
          case 386: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.LeaveConferenceAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.LeaveConferenceAction();
            if (innerCase_ == InnerOneofCase.LeaveConferenceAction) {
              subBuilder.MergeFrom(LeaveConferenceAction);
            }
            input.ReadMessage(subBuilder);
            LeaveConferenceAction = subBuilder;
            break;
          }
          case 394: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAction();
            if (innerCase_ == InnerOneofCase.AppStartAction) {
              subBuilder.MergeFrom(AppStartAction);
            }
            input.ReadMessage(subBuilder);
            AppStartAction = subBuilder;
            break;
          }
          case 402: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartAnswer();
            if (innerCase_ == InnerOneofCase.AppStartAnswer) {
              subBuilder.MergeFrom(AppStartAnswer);
            }
            input.ReadMessage(subBuilder);
            AppStartAnswer = subBuilder;
            break;
          }
          case 410: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAction();
            if (innerCase_ == InnerOneofCase.AppStartLogTransferAction) {
              subBuilder.MergeFrom(AppStartLogTransferAction);
            }
            input.ReadMessage(subBuilder);
            AppStartLogTransferAction = subBuilder;
            break;
          }
          case 418: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStartLogTransferAnswer();
            if (innerCase_ == InnerOneofCase.AppStartLogTransferAnswer) {
              subBuilder.MergeFrom(AppStartLogTransferAnswer);
            }
            input.ReadMessage(subBuilder);
            AppStartLogTransferAnswer = subBuilder;
            break;
          }
          case 426: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStopLogTransferAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppStopLogTransferAction();
            if (innerCase_ == InnerOneofCase.AppStopLogTransferAction) {
              subBuilder.MergeFrom(AppStopLogTransferAction);
            }
            input.ReadMessage(subBuilder);
            AppStopLogTransferAction = subBuilder;
            break;
          }
          case 434: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAction();
            if (innerCase_ == InnerOneofCase.AppTransferLogPartAction) {
              subBuilder.MergeFrom(AppTransferLogPartAction);
            }
            input.ReadMessage(subBuilder);
            AppTransferLogPartAction = subBuilder;
            break;
          }
          case 442: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AppTransferLogPartAnswer();
            if (innerCase_ == InnerOneofCase.AppTransferLogPartAnswer) {
              subBuilder.MergeFrom(AppTransferLogPartAnswer);
            }
            input.ReadMessage(subBuilder);
            AppTransferLogPartAnswer = subBuilder;
            break;
          }
          // Fields 56 to 59 are matched last, in the same order as WriteTo. Case order in a switch
          // has no effect on which label matches.
          case 450: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceSetExtraPlaybackDeviceAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceSetExtraPlaybackDeviceAction();
            if (innerCase_ == InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction) {
              subBuilder.MergeFrom(AudioDeviceSetExtraPlaybackDeviceAction);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceSetExtraPlaybackDeviceAction = subBuilder;
            break;
          }
          case 458: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ForwardAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.ForwardAction();
            if (innerCase_ == InnerOneofCase.ForwardAction) {
              subBuilder.MergeFrom(ForwardAction);
            }
            input.ReadMessage(subBuilder);
            ForwardAction = subBuilder;
            break;
          }
          // 466 is field 58 (58 × 8 + 2).
          case 466: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAnswer subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.AudioDeviceManagerCreateAnswer();
            if (innerCase_ == InnerOneofCase.AudioDeviceManagerCreateAnswer) {
              subBuilder.MergeFrom(AudioDeviceManagerCreateAnswer);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceManagerCreateAnswer = subBuilder;
            break;
          }
          // 474 is field 59, the highest tag this switch knows; any larger tag goes to the default
          // branch and is kept as an unknown field.
          case 474: {
            global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MuteMicrophoneAction subBuilder = new global::Velrovo.UniConnect.Pjsip.Citrix.Proto.MuteMicrophoneAction();
            if (innerCase_ == InnerOneofCase.MuteMicrophoneAction) {
              subBuilder.MergeFrom(MuteMicrophoneAction);
            }
            input.ReadMessage(subBuilder);
            MuteMicrophoneAction = subBuilder;
            break;
          }
        }
      }
    }

  }

}
