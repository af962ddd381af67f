using System.IO.Pipes;
using System.Reflection;
using System.Text;
using Backend.Tests.Crown;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Pjsip;
using Xunit;
using static Velrovo.IXNERO.Resources.Const;

namespace Backend.Tests.Client;

/// <summary>
/// The business layer's core as App.xaml.cs and the login screen drive it.
/// </summary>
[Collection("Client")]
public class IdentityTests(CrownTrust trust)
{
    private static IEnumerable<PROVISIONING> Provisionings => PROVISIONING.SelectBy(AppDb.Instance.DB);
    private static IEnumerable<ACCOUNT> AccountRows => ACCOUNT.SelectBy(AppDb.Instance.DB);

    [Fact]
    public void LoginStoresProvisioningAndLogsEveryAccountIn_WrongPasswordStoresNothing()
    {
        using var s = ClientSession.Started(trust);
        var refused = s.NewIdentity();
        Assert.False(s.Login(refused, "wrong"));
        Assert.Empty(Provisionings);
        Assert.Null(Identity.ProvisionedIdentity);

        var identity = s.NewIdentity();
        Assert.True(s.Login(identity, ClientSession.Password));
        var stored = Assert.Single(Provisionings);
        Assert.Equal((s.Server, "desk-7", 1), (stored.SERVER, stored.HOTDESKINGID, stored.PERSONID));
        Assert.Contains("<crown>", stored.LASTXML);
        Assert.Equal(new[] { 1, 2, 3 }, AccountRows.Select(a => a.ACCOUNT_TYPEID).Order());
        Assert.True(Settings.Instance.IsLockedValue("EnableChat"));
        Assert.True(identity.UserSettings.AllowRedirect);
        Assert.Same(identity, Identity.ProvisionedIdentity);
        Assert.True(identity.CrownApi.IsAPIUpAndRunning);
        Assert.All(identity.Accounts.Where(a => a is not LdapAccount), a => Assert.True(a.IsConnected, a.GetType().Name));
        Assert.True(identity.IsXmppOnline);
        Assert.Equal(("201", "anna@localhost"), (identity.PhoneNumber, identity.JID));
    }

    [Fact]
    public void ProvisioningLinkLogsInWithItsTokenOnce_AfterAnInvalidOneThePreviousAccountLogsInAgain()
    {
        using var s = ClientSession.LoggedIn(trust);
        var previous = s.Identity;
        var url = $"uniconnects://{s.Server}/desk-7?user=anna&Token=link-anna-1&DeviceType=Velrovo MF-WIN";
        Assert.False(CommunicationControl.LinkAlreadyUsed(url));

        // As App.HandleStartup does for an unused link.
        Identity Link()
        {
            var identity = s.NewIdentity();
            identity.IsConnecting = true;
            identity.ResetProvisioning();
            DBCleaner.Instance.ResetAll();
            identity.LoginFinished += (_, e) => { if (e.Success) CommunicationControl.MarkLinkAsClicked(url); };
            return identity;
        }
        Assert.False(s.Login(Link(), "link-unknown"));
        // OK on the invalid-link prompt reopens the previous account's window, which logs in there.
        Assert.True(s.Login(previous, ClientSession.Password));
        var stored = Assert.Single(Provisionings);
        Assert.All(AccountRows, a => Assert.Equal(stored.PROVISIONINGID, a.PROVISIONINGID));
        Assert.Equal(3, AccountRows.Count());

        var linked = Link();
        Assert.True(s.Login(linked, "link-anna-1"));
        Assert.True(CommunicationControl.LinkAlreadyUsed(url));
        Assert.Same(linked, Identity.ProvisionedIdentity);
    }

    [Fact]
    public void StoredProvisioningLogsInWithoutAsking_StopLogsOut()
    {
        using var s = ClientSession.LoggedIn(trust);
        s.Identity.Logout();
        // A new start: the provisioned identity comes from the database.
        typeof(Identity).GetField("provisionedIdentity", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        CommunicationControl.StartBusinessLayer();
        var identity = Identity.ProvisionedIdentity!;
        Assert.NotSame(s.Identity, identity);
        Assert.True(s.Await(identity, identity.AutoLogin));
        Assert.True(identity.CrownApi.IsAPIUpAndRunning);
        Assert.True(identity.Accounts.OfType<SipAccount>().Single().IsConnected);

        CommunicationControl.StopBusinessLayer();
        Assert.False(identity.IsLoggedIn);
        Assert.Null(identity.CrownApi);
        Assert.Empty(identity.Accounts);
        Assert.False(SIP.IsRunning);
    }

    [Fact]
    public void ResetDeactivatesThePreviousProvisioningAndAccounts()
    {
        using var s = ClientSession.LoggedIn(trust);
        new Identity().ResetProvisioning();
        DBCleaner.Instance.ResetAll();
        Assert.Empty(Provisionings);
        Assert.Empty(AccountRows);
        Assert.Null(Identity.ProvisionedIdentity);
        Assert.False(s.Identity.IsLoggedIn);
        Assert.False(Settings.Instance.IsLockedValue("EnableChat"));
    }

    [Fact]
    public void NumberHandedOverBySecondStartIsDialled()
    {
        const string busy = """
            <recv request="INVITE"/>
            <send><![CDATA[
            SIP/2.0 486 Busy Here
            [last_Via:]
            [last_From:]
            [last_To:];tag=[pid]SIPpTag01[call_number]
            [last_Call-ID:]
            [last_CSeq:]
            Content-Length: 0

            ]]></send>
            <recv request="ACK"/>
            """;
        using var s = ClientSession.LoggedIn(trust, sippOnInvite: busy);
        CommunicationControl.StartBusinessLayer();
        try
        {
            // As App.CallNumberInRunningApp writes it.
            using (var pipe = new NamedPipeClientStream(".", CommunicationControl.CallToPipeName, PipeDirection.Out))
            {
                pipe.Connect(5000);
                var bytes = new UnicodeEncoding().GetBytes("+4930555123");
                pipe.Write([(byte)(bytes.Length / 256), (byte)(bytes.Length & 255), .. bytes]);
            }
            for (var until = DateTime.Now.AddSeconds(10); !s.Sipp.Trace.Contains("INVITE sip:+4930555123@"); Thread.Sleep(50))
                Assert.True(DateTime.Now < until, "no INVITE reached sipp");
        }
        finally
        {
            CommunicationControl.StopBusinessLayer();
        }
    }

    [Fact]
    public void CrashMailIsWritten_ErrorMailReportsItsFailureWithoutWmi()
    {
        using var s = ClientSession.LoggedIn(trust);
        var eml = Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, FilesAndFolders.LOGDB_FILENAME + ".eml");
        using var mail = new MailGenerator();
        mail.GenerateCrashMail(s.Identity);
        var text = File.ReadAllText(eml);
        Assert.Contains("Crash report - Service-ID:", text);
        Assert.Contains("Loginname: anna", text);
        Assert.DoesNotContain("From:", text);

        // The error mail's body reads the Windows version through WMI, which only Windows has.
        var reported = new TaskCompletionSource<string>();
        ItemEventHandler<string> handler = (_, e) => reported.TrySetResult(e.Item);
        ErrorReporter.Instance.ShowErrorMessage += handler;
        mail.GetClientLog(s.Identity);
        mail.GenerateErrorMail(s.Identity, "Call quality", "Echo on the line");
        Assert.True(reported.Task.Wait(10000));
        ErrorReporter.Instance.ShowErrorMessage -= handler;
        Assert.Equal("Error sending mail", reported.Task.Result);
        Assert.Contains("Error sending mail", ErrorReporter.Instance.GetErrorList());
    }

    [Fact]
    public void GoodStartIsReportedToTheLauncher()
    {
        // An installation as the launcher makes it: the app in <product>/bin (here the test host's
        // folder, so the product folder is "Debug"), the launcher's files in their own folder.
        var launcher = Directory.CreateTempSubdirectory("launcher").FullName;
        var found = Path.Combine(App.Assemblies.Exe.Folder, "..", "Debug" + "_localConfig.xml");
        var saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelrovoTest", "Debug", "Debug_localConfig.xml");
        File.WriteAllText(Path.Combine(launcher, "launcher.xml"),
            $"<LauncherConfigFile><DownloadSource>{launcher}</DownloadSource><CompanyName>VelrovoTest</CompanyName><ProductFolder>Debug</ProductFolder></LauncherConfigFile>");
        File.WriteAllText(found, $"<LocalConfigFile><LauncherLocation>{launcher}</LauncherLocation><LastStartupOk>false</LastStartupOk></LocalConfigFile>");
        Directory.CreateDirectory(Path.GetDirectoryName(saved)!);
        try
        {
            CommunicationControl.StartBusinessLayer();
            CommunicationControl.StopBusinessLayer();
            Assert.Contains("<LastStartupOk>true</LastStartupOk>", File.ReadAllText(saved));
        }
        finally
        {
            File.Delete(found);
            Directory.Delete(launcher, true);
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(saved))!, true);
        }
    }
}
