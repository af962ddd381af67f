/*
 * Keeps an RSA key pair as serializable private and public key strings, alongside a live provider
 * that is never serialized. ClientRSA builds the provider lazily by decoding PrivateKey.
 * GenerateKeyPair instead creates a new provider and fills both strings from it. Disposal releases
 * the provider.
 */
using System;
using System.Security.Cryptography;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.ExternalClasses;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown {
  /// <summary>
  /// Holds the rsa key-pair for secure client-server communication.
  /// </summary>
  [Serializable]
  public class ClientKeyPair : ApiDisposable {
    /// <summary>
    /// The private key. 
    /// </summary>
    public string PrivateKey { get; set; } = "";

    /// <summary>
    /// The public key.
    /// </summary>
    public string PublicKey { get; set; } = "";

    /// <summary>
    /// Not serialized, so after deserialization this is null and ClientRSA rebuilds it from
    /// PrivateKey.
    /// </summary>
    [NonSerialized]
    private RSACryptoServiceProvider clientRsa;

    internal RSACryptoServiceProvider ClientRSA {
      get {
        CheckDisposed();
        if (clientRsa == null) {
          // Decoding runs in two steps, from key text to key bytes and from bytes to a provider; a
          // null provider throws instead of being cached.
          byte[] priKeyBytes = OpenSslKey.DecodeOpenSSLPrivateKey(PrivateKey);
          clientRsa = OpenSslKey.DecodeRSAPrivateKey(priKeyBytes);
          if (clientRsa == null) { throw new CrownApiException("Failed to decode client private key."); }
        }

        return clientRsa;
      } 
    }


    /// <summary>
    /// Create a new pair of rsa keys.
    /// </summary>
    public void GenerateKeyPair() {
      CheckDisposed();
      // Does nothing if a provider already exists, whether generated or decoded, so the existing
      // key strings stay unchanged.
      if (clientRsa == null) {
        Log.Debug("Generating client keys.", null, Tag.DEBUG);
        clientRsa = new RSACryptoServiceProvider(2048);
        PrivateKey = PEM.ExportPrivateKey(clientRsa);
        PublicKey = PEM.ExportPublicKey(clientRsa);
      }
    }

    protected override void DoDispose() {
      Log.Debug("Disposing ClientkeyPair.", null, Tag.DISPOSE);
      if (clientRsa != null) { 
        clientRsa.Dispose(); 
      }
    }
  }
}
