/*
 * Value type holding audio format details; the setters are internal, so code outside the assembly
 * can only read them.
 */
using System;

namespace ObmeVia
{
  public struct AudioFile : IAudioFile
  {
    public AUDIO_FILE_FORMAT AudioFileType { get; internal set; }
    public Int32 NumberOfChannels { get; internal set; }
    public Int32 BitsPerSample { get; internal set; }
    public Int32 SampleRate { get; internal set; }
    public Int32 MaxFileSize { get; internal set; }
  }
}
