using System.Security.Cryptography;

namespace Velrovo.UniConnect.Crown.ExternalClasses
{
    /// <summary>
    /// Decodes PEM key text into DER bytes and DER bytes into RSA providers, using the framework's
    /// PEM and ASN.1 readers. Every method returns null when the input cannot be decoded.
    /// </summary>
    internal static class OpenSslKey
    {
        internal static byte[] DecodeOpenSSLPrivateKey(string pem) => DecodePem(pem, "RSA PRIVATE KEY");

        internal static byte[] DecodeOpenSSLPublicKey(string pem) => DecodePem(pem, "PUBLIC KEY");

        internal static RSACryptoServiceProvider DecodeRSAPrivateKey(byte[] der) => Import(der, (rsa, d) => rsa.ImportRSAPrivateKey(d, out _));

        internal static RSACryptoServiceProvider DecodeX509PublicKey(byte[] der) => Import(der, (rsa, d) => rsa.ImportSubjectPublicKeyInfo(d, out _));

        private static byte[] DecodePem(string pem, string label)
        {
            if (string.IsNullOrEmpty(pem) || !PemEncoding.TryFind(pem, out var fields) || pem[fields.Label] != label)
            {
                return null;
            }
            return Convert.FromBase64String(pem[fields.Base64Data].ToString());
        }

        private static RSACryptoServiceProvider Import(byte[] der, Action<RSACryptoServiceProvider, byte[]> import)
        {
            if (der == null)
            {
                return null;
            }
            var rsa = new RSACryptoServiceProvider();
            try
            {
                import(rsa, der);
                return rsa;
            }
            catch (CryptographicException)
            {
                rsa.Dispose();
                return null;
            }
        }
    }

    /// <summary>
    /// Writes RSA keys as PEM text: the private key as PKCS#1 ("RSA PRIVATE KEY"), the public key
    /// as X.509 SubjectPublicKeyInfo ("PUBLIC KEY").
    /// </summary>
    internal static class PEM
    {
        internal static string ExportPrivateKey(RSACryptoServiceProvider csp) => csp.ExportRSAPrivateKeyPem();

        internal static string ExportPublicKey(RSACryptoServiceProvider csp) => csp.ExportSubjectPublicKeyInfoPem();
    }
}
