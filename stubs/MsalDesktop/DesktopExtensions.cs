// Replacement for Microsoft.Identity.Client.Desktop, MSAL's embedded-browser extension. The embedded
// Windows browser is a host's part that is not here, so interactive sign-in keeps MSAL's own
// browser; silent sign-in from the token cache is unaffected.
namespace Microsoft.Identity.Client.Desktop
{
    public static class DesktopExtensions
    {
        public static PublicClientApplicationBuilder WithWindowsEmbeddedBrowserSupport(this PublicClientApplicationBuilder builder)
        {
            return builder;
        }
    }
}
