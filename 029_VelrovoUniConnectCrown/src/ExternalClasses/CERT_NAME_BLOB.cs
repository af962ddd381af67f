/*
 * Declares interop calls into the Windows crypt32 library to encode an X.500 name string, create a
 * self-signed certificate from that encoded name and free a certificate context, plus the
 * length-and-pointer struct that carries the encoded name.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Velrovo.UniConnect.Crown.ExternalClasses
{
    internal class NativeMethods
    {
        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertCreateSelfSignCertificate(
            IntPtr hProv,
            ref CERT_NAME_BLOB pSubjectIssuerBlob,
            uint dwFlagsm, 
            ref CRYPT_KEY_PROV_INFO pKeyProvInfo,
            IntPtr pSignatureAlgorithm,
            IntPtr pStartTime,
            IntPtr pEndTime,
            IntPtr other);

        /// <summary>
        /// The encoded buffer is marshalled in and out, and pcbEncoded passes the buffer size in
        /// and receives the size needed or written.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CertStrToName(
            uint dwCertEncodingType,
            string pszX500,
            uint dwStrType,
            IntPtr pvReserved,
            [Out, In]
            byte[] pbEncoded,
            ref uint pcbEncoded,
            IntPtr other);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertFreeCertificateContext(IntPtr hCertStore);
    }

    internal struct CERT_NAME_BLOB : IDisposable
    {
        public int cbData;
        public IntPtr pbData;
        public void Dispose()
        {
            pbData = 0;
        }
    }

}
