using System.IO;
using Microsoft.Identity.Client;

namespace Velrovo.UniConnect.Teams
{
    /// <summary>
    /// Keeps the MSAL user token cache in a file, so a sign-in survives a restart.
    /// </summary>
    static class TokenCacheHelper
    {
        private static readonly object FileLock = new object();

        public static void EnableSerialization(ITokenCache tokenCache, string cacheFilePath)
        {
            tokenCache.SetBeforeAccess(args =>
            {
                lock (FileLock)
                {
                    args.TokenCache.DeserializeMsalV3(File.Exists(cacheFilePath) ? File.ReadAllBytes(cacheFilePath) : null);
                }
            });
            tokenCache.SetAfterAccess(args =>
            {
                // Written only when a token was added, refreshed or removed.
                if (args.HasStateChanged)
                {
                    lock (FileLock)
                    {
                        File.WriteAllBytes(cacheFilePath, args.TokenCache.SerializeMsalV3());
                    }
                }
            });
        }
    }
}
