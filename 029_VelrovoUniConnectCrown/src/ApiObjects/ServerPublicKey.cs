/*
 * Holds the server's public key text, its format and a sequence number. On first use it builds an
 * RSA object from that text, then encrypts strings with it into Base64.
 */
using System.Security.Cryptography;
using Velrovo.UniConnect.Crown.ExternalClasses;

namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class ServerPublicKey : ApiObject
    {
        private RSACryptoServiceProvider? serverRsa;

        #region ApiObject Fields

        [ParsingTag("serverKey")]
        public string? ServerKey { get; set; }

        [ParsingTag("keyFormat")]
        public string? KeyFormat { get; set; }

        [ParsingTag("sequenceNumber")]
        public long SequenceNumber { get; set; }
        #endregion ApiObject Fields

        #region methods
        /// <summary>
        /// Built lazily and cached: the key text is decoded to DER bytes and loaded as an X.509
        /// public key. A null result throws CrownApiException, so any later call can only reuse a
        /// successfully built object. ServerKey must be set before the first access.
        /// </summary>
        internal RSACryptoServiceProvider? ServerRSA
        {
            get
            {
                if (serverRsa == null)
                {
                    byte[]? publicKeyAsDerByteArray = OpenSslKey.DecodeOpenSSLPublicKey(ServerKey!);
                    // Load DER-encoded public key into the RSA object
                    serverRsa = OpenSslKey.DecodeX509PublicKey(publicKeyAsDerByteArray);
                    if (serverRsa == null)
                    {
                        throw new CrownApiException("Failed to decode server public key.");
                    }
                }
                return serverRsa;
            }
        }

        /// <summary>
        /// The text is encoded as UTF-8 and encrypted with PKCS#1 v1.5 padding, which false selects
        /// over OAEP. Input must fit the key size less 11 bytes, so a 2048-bit key takes at most
        /// 245 bytes, or Encrypt throws.
        /// </summary>
        public string EncryptBase64(string stringToEncrypt)
        {
            byte[] r = ServerRSA!.Encrypt(System.Text.Encoding.UTF8.GetBytes(stringToEncrypt), false);
            return Convert.ToBase64String(r);
        }
        #endregion methods
    }
}
