/*
 * Extends MemoryStream with typed binary reading and writing at the current Position. Put methods
 * encode values with BitConverter and pass them through OrderBytes, which reverses the bytes for
 * ByteOrder.Network; Get methods read through ValidateRead, which checks that enough bytes remain,
 * and decode the same way. Strings and arrays carry a 1-, 2- or 4-byte count prefix that
 * GetEncodedCount reads back. Classes marked for byte mapping are written and read member by
 * member in ByteMap.Index order, using the mappings from ByteMapCache and invoking the resolved
 * Get/Put methods by reflection. Append, Split, Cut and Insert edit the array returned by
 * GetBuffer, offset by BufferOrigin.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Velrovo.Platform.Toolbox;

public class ByteStream : MemoryStream
{
    /// <summary>
    /// Used by the string overloads that take no Encoding, including those reached from mapped
    /// objects.
    /// </summary>
    public Encoding DefaultStringEncoding { get; set; } = Encoding.UTF8;

    /// <summary>
    /// Growable stream; only the constructors set ByteOrder, so it stays fixed for the stream's
    /// lifetime.
    /// </summary>
    public ByteStream(int capacity = 256, ByteOrder byteOrder = ByteOrder.Intel) : base(capacity)
    {
        ByteOrder = byteOrder;
    }

    /// <summary>
    /// Wraps an existing array; length -1 means up to the array's end, so a 100-byte array from
    /// position 10 gives a 90-byte stream. The stream is writable with a publicly visible buffer,
    /// which GetBuffer and TryGetBuffer need, and it cannot grow past the wrapped range.
    /// </summary>
    public ByteStream(byte[] buffer, int fromPosition = 0,
        int length = -1, ByteOrder byteOrder = ByteOrder.Intel) :
        base(buffer, fromPosition, length == -1 ? buffer.Length - fromPosition : length, true, true)
    {
        ByteOrder = byteOrder;
    }

    #region Utility Methods
/*--------------------------------------------------------------------------------------------*/
    private readonly Cache<MethodInfo> mappingCache = new();

/*--------------------------------------------------------------------------------------------*/
    private int BufferOrigin()
    {
        // Start of this stream's content within the array returned by GetBuffer.
        TryGetBuffer(out ArraySegment<byte> segment);
        // For the array constructor this is fromPosition; for a growable stream it is 0.
        return segment.Offset;
    }

/*--------------------------------------------------------------------------------------------*/
    private MethodInfo GetGenericMethod(string methodName, Type elementType)
    {
        string cacheKey = methodName + "." + elementType.FullName;
        // Closes PutMappedObject, GetMappedObject or their array variants over a type found at run
        // time, since nested mapped class types are only known through reflection.
        MethodInfo rv = mappingCache.Get(cacheKey) ??
                        GetType().GetMethod(methodName)!.MakeGenericMethod(elementType);
        mappingCache.AddOrUpdate(cacheKey, rv);
        return rv;
    }

/*--------------------------------------------------------------------------------------------*/
    protected override void Dispose(bool disposing)
    {
        mappingCache.Dispose();
        base.Dispose(disposing);
    }
#endregion

    #region Stream Methods
/*--------------------------------------------------------------------------------------------*/
    public void GotoStart()
    {
        // Rewinds so values written earlier can be read back.
        Position = 0;
    }

/*--------------------------------------------------------------------------------------------*/
    public void GotoEnd()
    {
        // Puts Position at the end so the next Put appends.
        Position = Length;
    }

/*--------------------------------------------------------------------------------------------*/
    public byte[] GetUsedBuffer()
    {
        // Returns a copy of exactly Length bytes, leaving out unused capacity and anything before
        // BufferOrigin.
        byte[] rv = new byte[Length];
        Array.Copy(GetBuffer(), BufferOrigin(), rv, 0, rv.Length);
        return rv;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteOrder ByteOrder { get; private set; }

/*--------------------------------------------------------------------------------------------*/
    private byte[] OrderBytes(Array array, int length)
    {
        // BitConverter yields bytes in host order; Network order reverses the first length bytes,
        // so on a little-endian host the short 0x0102 is written as 01 02 instead of 02 01.
        // Reversing only a prefix also lets a 4-byte count be emitted as its low 1 or 2 bytes.
        if (ByteOrder == ByteOrder.Network)
        {
            Array.Reverse(array, 0, length);
        }

        // Every caller passes a byte[] from BitConverter or ValidateRead, so the cast holds.
        return (byte[])array;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream Append(ByteStream streamToAppend)
    {
        Validate.IsNotNull(nameof(streamToAppend), streamToAppend);
        // Position is saved and restored, so appending does not move it; the other stream's
        // content is copied from its BufferOrigin, and its own Position is not used or changed.
        long orgPos = Position;
        GotoEnd();
        Write(streamToAppend.GetBuffer(), streamToAppend.BufferOrigin(), (int)streamToAppend.Length);
        Position = orgPos;
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream Split(int fromPosition)
    {
        Validate.IsInRange(nameof(fromPosition), fromPosition, 0, Length);
        ByteStream rv = new ByteStream();
        // The new stream has the default capacity, Intel byte order and UTF-8 encoding whatever
        // this stream uses, and its Position ends after the copied bytes, so call GotoStart before
        // reading from it.
        rv.Write(GetBuffer(), BufferOrigin() + fromPosition, (int)Length - fromPosition);
        // This stream is then truncated at fromPosition.
        Cut(fromPosition);
        return rv;
    }

/*--------------------------------------------------------------------------------------------*/
    public void Clear()
    {
        // Empties the stream and resets Position to 0; SetLength does not release capacity.
        Cut(0);
    }

/*--------------------------------------------------------------------------------------------*/
    public void Cut(int fromPosition)
    {
        Validate.IsInRange(nameof(fromPosition), fromPosition, 0, Length);

        // Position is pulled back to the new end when it lies beyond it.
        if (fromPosition < Position)
        {
            Position = fromPosition;
        }

        SetLength(fromPosition);
    }

/*--------------------------------------------------------------------------------------------*/
    public void Cut(int fromPosition, int length)
    {
        Validate.IsInRange(nameof(fromPosition), fromPosition, 0, Length);
        Validate.IsInRange(nameof(length), length, 0, Length - fromPosition);

        // Removes the range by moving the tail left over it and truncating. Example: Length 10,
        // fromPosition 2, length 3 copies bytes 5..9 to 2..6 and leaves Length 7; an original
        // Position of 9 becomes 7, one of 4 stays 4.
        if (length > 0)
        {
            long orgPos = Position;
            long newLength = Length - length;
            Position = fromPosition;
            Write(GetBuffer(), BufferOrigin() + fromPosition + length, (int)Length - fromPosition - length);
            SetLength(newLength);
            Position = orgPos < Length ? orgPos : Length;
        }
    }

/*--------------------------------------------------------------------------------------------*/
    public void Insert(int atPosition, byte[] buffer)
    {
        Insert(atPosition, buffer, 0, buffer.Length);
    }

/*--------------------------------------------------------------------------------------------*/
    public void Insert(int atPosition, byte[] buffer, int fromPosition, int length)
    {
        Validate.IsInRange(nameof(atPosition), atPosition, 0, Length);
        Validate.IsInRange(nameof(fromPosition), fromPosition, 0, buffer.Length - 1);
        Validate.IsInRange(nameof(length), length, 0, buffer.Length - fromPosition);
        long orgPos = Position;
        // The tail from atPosition is copied out first because the next Write overwrites it in
        // place.
        byte[] temp = new byte[Length - atPosition];
        Array.Copy(GetBuffer(), BufferOrigin() + atPosition, temp, 0, temp.Length);
        Position = atPosition;
        Write(buffer, fromPosition, length);
        Write(temp, 0, temp.Length);
        // Position returns to its old value and is not shifted by the inserted length. Example:
        // Length 6, inserting 2 bytes at 4 writes them at 4..5, moves the old bytes 4..5 to 6..7
        // and gives Length 8.
        Position = orgPos;
    }
#endregion

    #region Synchronous 'Put' methods
/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutBool(bool value)
    {
        // One byte: 1 for true, 0 for false.
        WriteByte((byte)(value ? 1 : 0));
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutByte(byte value)
    {
        WriteByte(value);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutChar(char value)
    {
        // A char is written as its 2-byte UTF-16 code unit, not through DefaultStringEncoding.
        Write(OrderBytes(BitConverter.GetBytes(value), 2), 0, 2);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutShort(short value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 2), 0, 2);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutUShort(ushort value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 2), 0, 2);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutInt(int value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 4), 0, 4);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutUInt(uint value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 4), 0, 4);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutLong(long value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 8), 0, 8);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutULong(ulong value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 8), 0, 8);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutDateTime(DateTime value)
    {
        // Only Ticks are stored; DateTimeKind is not written, and GetDateTime rebuilds a value of
        // kind Unspecified.
        Write(OrderBytes(BitConverter.GetBytes(value.Ticks), 8), 0, 8);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutFloat(float value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 4), 0, 4);
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutDouble(double value)
    {
        Write(OrderBytes(BitConverter.GetBytes(value), 8), 0, 8);
        return this;
    }
#endregion

    #region Synchronous 'Put' methods for strings
/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutString(string? value, int encodingLength = 2)
    {
        return PutString(value, DefaultStringEncoding, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutString(string? value, Encoding encoding, int encodingLength = 2)
    {
        // The prefix width is limited to 1, 2 or 4 bytes, the widths GetEncodedCount can decode.
        Validate.IsAnyOf(nameof(encodingLength), encodingLength, new []{ 1, 2, 4});
        Validate.IsNotNull(nameof(value), value);
        byte[] rawBytes = encoding.GetBytes(value!);
        // The prefix holds the encoded byte count, not the character count, so "é" in UTF-8 gets a
        // prefix of 2. Only the low encodingLength bytes are written: on a little-endian host a
        // count of 300 (2C 01 00 00) with width 2 becomes 2C 01 in Intel order and 01 2C in
        // Network order.
        Write(OrderBytes(BitConverter.GetBytes(rawBytes.Length), encodingLength), 0, encodingLength);
        Write(rawBytes, 0, rawBytes.Length);
        return this;
    }
#endregion

    #region Synchronous 'Put' methods for mapped objects
/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutMappedObject<T>(T objectToPut) where T : class, new()
    {
        // The mapping comes from the object's runtime type, which may be a subclass of T.
        ClassByteMapSettings? settings = ByteMapCache.GetTypeMapping(objectToPut.GetType());
        Validate.IsNotNull("ByteMappedClassAttribute[" + typeof(T).FullName + "]", settings);

        // Members are written in ascending ByteMap.Index and GetMappedObject reads them in the
        // same order, so the Index values define the layout; OrderBy is stable, so equal indexes
        // keep the discovery order of properties followed by fields.
        settings!.Mappings.OrderBy(mapping => mapping.ByteMap!.Index).ForEach(mapping =>
        {
            // The member's current value becomes the first argument of the Put call.
            List<object?> parameters = new();

            if (mapping.MemberInfo is PropertyInfo info)
            {
                parameters.Add(info.GetGetMethod()!.Invoke(objectToPut, null));
            }
            else if (mapping.MemberInfo is FieldInfo f)
            {
                parameters.Add(f.GetValue(objectToPut));
            }

            // Nested mapped classes recurse through PutMappedObject or PutArrayOfMappedObjects,
            // closed over the value's runtime type or its array element type.
            if (mapping is ClassByteMapSettings)
            {
                if (mapping.IsCollection)
                {
                    GetGenericMethod(nameof(PutArrayOfMappedObjects), parameters[0]!.GetType()
                            .GetElementType()!).
                        Invoke(this, new []{ parameters[0], mapping.ByteMap!.ArrayEncodingLength });
                }
                else
                {
                    GetGenericMethod(nameof(PutMappedObject), parameters[0]!.GetType())
                        .Invoke(this, new []{ parameters[0] });
                }
            }
            else if (mapping.StreamPutMethod != null)
            {
                // Arguments follow the Put signatures: value, then ArrayEncodingLength for
                // collections, then StringEncodingLength for strings, as in
                // PutArrayOfStrings(value, arrayLength, stringLength); a null StreamPutMethod, set
                // for properties without a getter, writes nothing for that member.
                if (mapping.IsCollection)
                {
                    parameters.Add(mapping.ByteMap!.ArrayEncodingLength);
                }

                if (mapping.IsString)
                {
                    parameters.Add(mapping.ByteMap!.StringEncodingLength);
                }

                mapping.StreamPutMethod.Invoke(this, parameters.ToArray());
            }
        });

        return this;
    }
#endregion

    #region Synchronous 'Put' methods for arrays
/*--------------------------------------------------------------------------------------------*/
    private ByteStream PutArray<T>(IEnumerable<T> array, Func<T, ByteStream> putMethod,
        int encodingLength)
    {
        Validate.IsAnyOf(nameof(encodingLength), encodingLength, new []{ 1, 2, 4});
        Validate.IsNotNull(nameof(array), array);
        // The count is written before the entries, so the sequence must produce the same items
        // when it is enumerated again for writing.
        Write(OrderBytes(BitConverter.GetBytes(array.Count()), encodingLength), 0,
            encodingLength);
        array.ForEach(entry => { putMethod(entry); });
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfBools(IEnumerable<bool> array,
        int encodingLength = 2)
    {
        // Array Put methods default to a 2-byte count, which GetEncodedCount decodes as 0..65535.
        return PutArray(array, PutBool, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfBytes(IEnumerable<byte> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutByte, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfChars(IEnumerable<char> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutChar, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfShorts(IEnumerable<short> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutShort, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfUShorts(IEnumerable<ushort> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutUShort, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfInts(IEnumerable<int> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutInt, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfUInts(IEnumerable<uint> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutUInt, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfLongs(IEnumerable<long> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutLong, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfULongs(IEnumerable<ulong> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutULong, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfFloats(IEnumerable<float> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutFloat, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfDoubles(IEnumerable<double> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutDouble, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfDateTimes(IEnumerable<DateTime> array,
        int encodingLength = 2)
    {
        return PutArray(array, PutDateTime, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfStrings(IEnumerable<string?> array,
        int arrayEncodingLength = 2,
        int stringEncodingLength = 2)
    {
        return PutArrayOfStrings(array, DefaultStringEncoding, arrayEncodingLength,
            stringEncodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfStrings(IEnumerable<string?> array, Encoding encoding,
        int arrayEncodingLength = 2,
        int stringEncodingLength = 2)
    {
        Validate.IsAnyOf(nameof(arrayEncodingLength), arrayEncodingLength, new []{ 1, 2, 4});
        Validate.IsAnyOf(nameof(stringEncodingLength), stringEncodingLength, new []{ 1, 2, 4});
        Validate.IsNotNull(nameof(array), array);
        Write(OrderBytes(BitConverter.GetBytes(array.Count()), arrayEncodingLength), 0,
            arrayEncodingLength);
        // Each string carries its own stringEncodingLength-byte prefix after the
        // arrayEncodingLength-byte count.
        array.ForEach(entry => { PutString(entry, encoding, stringEncodingLength); });
        return this;
    }

/*--------------------------------------------------------------------------------------------*/
    public ByteStream PutArrayOfMappedObjects<T>(IEnumerable<T> array,
        int encodingLength = 2) where T : class, new()
    {
        // Layout is the count, then each object's members in Index order with nothing between
        // objects.
        return PutArray(array, PutMappedObject, encodingLength);
    }
#endregion

    #region Synchronous 'Get' methods
/*--------------------------------------------------------------------------------------------*/
    private int GetEncodedCount(int encodingLength)
    {
        int rv = 0;
        // The prefix is read as encodingLength bytes and reversed for Network order before
        // decoding.
        byte[] buffer = OrderBytes(ValidateRead(encodingLength), encodingLength);

        switch (encodingLength)
        {
            case 1:
                rv = buffer[0];
                break;
            case 2:
                // A 2-byte prefix is unsigned (0..65535) while a 4-byte one is signed, so a 4-byte
                // value with its top bit set decodes negative and falls outside the range checked
                // below.
                rv = BitConverter.ToUInt16(buffer, 0);
                break;
            case 4:
                rv = BitConverter.ToInt32(buffer, 0);
                break;
        }

        Validate.IsInRange("count", rv, 0, int.MaxValue);
        return rv;
    }

/*--------------------------------------------------------------------------------------------*/
    private int InitialCapacity(int count)
    {
        // Caps the list's initial capacity at the bytes left, so a count of 60000 with 10 bytes
        // remaining reserves 10 slots.
        return (int)Math.Max(0, Math.Min(count, Length - Position));
    }

/*--------------------------------------------------------------------------------------------*/
    private byte[] ValidateRead(int bytesToRead, [CallerMemberName] string caller = "")
    {
        // Position must lie between 0 and Length - bytesToRead, so the whole value must still be
        // in the stream.
        Validate.IsInRange(nameof(Position), Position, 0, Length - bytesToRead);
        byte[] rv = new byte[bytesToRead];
        long orgPos = Position;
        int bytesRead = Read(rv, 0, bytesToRead);

        // On a short read Position is restored and the exception names the calling member through
        // CallerMemberName, for example "GetInt: ..." or "GetEncodedCount: ...".
        if (bytesRead != bytesToRead)
        {
            Position = orgPos;
            throw new IndexOutOfRangeException($"{caller}: Unexpected end of stream encountered. " +
                $"Requested: {bytesToRead} bytes, received: {bytesRead} bytes");
        }

        return rv;
    }

/*--------------------------------------------------------------------------------------------*/
    public bool GetBool()
    {
        // Only the byte 1 reads as true; any other value, such as 2 or 255, reads as false.
        return ValidateRead(1)[0] == 1;
    }

/*--------------------------------------------------------------------------------------------*/
    public byte GetByte()
    {
        return ValidateRead(1)[0];
    }

/*--------------------------------------------------------------------------------------------*/
    public char GetChar()
    {
        return BitConverter.ToChar(OrderBytes(ValidateRead(2), 2), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public short GetShort()
    {
        return BitConverter.ToInt16(OrderBytes(ValidateRead(2), 2), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public ushort GetUShort()
    {
        return BitConverter.ToUInt16(OrderBytes(ValidateRead(2), 2), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public int GetInt()
    {
        return BitConverter.ToInt32(OrderBytes(ValidateRead(4), 4), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public uint GetUInt()
    {
        return BitConverter.ToUInt32(OrderBytes(ValidateRead(4), 4), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public long GetLong()
    {
        return BitConverter.ToInt64(OrderBytes(ValidateRead(8), 8), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public ulong GetULong()
    {
        return BitConverter.ToUInt64(OrderBytes(ValidateRead(8), 8), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public DateTime GetDateTime()
    {
        return new(BitConverter.ToInt64(OrderBytes(ValidateRead(8), 8), 0));
    }

/*--------------------------------------------------------------------------------------------*/
    public float GetFloat()
    {
        return BitConverter.ToSingle(OrderBytes(ValidateRead(4), 4), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public double GetDouble()
    {
        return BitConverter.ToDouble(OrderBytes(ValidateRead(8), 8), 0);
    }

/*--------------------------------------------------------------------------------------------*/
    public string GetString(int encodingLength = 2)
    {
        return GetString(DefaultStringEncoding, encodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public string GetString(Encoding encoding, int encodingLength = 2)
    {
        Validate.IsAnyOf(nameof(encodingLength), encodingLength, new []{ 1, 2, 4});
        // The prefix is a byte count, so the decoded string can have fewer characters than count.
        int count = GetEncodedCount(encodingLength);
        return encoding.GetString(ValidateRead(count));
    }

/*--------------------------------------------------------------------------------------------*/
    public T GetMappedObject<T>() where T : class, new()
    {
        // The instance is built first with the parameterless constructor; members not in the
        // mapping keep their constructor values.
        T rv = new T();

        ClassByteMapSettings? settings = ByteMapCache.GetTypeMapping(rv.GetType());
        Validate.IsNotNull("ByteMappedClassAttribute[" + typeof(T).FullName + "]", settings);

        settings!.Mappings.OrderBy(mapping => mapping.ByteMap!.Index).ForEach(mapping =>
        {
            object? result = null;

            if (mapping is ClassByteMapSettings)
            {
                // Nested class types are taken from the member's declared type here, while
                // PutMappedObject uses the value's runtime type; for arrays the element type is
                // used.
                Func<Type> getElementType = () =>
                {
                    Type type = (mapping.MemberInfo as PropertyInfo)?.PropertyType ??
                                (mapping.MemberInfo as FieldInfo)?.FieldType;
                    return mapping.IsCollection ? type!.GetElementType()! : type;
                };

                if (mapping.IsCollection)
                {
                    // The array variant receives ArrayEncodingLength as its only argument.
                    result = GetGenericMethod(nameof(GetArrayOfMappedObjects), getElementType())
                        .Invoke(this, new object[] { mapping.ByteMap!.ArrayEncodingLength });
                }
                else
                {
                    result = GetGenericMethod(nameof(GetMappedObject), getElementType())
                        .Invoke(this, null);
                }
            }
            else if (mapping.StreamGetMethod != null)
            {
                // Arguments mirror the Put side without the value: GetArrayOfStrings(arrayLength,
                // stringLength), GetString(stringLength), GetArrayOfInts(arrayLength), or none for
                // GetInt.
                List<object> parameters = new List<object>();

                if (mapping.IsCollection)
                {
                    parameters.Add(mapping.ByteMap!.ArrayEncodingLength);
                }

                if (mapping.IsString)
                {
                    parameters.Add(mapping.ByteMap!.StringEncodingLength);
                }

                result = mapping.StreamGetMethod.Invoke(this, parameters.ToArray());
            }

            // The read value is stored through the property's public setter or directly into the
            // field.
            if (mapping.MemberInfo is PropertyInfo info)
            {
                info.GetSetMethod()!.Invoke(rv, new[] { result });
            }
            else if (mapping.MemberInfo is FieldInfo f)
            {
                f.SetValue(rv, result);
            }
        });

        return rv;
    }
#endregion

    #region Synchronous 'Get' method overloads for arrays
/*--------------------------------------------------------------------------------------------*/
    private T[] GetArray<T>(int encodingLength, Func<T> getMethod)
    {
        Validate.IsAnyOf(nameof(encodingLength), encodingLength, new []{ 1, 2, 4});
        // count comes from the prefix, and getMethod is then called that many times in sequence.
        int count = GetEncodedCount(encodingLength);
        List<T> rv = new List<T>(InitialCapacity(count));
        for (int i = 0; i < count; i++) { rv.Add(getMethod()); }
        return rv.ToArray();
    }

/*--------------------------------------------------------------------------------------------*/
    public bool[] GetArrayOfBools(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetBool);
    }

/*--------------------------------------------------------------------------------------------*/
    public byte[] GetArrayOfBytes(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetByte);
    }

/*--------------------------------------------------------------------------------------------*/
    public char[] GetArrayOfChars(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetChar);
    }

/*--------------------------------------------------------------------------------------------*/
    public short[] GetArrayOfShorts(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetShort);
    }

/*--------------------------------------------------------------------------------------------*/
    public ushort[] GetArrayOfUShorts(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetUShort);
    }

/*--------------------------------------------------------------------------------------------*/
    public int[] GetArrayOfInts(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetInt);
    }

/*--------------------------------------------------------------------------------------------*/
    public uint[] GetArrayOfUInts(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetUInt);
    }

/*--------------------------------------------------------------------------------------------*/
    public long[] GetArrayOfLongs(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetLong);
    }

/*--------------------------------------------------------------------------------------------*/
    public ulong[] GetArrayOfULongs(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetULong);
    }

/*--------------------------------------------------------------------------------------------*/
    public float[] GetArrayOfFloats(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetFloat);
    }

/*--------------------------------------------------------------------------------------------*/
    public double[] GetArrayOfDoubles(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetDouble);
    }

/*--------------------------------------------------------------------------------------------*/
    public DateTime[] GetArrayOfDateTimes(int encodingLength = 2)
    {
        return GetArray(encodingLength, GetDateTime);
    }

/*--------------------------------------------------------------------------------------------*/
    public string[] GetArrayOfStrings(int arrayEncodingLength = 2,
        int stringEncodingLength = 2)
    {
        return GetArrayOfStrings(DefaultStringEncoding, arrayEncodingLength, stringEncodingLength);
    }

/*--------------------------------------------------------------------------------------------*/
    public string[] GetArrayOfStrings(Encoding encoding,
        int arrayEncodingLength = 2,
        int stringEncodingLength = 2)
    {
        Validate.IsAnyOf(nameof(arrayEncodingLength), arrayEncodingLength, new []{ 1, 2, 4});
        Validate.IsAnyOf(nameof(stringEncodingLength), stringEncodingLength, new []{ 1, 2, 4});
        int count = GetEncodedCount(arrayEncodingLength);
        List<string> rv = new List<string>(InitialCapacity(count));
        for (int i = 0; i < count; i++) { rv.Add(GetString(encoding, stringEncodingLength)); }
        return rv.ToArray();
    }

/*--------------------------------------------------------------------------------------------*/
    public T[] GetArrayOfMappedObjects<T>(int encodingLength = 2)
        where T : class, new()
    {
        // Reads count objects, each through GetMappedObject<T>.
        return GetArray(encodingLength, GetMappedObject<T>);
    }

#endregion
#region ToString overloads
/*--------------------------------------------------------------------------------------------*/
    public virtual string ToString(
        int bytesPerRow)
    {
        StringBuilder rv;
        int offset;

        try
        {
            Validate.IsGreaterThanZero(nameof(bytesPerRow), bytesPerRow);
            offset = 0;
            // Address width is the number of hex digits in Length, at least 4: Length 70000
            // (0x11170) gives 5-digit addresses.
            int addrLen = Length.ToString("x").Length;
            if (addrLen < 4) { addrLen = 4; }
            string addresHexmask = "X" + addrLen;
            int hexLen = bytesPerRow * 3;
            int lines = (int)Length / bytesPerRow + 1;
            // Address, ": ", three characters per byte, two spaces, one character per byte and
            // "\r\n"; used only to presize the builder.
            int lineLength = addrLen + 2 + hexLen + 2 + bytesPerRow + 2;
            byte[] buffer = GetUsedBuffer();
            StringBuilder characters = new StringBuilder(bytesPerRow);
            StringBuilder hex = new StringBuilder(hexLen);
            rv = new(lineLength * lines);

            // Appends the current row under its starting offset, clears the row buffers and
            // advances offset by bytesPerRow.
            Action FlushLine = () =>
            {
                rv.Append($"{offset.ToString(addresHexmask)}: " +
                          $"{hex.ToString()}  {characters.ToString()}\r\n");
                hex.Clear();
                characters.Clear();
                offset += bytesPerRow;
            };

            for (long i = 0; i < Length; i++)
            {
                // A row is flushed when the next one starts, so the last row is flushed after the
                // loop; an empty stream yields an empty string.
                if ((i > 0) && ((i % bytesPerRow) == 0))
                {
                    FlushLine();
                }

                hex.Append($"{buffer[i].ToString("X2")} ");
                // Bytes 32..255 except 127 are shown as the char with that code; all others as
                // '.'.
                characters.Append(
                    buffer[i] is >= 32 and not 127 ? ((char)buffer[i]).ToString() : ".");
            }

            if (hex.Length > 0)
            {   // flush partial line
                // The last partial row is padded so its character column lines up: 4 bytes at 16
                // per row give 12 hex characters plus 36 spaces.
                hex.Append(' ', hexLen - hex.Length);
                characters.Append(' ', bytesPerRow - characters.Length);
                FlushLine();
            }
        }
        catch (Exception e)
        {
            // Any exception is turned into a message string instead of being thrown.
            return $"{GetType().Name}.ToString({bytesPerRow}) failed with {e.GetType().Name}: {e.Message}";
        }

        return rv.ToString();
    }

/*--------------------------------------------------------------------------------------------*/
    public override string ToString()
    {
        // Uses 16 bytes per row.
        return ToString(16);
    }
#endregion
}
