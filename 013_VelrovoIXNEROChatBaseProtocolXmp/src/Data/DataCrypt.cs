/*
 * Reversibly scrambles strings. Text becomes UTF-16 little-endian bytes, each byte is XORed with
 * 0xAA, and the result is Base64-encoded. Decrypt runs the same steps in reverse, since XOR with
 * one value undoes itself.
 */
using System.Text;
using Velrovo.IXNERO.ChatBase.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data
{
    public class DataCrypt : IDataCrypt
    {
        public string Encrypt(string ? data)
        {
            List<byte> payload = Encoding.Unicode.GetBytes(data).ToList();
            List<byte> encrypted = new();

            // Example: "A" gives bytes 0x41,0x00, which become 0xEB,0xAA and encode as "66o=".
            payload.ForEach(by => { encrypted.Add((byte)(by ^ 0xAA)); });

            return Convert.ToBase64String(encrypted.ToArray());
        }

        public string? Decrypt(string? data) 
        {
            // Encrypt("") yields "", but decrypting it yields null rather than "".
            if(string.IsNullOrEmpty(data))
            {
                return null;
            }

            List<byte> payload = Convert.FromBase64String(data).ToList();
            List<byte> decrypted = new();

            payload.ForEach(by => { decrypted.Add((byte)(by ^ 0xAA)); });

            return Encoding.Unicode.GetString(decrypted.ToArray());
        }
    }
}
