/*
 * Declares a serializable exception deriving from Exception with the standard constructor set, so
 * callers can catch it separately from other errors.
 */
using System;

namespace Velrovo.UniConnect.Headset;

[Serializable]
public class HeadsetException : Exception
{
	public HeadsetException()
	{
	}

	public HeadsetException(string message) : base(message)
	{
	}

	public HeadsetException(string message, Exception inner) : base(message, inner)
	{
	}

	/// <summary>
	/// Deserialization of an Exception subclass calls this constructor to rebuild the stored
	/// message and inner exception.
	/// </summary>
	protected HeadsetException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context) : base(info, context)
	{
	}
}
