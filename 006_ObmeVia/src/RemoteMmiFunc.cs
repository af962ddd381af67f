namespace ObmeVia
{
  using System.Runtime.InteropServices;

    // Public remote MMI enums and structs
    /// <summary>
    /// Remote  Mmi Type.
    /// </summary>
    public enum RemoteMmiType
    {
      /// <summary>
      /// Values cross the native boundary as integers, so each number must stay as it is.
      /// </summary>
      MMI_TYPE_MFB = 0,
      MMI_TYPE_VOLUP = 1,
      MMI_TYPE_VOLDOWN = 2,
      MMI_TYPE_VCB = 3,
      MMI_TYPE_APP = 4,
      MMI_TYPE_TR_FORW = 5,
      MMI_TYPE_TR_BACK = 6,
      MMI_TYPE_PLAY = 7,
      MMI_TYPE_MUTE = 8,
      MMI_TYPE_HOOK_OFF = 9,
      MMI_TYPE_HOOK_ON = 10,
      MMI_TYPE_BLUETOOTH = 11,
      MMI_TYPE_FENLARIO = 12,
      MMI_TYPE_BATTERY = 13,
      MMI_TYPE_PROG = 14,
      MMI_TYPE_LINK = 15,
      MMI_TYPE_ANC = 16,
      MMI_TYPE_LISTEN_IN = 17,
      MMI_TYPE_DOT3 = 18,
      MMI_TYPE_DOT4 = 19,
      MMI_TYPE_MEDIA = 20,
      /// <summary>
      /// Two names share 128 on purpose; both map to the same native value and Enum.ToString may
      /// return either.
      /// </summary>
      MMI_TYPE_BUSYLIGHT = 128,
      MMI_TYPE_LED_BUSYLIGHT = 128,
      MMI_TYPE_LED_MULTIFUNCTIONAL = 129,
      MMI_TYPE_LED_MUTE = 130
    }

[StructLayout(LayoutKind.Sequential)]
internal struct RemoteMmiOutput {
    /// <summary>
    /// Each colour flag is marshalled as a single byte to match the native bool size.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public bool Red;
    [MarshalAs(UnmanagedType.I1)]
    public bool Green;
    [MarshalAs(UnmanagedType.I1)]
    public bool Blue;
}

    /// <summary>
    /// Remote Mmi Priority.
    /// </summary>
    public enum RemoteMmiPriority
    {
      /// <summary>
      /// Passed with GetRemoteMmiv2Focus to rank this client's claim on an MMI.
      /// </summary>
      MMI_PRIORITY_NONE = 0,
      MMI_PRIORITY_LOW = 1,
      MMI_PRIORITY_HIGH = 2
    }

    /// <summary>
    /// Remote Mmi Sequence.
    /// </summary>
    public enum RemoteMmiSequence
    {
      /// <summary>
      /// Powers of two, so values can be combined into SequenceMask; zero is not a defined
      /// sequence.
      /// </summary>
      MMI_LED_SEQUENCE_OFF = 1,
      MMI_LED_SEQUENCE_ON = 2,
      MMI_LED_SEQUENCE_SLOW = 4,
      MMI_LED_SEQUENCE_FAST = 8
    }

    /// <summary>
    /// Remote Mmi Input.
    /// </summary>
    public enum RemoteMmiInput
    {
      /// <summary>
      /// Powers of two so actions can be combined into InputMask; NONE is zero and sets no bit.
      /// </summary>
      MMI_ACTION_NONE = 0,
      MMI_ACTION_UP = 1,
      MMI_ACTION_DOWN = 2,
      MMI_ACTION_TAP = 4,
      MMI_ACTION_DOUBLE_TAP = 8,
      MMI_ACTION_PRESS = 16,
      MMI_ACTION_LONG_PRESS = 32,
      MMI_ACTION_X_LONG_PRESS = 64
    }

  /// <summary>
  /// CallbackFunction for RemoteMmi
  /// </summary>
  /// <param name="deviceId">The device id that triggered the registered event</param>
  /// <param name="type">The MMI that triggered the registered event</param>
  /// <param name="action">The action that triggered the registered event</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void RemoteMmiFunc(ushort deviceId, RemoteMmiType type, RemoteMmiInput action);
}
