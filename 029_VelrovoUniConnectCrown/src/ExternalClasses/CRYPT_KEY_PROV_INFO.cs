/*
 * Mirrors the Win32 CRYPT_KEY_PROV_INFO structure so that key-provider details can be marshalled
 * to native crypto calls. The struct uses sequential layout, so field order and types must match
 * the native definition.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Velrovo.UniConnect.Crown.ExternalClasses;

struct CRYPT_KEY_PROV_INFO
{
    /// <summary>
    /// LPWStr marshals the string as a pointer to null-terminated UTF-16 text.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string? pwszContainerName;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string? pwszProvName;
    public UInt32 dwProvType;
    public UInt32 dwFlags;
    public UInt32 cProvParam;
    public IntPtr rgProvParam;
    public UInt32 dwKeySpec;
}
