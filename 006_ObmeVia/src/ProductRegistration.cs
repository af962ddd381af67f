/*
 * Sequential layout of product registration details. Each string marshals as a native character
 * pointer, and MarketingConsent marshals as a single byte.
 */
namespace ObmeVia
{
  using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
  internal struct ProductRegistration
  {
    public string FirstName;

    public string LastName;

    public string Email;

    public string Country;

    public string AppVersion;

    public string OsName;

    public string OsVersion;

    public string Locale;

    [MarshalAs(UnmanagedType.I1)]
    public bool MarketingConsent;
  }
}
