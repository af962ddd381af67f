using System.Linq;

namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Helper class to handle bit modifications in a value.
    /// </summary>
    public static class Bit
    {
        /// <summary>
        /// Sets the specified bit in a byte value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..7)</param>
        public static void Set(ref byte value, int bitNumber)
        {
            // Out-of-range bit numbers are handed to Validate before any shift is done.
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 7, nameof(Set));
            value |= (byte)(1 << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a byte value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..7)</param>
        /// <returns></returns>
        public static bool Get(byte value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 7, nameof(Get));
            // With int promotion, bit 7 of a byte tests as 128 > 0, so all eight bits read
            // correctly.
            return ((value & (1 << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a byte value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..7)</param>
        public static void Clear(ref byte value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 7, nameof(Clear));
            // 0xFF minus the bit is its complement within a byte, e.g. bit 2 gives 0xFB.
            value &= (byte)(0xFF - (1 << bitNumber));
        }

        /// <summary>
        /// Rotates all bits of the given value left
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateLeft(ref byte value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 7, nameof(RotateLeft));
            // The value is promoted to int and cast back to byte, which drops bits shifted past
            // bit 7. Example: 0x81 rotated left by 1 gives 0x03.
            value = (byte)((value << bitCount) | (value >> (8 - bitCount)));
        }

        /// <summary>
        /// Rotates all bits of the given value right
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateRight(ref byte value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 7, nameof(RotateRight));
            // The left shift by 8 - bitCount brings the low bits round to the top; bitCount 0
            // leaves the value unchanged.
            value = (byte)((value >> bitCount) | (value << (8 - bitCount)));
        }

        /// <summary>
        /// Sets the specified bit in a short value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..14)</param>
        public static void Set(ref short value, int bitNumber)
        {
            // Bit 15 is excluded because it is the sign bit of a short.
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 14, nameof(Set));
            value |= (short)(1 << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a short value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..14)</param>
        /// <returns></returns>
        public static bool Get(short value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 14, nameof(Get));
            return ((value & (1 << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a short value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..14)</param>
        public static void Clear(ref short value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 14, nameof(Clear));
            // The complement of the bit keeps the sign bit, so a negative value stays
            // negative.
            value &= (short)~(1 << bitNumber);
        }

        /// <summary>
        /// Sets the specified bit in a ushort value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..15)</param>
        public static void Set(ref ushort value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 15, nameof(Set));
            value |= (ushort)(1 << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a ushort value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..15)</param>
        /// <returns></returns>
        public static bool Get(ushort value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 15, nameof(Get));
            return ((value & (1 << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a ushort value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..15)</param>
        public static void Clear(ref ushort value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 15, nameof(Clear));
            value &= (ushort)(0xFFFF - (1 << bitNumber));
        }

        /// <summary>
        /// Rotates all bits of the given value left
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateLeft(ref ushort value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 15, nameof(RotateLeft));
            // Promoted to int and truncated by the cast; for example 0x8001 rotated left by 1
            // gives 0x0003.
            value = (ushort)((value << bitCount) | (value >> (16 - bitCount)));
        }

        /// <summary>
        /// Rotates all bits of the given value right
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateRight(ref ushort value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 15, nameof(RotateRight));
            value = (ushort)((value >> bitCount) | (value << (16 - bitCount)));
        }

        /// <summary>
        /// Sets the specified bit in a int value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..30)</param>
        public static void Set(ref int value, int bitNumber)
        {
            // Bit 31 is excluded because 1 << 31 is the int sign bit.
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 30, nameof(Set));
            value |= (1 << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a int value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..30)</param>
        /// <returns></returns>
        public static bool Get(int value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 30, nameof(Get));
            return ((value & (1 << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a int value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..30)</param>
        public static void Clear(ref int value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 30, nameof(Clear));
            // The complement mask keeps the sign bit on every call.
            value &= ~(1 << bitNumber);
        }

        /// <summary>
        /// Sets the specified bit in a uint value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..31)</param>
        public static void Set(ref uint value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 31, nameof(Set));
            // 1 << 31 is negative as an int, but the cast to uint gives 0x80000000, so bit 31 is
            // set correctly.
            value |= (uint)(1 << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a uint value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..31)</param>
        /// <returns></returns>
        public static bool Get(uint value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 31, nameof(Get));
            // The int shift is mixed with a uint, so both are widened to long; for bit 31 the int
            // value is negative.
            return ((value & (1 << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a uint value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..31)</param>
        public static void Clear(ref uint value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 31, nameof(Clear));
            // The unsigned literal keeps the shift in uint, so the mask is the exact complement of
            // the bit.
            value &= (0xFFFFFFFF - (0x1u  << bitNumber));
        }

        /// <summary>
        /// Rotates all bits of the given value left
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateLeft(ref uint value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 31, nameof(RotateLeft));
            // C# masks a uint shift count to 5 bits, so for bitCount 0 the right shift by 32
            // becomes a shift by 0 and the OR returns the value unchanged.
            value = (value << bitCount) | (value >> (32 - bitCount));
        }

        /// <summary>
        /// Rotates all bits of the given value right
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateRight(ref uint value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 31, nameof(RotateRight));
            // For bitCount 0 the shift by 32 masks to 0 and the result equals the input.
            value = (value >> bitCount) | (value << (32 - bitCount));
        }

        /// <summary>
        /// Sets the specified bit in a long value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..62)</param>
        public static void Set(ref long value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 62, nameof(Set));
            value |= (1L << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a long value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..62)</param>
        /// <returns></returns>
        public static bool Get(long value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 62, nameof(Get));
            return ((value & (1L << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a long value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..62)</param>
        public static void Clear(ref long value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 62, nameof(Clear));
            // The mask keeps the sign bit, so a negative long stays negative.
            value &= ~(1L << bitNumber);
        }

        /// <summary>
        /// Sets the specified bit in a ulong value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..63)</param>
        public static void Set(ref ulong value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 63, nameof(Set));
            value |= (1ul << bitNumber);
        }

        /// <summary>
        /// Gets the specified bit from a ulong value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..63)</param>
        /// <returns></returns>
        public static bool Get(ulong value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 63, nameof(Get));
            return ((value & (1ul << bitNumber)) > 0);
        }

        /// <summary>
        /// Clears the specified bit in a ulong value
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitNumber">Bit number (0..63)</param>
        public static void Clear(ref ulong value, int bitNumber)
        {
            Validate.IsInRange(nameof(bitNumber), bitNumber, 0, 63, nameof(Clear));
            value &= (0xFFFFFFFFFFFFFFFF - (1ul << bitNumber));
        }

        /// <summary>
        /// Rotates all bits of the given value left
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateLeft(ref ulong value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 63, nameof(RotateLeft));
            // A ulong shift count is masked to 6 bits, so bitCount 0 returns the value unchanged.
            value = (value << bitCount) | (value >> (64 - bitCount));
        }

        /// <summary>
        /// Rotates all bits of the given value right
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="bitCount">The number of bits to rotate</param>
        public static void RotateRight(ref ulong value, int bitCount)
        {
            Validate.IsInRange(nameof(bitCount), bitCount, 0, 63, nameof(RotateRight));
            value = (value >> bitCount) | (value << (64 - bitCount));
        }
    }
}
