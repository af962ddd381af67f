#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Velrovo.UniConnect.Pjsip.Citrix.Proto {

  /// <summary>Holder for reflection information generated from citrixMessage.proto</summary>
  public static partial class CitrixMessageReflection {

    #region Descriptor
    /// <summary>File descriptor for citrixMessage.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Needs no null check: the runtime runs the static constructor before the first read of any
      // static member, so callers see a fully built descriptor. If that constructor threw, every
      // later read raises TypeInitializationException instead of returning a value.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor, once. Its contents are then shared by every message
    /// and parser that reflects over this file.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per application domain, and the runtime makes that single run thread-safe.
    /// All the work happens here rather than lazily, so any failure in decoding or linking is
    /// reported on the first use of the class, and the class stays unusable afterwards.
    /// </summary>
    static CitrixMessageReflection() {
      // The Base64 text is split into short literals that string.Concat joins into one string
      // before decoding. The decoded bytes are the serialized descriptor for the proto file.
      // Convert.FromBase64String throws FormatException if any chunk is altered so that the text
      // is no longer valid Base64. Even a valid edit changes the described fields and must stay in
      // step with the property names passed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChNjaXRyaXhNZXNzYWdlLnByb3RvEhxVbmljb3BlLlZpcnR1YWxDaGFubmVs",
            "LlByb3RvGglhY2sucHJvdG8aEXNpcE1lc3NhZ2VzLnByb3RvGhVhY2NvdW50",
            "TWVzc2FnZXMucHJvdG8aE2F1ZGlvTWVzc2FnZXMucHJvdG8aEmNhbGxNZXNz",
            "YWdlcy5wcm90bxoRYXBwTWVzc2FnZXMucHJvdG8i3icKDUNpdHJpeE1lc3Nh",
            "Z2USMAoDYWNrGAEgASgLMiEuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90",
            "by5BY2tIABJKChBvYmplY3RJZFJlc3BvbnNlGAIgASgLMi4uVW5pY29wZS5W",
            "aXJ0dWFsQ2hhbm5lbC5Qcm90by5PYmplY3RJZFJlc3BvbnNlSAASUAoTc2lw",
            "U3RhY2tTdGFydEFjdGlvbhgDIAEoCzIxLlVuaWNvcGUuVmlydHVhbENoYW5u",
            "ZWwuUHJvdG8uU2lwU3RhY2tTdGFydEFjdGlvbkgAEk4KEnNpcFN0YWNrU3Rv",
            "cEFjdGlvbhgEIAEoCzIwLlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8u",
            "U2lwU3RhY2tTdG9wQWN0aW9uSAASUAoTc2lwU3RhY2tTdGF0dXNRdWVyeRgF",
            "IAEoCzIxLlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uU2lwU3RhY2tT",
            "dGF0dXNRdWVyeUgAElIKFHNpcFN0YWNrU3RhdHVzQW5zd2VyGAYgASgLMjIu",
            "VW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5TaXBTdGFja1N0YXR1c0Fu",
            "c3dlckgAElgKF3NpcFN0YWNrQ29kZWNQcmlvQWN0aW9uGAcgASgLMjUuVW5p",
            "Y29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5TaXBTdGFja0NvZGVjUHJpb0Fj",
            "dGlvbkgAElAKE2NyZWF0ZUFjY291bnRBY3Rpb24YCCABKAsyMS5Vbmljb3Bl",
            "LlZpcnR1YWxDaGFubmVsLlByb3RvLkNyZWF0ZUFjY291bnRBY3Rpb25IABJQ",
            "ChNjcmVhdGVBY2NvdW50QW5zd2VyGAkgASgLMjEuVW5pY29wZS5WaXJ0dWFs",
            "Q2hhbm5lbC5Qcm90by5DcmVhdGVBY2NvdW50QW5zd2VySAASUAoTZGVsZXRl",
            "QWNjb3VudEFjdGlvbhgKIAEoCzIxLlVuaWNvcGUuVmlydHVhbENoYW5uZWwu",
            "UHJvdG8uRGVsZXRlQWNjb3VudEFjdGlvbkgAElQKFXNldFJlZ2lzdHJhdGlv",
            "bkFjdGlvbhgLIAEoCzIzLlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8u",
            "U2V0UmVnaXN0cmF0aW9uQWN0aW9uSAASYAobdXBkYXRlQWNjb3VudFBhc3N3",
            "b3JkQWN0aW9uGAwgASgLMjkuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90",
            "by5VcGRhdGVBY2NvdW50UGFzc3dvcmRBY3Rpb25IABJuCiJhY2NvdW50UmVn",
            "U3RhdGVDaGFuZ2VkTm90aWZpY2F0aW9uGA0gASgLMkAuVW5pY29wZS5WaXJ0",
            "dWFsQ2hhbm5lbC5Qcm90by5BY2NvdW50UmVnU3RhdGVDaGFuZ2VkTm90aWZp",
            "Y2F0aW9uSAASWAoXYXVkaW9QbGF5ZXJDcmVhdGVBY3Rpb24YDiABKAsyNS5V",
            "bmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkF1ZGlvUGxheWVyQ3JlYXRl",
            "QWN0aW9uSAASVAoVYXVkaW9QbGF5ZXJQbGF5QWN0aW9uGA8gASgLMjMuVW5p",
            "Y29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5BdWRpb1BsYXllclBsYXlBY3Rp",
            "b25IABJUChVhdWRpb1BsYXllclN0b3BBY3Rpb24YECABKAsyMy5Vbmljb3Bl",
            "LlZpcnR1YWxDaGFubmVsLlByb3RvLkF1ZGlvUGxheWVyU3RvcEFjdGlvbkgA",
            "EloKGGF1ZGlvUGxheWVyRGlzcG9zZUFjdGlvbhgRIAEoCzI2LlVuaWNvcGUu",
            "VmlydHVhbENoYW5uZWwuUHJvdG8uQXVkaW9QbGF5ZXJEaXNwb3NlQWN0aW9u",
            "SAASXAoZYXVkaW9SZWNvcmRlckNyZWF0ZUFjdGlvbhgSIAEoCzI3LlVuaWNv",
            "cGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQXVkaW9SZWNvcmRlckNyZWF0ZUFj",
            "dGlvbkgAEloKGGF1ZGlvUmVjb3JkZXJTdGFydEFjdGlvbhgTIAEoCzI2LlVu",
            "aWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQXVkaW9SZWNvcmRlclN0YXJ0",
            "QWN0aW9uSAASWAoXYXVkaW9SZWNvcmRlclN0b3BBY3Rpb24YFCABKAsyNS5V",
            "bmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkF1ZGlvUmVjb3JkZXJTdG9w",
            "QWN0aW9uSAASXgoaYXVkaW9SZWNvcmRlckRpc3Bvc2VBY3Rpb24YFSABKAsy",
            "OC5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkF1ZGlvUmVjb3JkZXJE",
            "aXNwb3NlQWN0aW9uSAASZgoeYXVkaW9EZXZpY2VNYW5hZ2VyQ3JlYXRlQWN0",
            "aW9uGBYgASgLMjwuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5BdWRp",
            "b0RldmljZU1hbmFnZXJDcmVhdGVBY3Rpb25IABJmCh5hdWRpb0RldmljZU1h",
            "bmFnZXJDcmVhdGVBbnN3ZXIYOiABKAsyPC5Vbmljb3BlLlZpcnR1YWxDaGFu",
            "bmVsLlByb3RvLkF1ZGlvRGV2aWNlTWFuYWdlckNyZWF0ZUFuc3dlckgAElgK",
            "F2F1ZGlvRGV2aWNlTm90aWZpY2F0aW9uGBcgASgLMjUuVW5pY29wZS5WaXJ0",
            "dWFsQ2hhbm5lbC5Qcm90by5BdWRpb0RldmljZU5vdGlmaWNhdGlvbkgAEmgK",
            "H2F1ZGlvRGV2aWNlRGVmYXVsdENoYW5nZWRBY3Rpb24YGCABKAsyPS5Vbmlj",
            "b3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkF1ZGlvRGV2aWNlRGVmYXVsdENo",
            "YW5nZWRBY3Rpb25IABJ4CidhdWRpb0RldmljZVNldEV4dHJhUGxheWJhY2tE",
            "ZXZpY2VBY3Rpb24YOCABKAsyRS5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlBy",
            "b3RvLkF1ZGlvRGV2aWNlU2V0RXh0cmFQbGF5YmFja0RldmljZUFjdGlvbkgA",
            "EloKGGluY29taW5nQ2FsbE5vdGlmaWNhdGlvbhgZIAEoCzI2LlVuaWNvcGUu",
            "VmlydHVhbENoYW5uZWwuUHJvdG8uSW5jb21pbmdDYWxsTm90aWZpY2F0aW9u",
            "SAASVAoVZWFybHlDYWxsTm90aWZpY2F0aW9uGBogASgLMjMuVW5pY29wZS5W",
            "aXJ0dWFsQ2hhbm5lbC5Qcm90by5FYXJseUNhbGxOb3RpZmljYXRpb25IABJc",
            "Chljb25maXJtZWRDYWxsTm90aWZpY2F0aW9uGBsgASgLMjcuVW5pY29wZS5W",
            "aXJ0dWFsQ2hhbm5lbC5Qcm90by5Db25maXJtZWRDYWxsTm90aWZpY2F0aW9u",
            "SAASXgoadGVybWluYXRlZENhbGxOb3RpZmljYXRpb24YHCABKAsyOC5Vbmlj",
            "b3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLlRlcm1pbmF0ZWRDYWxsTm90aWZp",
            "Y2F0aW9uSAASXgoaY2FsbE1lZGlhU3RhdGVOb3RpZmljYXRpb24YHSABKAsy",
            "OC5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkNhbGxNZWRpYVN0YXRl",
            "Tm90aWZpY2F0aW9uSAASYgocaG9sZFN0YXRlQ2hhbmdlZE5vdGlmaWNhdGlv",
            "bhgeIAEoCzI6LlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uSG9sZFN0",
            "YXRlQ2hhbmdlZE5vdGlmaWNhdGlvbkgAEkYKDm1ha2VDYWxsQWN0aW9uGB8g",
            "ASgLMiwuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5NYWtlQ2FsbEFj",
            "dGlvbkgAEj4KCmRpYWxBY3Rpb24YICABKAsyKC5Vbmljb3BlLlZpcnR1YWxD",
            "aGFubmVsLlByb3RvLkRpYWxBY3Rpb25IABJCCgxoYW5nVXBBY3Rpb24YISAB",
            "KAsyKi5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkhhbmdVcEFjdGlv",
            "bkgAEkwKEWFuc3dlckF1ZGlvQWN0aW9uGCIgASgLMi8uVW5pY29wZS5WaXJ0",
            "dWFsQ2hhbm5lbC5Qcm90by5BbnN3ZXJBdWRpb0FjdGlvbkgAEkQKDWdldENh",
            "bGxBY3Rpb24YIyABKAsyKy5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3Rv",
            "LkdldENhbGxBY3Rpb25IABJGCg5kaWFsRHRtZkFjdGlvbhgkIAEoCzIsLlVu",
            "aWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uRGlhbER0bWZBY3Rpb25IABJE",
            "Cg1mb3J3YXJkQWN0aW9uGDkgASgLMisuVW5pY29wZS5WaXJ0dWFsQ2hhbm5l",
            "bC5Qcm90by5Gb3J3YXJkQWN0aW9uSAASSAoPbW9zVXBkYXRlQWN0aW9uGCUg",
            "ASgLMi0uVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5Nb3NVcGRhdGVB",
            "Y3Rpb25IABJICg9tb3NVcGRhdGVBbnN3ZXIYJiABKAsyLS5Vbmljb3BlLlZp",
            "cnR1YWxDaGFubmVsLlByb3RvLk1vc1VwZGF0ZUFuc3dlckgAEkYKDmNhbGxI",
            "b2xkQWN0aW9uGCcgASgLMiwuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90",
            "by5DYWxsSG9sZEFjdGlvbkgAEloKGGNhbGxNdXRlTWljcm9waG9uZUFjdGlv",
            "bhgoIAEoCzI2LlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQ2FsbE11",
            "dGVNaWNyb3Bob25lQWN0aW9uSAASVAoVY2FsbE11dGVTcGVha2VyQWN0aW9u",
            "GCkgASgLMjMuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5DYWxsTXV0",
            "ZVNwZWFrZXJBY3Rpb25IABJICg9jYWxsTWVyZ2VBY3Rpb24YKiABKAsyLS5V",
            "bmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkNhbGxNZXJnZUFjdGlvbkgA",
            "ElAKE3BsYXliYWNrTGV2ZWxBY3Rpb24YKyABKAsyMS5Vbmljb3BlLlZpcnR1",
            "YWxDaGFubmVsLlByb3RvLlBsYXliYWNrTGV2ZWxBY3Rpb25IABJOChJjYXB0",
            "dXJlTGV2ZWxBY3Rpb24YLCABKAsyMC5Vbmljb3BlLlZpcnR1YWxDaGFubmVs",
            "LlByb3RvLkNhcHR1cmVMZXZlbEFjdGlvbkgAElIKFG11dGVNaWNyb3Bob25l",
            "QWN0aW9uGDsgASgLMjIuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5N",
            "dXRlTWljcm9waG9uZUFjdGlvbkgAElQKFXN0YXJ0Q29uZmVyZW5jZUFjdGlv",
            "bhgtIAEoCzIzLlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uU3RhcnRD",
            "b25mZXJlbmNlQWN0aW9uSAASUgoUc3RvcENvbmZlcmVuY2VBY3Rpb24YLiAB",
            "KAsyMi5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLlN0b3BDb25mZXJl",
            "bmNlQWN0aW9uSAASUgoUam9pbkNvbmZlcmVuY2VBY3Rpb24YLyABKAsyMi5V",
            "bmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkpvaW5Db25mZXJlbmNlQWN0",
            "aW9uSAASVAoVbGVhdmVDb25mZXJlbmNlQWN0aW9uGDAgASgLMjMuVW5pY29w",
            "ZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5MZWF2ZUNvbmZlcmVuY2VBY3Rpb25I",
            "ABJGCg5hcHBTdGFydEFjdGlvbhgxIAEoCzIsLlVuaWNvcGUuVmlydHVhbENo",
            "YW5uZWwuUHJvdG8uQXBwU3RhcnRBY3Rpb25IABJGCg5hcHBTdGFydEFuc3dl",
            "chgyIAEoCzIsLlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQXBwU3Rh",
            "cnRBbnN3ZXJIABJcChlhcHBTdGFydExvZ1RyYW5zZmVyQWN0aW9uGDMgASgL",
            "MjcuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5BcHBTdGFydExvZ1Ry",
            "YW5zZmVyQWN0aW9uSAASXAoZYXBwU3RhcnRMb2dUcmFuc2ZlckFuc3dlchg0",
            "IAEoCzI3LlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQXBwU3RhcnRM",
            "b2dUcmFuc2ZlckFuc3dlckgAEloKGGFwcFN0b3BMb2dUcmFuc2ZlckFjdGlv",
            "bhg1IAEoCzI2LlVuaWNvcGUuVmlydHVhbENoYW5uZWwuUHJvdG8uQXBwU3Rv",
            "cExvZ1RyYW5zZmVyQWN0aW9uSAASWgoYYXBwVHJhbnNmZXJMb2dQYXJ0QWN0",
            "aW9uGDYgASgLMjYuVW5pY29wZS5WaXJ0dWFsQ2hhbm5lbC5Qcm90by5BcHBU",
            "cmFuc2ZlckxvZ1BhcnRBY3Rpb25IABJaChhhcHBUcmFuc2ZlckxvZ1BhcnRB",
            "bnN3ZXIYNyABKAsyNi5Vbmljb3BlLlZpcnR1YWxDaGFubmVsLlByb3RvLkFw",
            "cFRyYW5zZmVyTG9nUGFydEFuc3dlckgAQgcKBWlubmVyQiiqAiVVbmljb3Bl",
            "LlVuaUNvbm5lY3QuUGpzaXAuQ2l0cml4LlByb3RvYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves the file's imports against the dependency
      // array. Reading each dependency's Descriptor property here forces those files to be built
      // first, which gives the required order. The outer GeneratedClrTypeInfo passes null for
      // file-level enums and extensions, and one entry for the CitrixMessage type. That entry
      // supplies the static Parser used to read messages. It also supplies property names that are
      // matched by position to the message's fields; for example, the first field binds to the
      // property Ack and the last to AppTransferLogPartAnswer. Reordering or renaming one side
      // without the other breaks reflection-based access. The single oneof name Inner lets
      // reflection find that oneof's case and clear accessors. The three trailing nulls declare no
      // nested enums, extensions or nested message types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Velrovo.UniConnect.Citrix.Proto.AckReflection.Descriptor, global::Velrovo.UniConnect.Citrix.Proto.SipMessagesReflection.Descriptor, global::Velrovo.UniConnect.Citrix.Proto.AccountMessagesReflection.Descriptor, global::Velrovo.UniConnect.Citrix.Proto.AudioMessagesReflection.Descriptor, global::Velrovo.UniConnect.Citrix.Proto.CallMessagesReflection.Descriptor, global::Velrovo.UniConnect.Citrix.Proto.AppMessagesReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CitrixMessage), global::Velrovo.UniConnect.Pjsip.Citrix.Proto.CitrixMessage.Parser, new[]{ "Ack", "ObjectIdResponse", "SipStackStartAction", "SipStackStopAction", "SipStackStatusQuery", "SipStackStatusAnswer", "SipStackCodecPrioAction", "CreateAccountAction", "CreateAccountAnswer", "DeleteAccountAction", "SetRegistrationAction", "UpdateAccountPasswordAction", "AccountRegStateChangedNotification", "AudioPlayerCreateAction", "AudioPlayerPlayAction", "AudioPlayerStopAction", "AudioPlayerDisposeAction", "AudioRecorderCreateAction", "AudioRecorderStartAction", "AudioRecorderStopAction", "AudioRecorderDisposeAction", "AudioDeviceManagerCreateAction", "AudioDeviceManagerCreateAnswer", "AudioDeviceNotification", "AudioDeviceDefaultChangedAction", "AudioDeviceSetExtraPlaybackDeviceAction", "IncomingCallNotification", "EarlyCallNotification", "ConfirmedCallNotification", "TerminatedCallNotification", "CallMediaStateNotification", "HoldStateChangedNotification", "MakeCallAction", "DialAction", "HangUpAction", "AnswerAudioAction", "GetCallAction", "DialDtmfAction", "ForwardAction", "MosUpdateAction", "MosUpdateAnswer", "CallHoldAction", "CallMuteMicrophoneAction", "CallMuteSpeakerAction", "CallMergeAction", "PlaybackLevelAction", "CaptureLevelAction", "MuteMicrophoneAction", "StartConferenceAction", "StopConferenceAction", "JoinConferenceAction", "LeaveConferenceAction", "AppStartAction", "AppStartAnswer", "AppStartLogTransferAction", "AppStartLogTransferAnswer", "AppStopLogTransferAction", "AppTransferLogPartAction", "AppTransferLogPartAnswer" }, new[]{ "Inner" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
