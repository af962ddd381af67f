// Stand-in for the phone system's server API as part 029 (Velrovo.UniConnect.Crown) speaks it:
// one POST endpoint taking a form field "request" with the XML envelope, the RSA sign-up and
// login handshake, tokens that expire, object lists with long polling, and the commands; on the
// same host the provisioning service (Provisioning.cs).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace CrownServer;

public sealed partial class CrownServer : IDisposable
{
    public const string Namespace = "http://www.pbx-server.example/api/1.0";
    public const string EndpointPath = "/ajax/api/post.xml";

    private class ApiLogin { public string Name; public PbxState.UserInfo User; public RSA ClientKey; public string Description; public byte[] Nonce; }
    private class Token { public ApiLogin Login; public DateTime ValidUntil; }

    private readonly RSA serverKey = RSA.Create(2048);
    private readonly HashSet<long> openSequenceNumbers = new();
    private readonly Dictionary<string, ApiLogin> apiLogins = new();
    private readonly Dictionary<string, Token> tokens = new();
    private readonly HttpsServer http;
    private readonly Provisioning provisioning;
    private long sequence;

    public PbxState State { get; }
    public int Port => http.Port;
    public TimeSpan LongPollHold { get; set; } = TimeSpan.FromSeconds(25);

    public CrownServer(int port, string dataFile, X509Certificate2 certificate)
    {
        var data = XDocument.Load(dataFile).Root;
        State = new PbxState(data);
        provisioning = new Provisioning(data);
        http = new HttpsServer(port, certificate, Handle);
    }

    /// <summary>Lets every issued token run out, as the passing of time would.</summary>
    public void ExpireTokens()
    {
        lock (tokens) foreach (var t in tokens.Values) t.ValidUntil = DateTime.UtcNow.AddSeconds(-1);
    }

    /// <summary>Forgets every issued token, as a server restart would.</summary>
    public void RevokeTokens()
    {
        lock (tokens) tokens.Clear();
    }

    private async Task<HttpReply> Handle(string path, string body, CancellationToken cancel)
    {
        if (path.Split('?')[0] == Provisioning.Path) return provisioning.Handle(body);
        if (path.Split('?')[0] == TeamExportPath) return TeamExport(body);
        if (path.Split('?')[0] != EndpointPath) return new HttpReply(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        var field = body.Split('&').Select(p => p.Split('=', 2)).FirstOrDefault(p => p[0] == "request");
        if (field == null || field.Length < 2) return Xml(Error("Form field \"request\" missing."));
        XElement request;
        try { request = XElement.Parse(Uri.UnescapeDataString(field[1].Replace('+', ' '))); }
        catch (Exception e) { return Xml(Error("Malformed request: " + e.Message)); }
        foreach (var e in request.DescendantsAndSelf()) { e.Name = e.Name.LocalName; e.Attributes().Where(a => a.IsNamespaceDeclaration).Remove(); }
        var method = request.Element("method")?.Value ?? "";
        var p = request.Element(method) ?? new XElement(method);
        try
        {
            switch (method)
            {
                case "requestPublicKey": return Xml(PublicKey(p));
                case "signup": return SignUp(p);
                case "requestAuthenticationChallenge": return Challenge(p);
                case "requestAuthenticationToken": return AuthToken(p);
            }
            var tokenText = request.Element("authentication")?.Element("authenticationToken")?.Value;
            Token token;
            lock (tokens) tokens.TryGetValue(tokenText ?? "", out token);
            if (token == null) return Unauthorized();
            if (token.ValidUntil < DateTime.UtcNow)
            {
                // An expired token gets a fresh challenge instead of the result.
                return Xml(new XElement("authenticationChallenge", NewNonce(token.Login)));
            }
            if (method == "downloadVoiceBoxMessage")
            {
                var content = State.VoiceBoxMessageContent(PbxState.L(p, "voiceBoxMessageId") ?? 0);
                if (content == null) return Xml(Error("Unknown voice box message."));
                return new HttpReply(200, "audio/wav", content);
            }
            if (method == "requestObjectList")
            {
                return Xml(await State.ObjectList(p, token.Login.User, LongPollHold, cancel));
            }
            return Xml(State.Command(method, p, token.Login.User));
        }
        catch (PbxException e)
        {
            return Xml(Error(e.Message));
        }
    }

    private XElement PublicKey(XElement p)
    {
        if ((p.Element("keyFormat")?.Value ?? "PEM") != "PEM") throw new PbxException("Only key format PEM is served.");
        long number;
        lock (openSequenceNumbers) { number = ++sequence; openSequenceNumbers.Add(number); }
        return new XElement("requestPublicKeyResponse",
            new XElement("serverKey", serverKey.ExportSubjectPublicKeyInfoPem()),
            new XElement("keyFormat", "PEM"),
            new XElement("sequenceNumber", number));
    }

    private HttpReply SignUp(XElement p)
    {
        lock (openSequenceNumbers)
        {
            // A key handed out once may serve for several sign-ups of the same client.
            if (!openSequenceNumbers.Contains(PbxState.L(p, "sequenceNumber") ?? -1)) throw new PbxException("Unknown sequence number.");
        }
        if (p.Element("transformation")?.Value != "RSA/NONE/PKCS1Padding") throw new PbxException("Unsupported transformation.");
        string password;
        try { password = Encoding.UTF8.GetString(serverKey.Decrypt(Convert.FromBase64String(p.Element("password")?.Value ?? ""), RSAEncryptionPadding.Pkcs1)); }
        catch (Exception) { throw new PbxException("Password could not be decrypted."); }
        var user = State.FindUser(p.Element("loginname")?.Value);
        if (user == null || user.Password != password) return Unauthorized();
        var clientKey = RSA.Create();
        try { clientKey.ImportFromPem(p.Element("clientKey")?.Value ?? ""); }
        catch (Exception) { throw new PbxException("Client key could not be read."); }
        var login = new ApiLogin { User = user, ClientKey = clientKey, Description = p.Element("description")?.Value ?? "" };
        lock (apiLogins)
        {
            login.Name = $"{user.LoginName}.api{apiLogins.Count + 1}";
            apiLogins[login.Name] = login;
        }
        return Xml(new XElement("signupResponse", new XElement("apiLoginname", login.Name)));
    }

    private HttpReply Challenge(XElement p)
    {
        ApiLogin login;
        lock (apiLogins) apiLogins.TryGetValue(p.Element("loginname")?.Value ?? "", out login);
        if (login == null) return Unauthorized();
        return Xml(new XElement("authenticationChallenge", NewNonce(login), new XElement("acceptedHashMethods", "RSA")));
    }

    private XElement NewNonce(ApiLogin login)
    {
        var nonce = RandomNumberGenerator.GetBytes(32);
        lock (apiLogins) login.Nonce = nonce;
        return new XElement("authenticationNonce", Convert.ToBase64String(login.ClientKey.Encrypt(nonce, RSAEncryptionPadding.Pkcs1)));
    }

    private HttpReply AuthToken(XElement p)
    {
        ApiLogin login;
        lock (apiLogins) apiLogins.TryGetValue(p.Element("loginname")?.Value ?? "", out login);
        if (login == null || p.Element("hashMethod")?.Value != "RSA") return Unauthorized();
        byte[] answer;
        try { answer = serverKey.Decrypt(Convert.FromBase64String(p.Element("authenticationKey")?.Value ?? ""), RSAEncryptionPadding.Pkcs1); }
        catch (Exception) { return Unauthorized(); }
        lock (apiLogins)
        {
            if (login.Nonce == null || !CryptographicOperations.FixedTimeEquals(answer, login.Nonce)) return Unauthorized();
            login.Nonce = null;
        }
        var token = new Token { Login = login, ValidUntil = DateTime.UtcNow.Add(State.TokenLifetime) };
        var text = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
        lock (tokens) tokens[text] = token;
        State.SetOnline(login.User.PersonId);
        return Xml(new XElement("requestAuthenticationTokenResponse",
            new XElement("authentication",
                new XElement("authenticationToken", text),
                new XElement("validUntil", new DateTimeOffset(token.ValidUntil).ToUnixTimeMilliseconds()))));
    }

    private static XElement Error(string message) => new("error", new XElement("message", message));

    private static HttpReply Unauthorized() => Xml(Error("Unauthorized"), 401);

    private static HttpReply Xml(XElement content, int status = 200)
    {
        XNamespace ns = Namespace;
        var root = new XElement("apiResponse", content);
        foreach (var e in root.DescendantsAndSelf()) e.Name = ns + e.Name.LocalName;
        return new HttpReply(status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)));
    }

    public void Dispose()
    {
        http.Dispose();
        State.Dispose();
    }

    /// <summary>
    /// Makes a certificate authority and a server certificate for 127.0.0.1 and localhost signed
    /// by it. Whoever talks to the server must trust the authority.
    /// </summary>
    public static X509Certificate2 CreateCertificate(out X509Certificate2 authority)
    {
        using var caKey = RSA.Create(2048);
        var caRequest = new CertificateRequest($"CN=CrownServer test authority {Guid.NewGuid():N}", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
        caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        using var ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        authority = X509CertificateLoader.LoadCertificate(ca.RawData);
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var issued = request.Create(ca, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddDays(300), RandomNumberGenerator.GetBytes(8));
        using var withKey = issued.CopyWithPrivateKey(key);
        return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
    }
}

public class PbxException(string message) : Exception(message);
