/*
 * Wraps a six-byte hardware address with value equality, so instances compare and hash by their
 * bytes. Text output uses uppercase hex pairs joined by a chosen delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObmeVia
{
    public class MacAddress : IEquatable<MacAddress>
    {
        public byte[] Address { get; }

        /// <summary>
        /// Exactly six bytes are required, and a null array throws NullReferenceException. The
        /// array is stored without copying, so later changes to its bytes change the text, equality
        /// and hash.
        /// </summary>
        internal MacAddress(byte[] address)
        {
            if (address.Length != 6)
            {
                throw new ArgumentException("Address does not consist of 6 bytes");
            }

            Address = address;
        }

        public string ToString(string delimiter)
        {
            // BitConverter writes uppercase hex pairs joined by hyphens, so bytes 0A..0F with ""
            // give "0A0B0C0D0E0F" and with "." give "0A.0B.0C.0D.0E.0F".
            return BitConverter.ToString(Address).Replace("-", delimiter);
        }

        public override string ToString()
        {
            return ToString(":");
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MacAddress);
        }

        public bool Equals(MacAddress other)
        {
            // Compares byte by byte in order, which keeps it consistent with GetHashCode.
            return other != null && Address.SequenceEqual(other.Address);
        }

        public override int GetHashCode()
        {
            // Overflow wraps silently. Each byte is folded in order, so equal byte sequences
            // always give equal hashes.
            unchecked
            {
                int hash = -1984154133;
                foreach (byte b in Address)
                {
                    hash = hash * -1521134295 + b;
                }
                return hash;
            }
        }
    }
}
