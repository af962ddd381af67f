/*
 * Builds .eml mail drafts (error reports, crash reports, callback requests and call notes), saves
 * them in the roaming app folder and opens each one with the shell's default handler. Error and
 * crash reports pass through PrepareLog, which snapshots the log database into the log folder,
 * waits on GotClientLog for the client log, zips the folder, deletes it and addresses the message.
 * After saving, RemoveSender and, for call mails, RemoveRecipient rewrite the file to strip header
 * lines. logFileZip and logMailPathName are written by PrepareLog and read right after it, so they
 * describe only the latest report. Dispose sets and releases the event so no thread stays blocked
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.Resources;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.Resources.Properties;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class MailGenerator : IDisposable
    {
        /// <summary>
        /// Starts unsignaled. PrepareLog's WaitOne blocks until GetClientLog, GenerateCrashMail or
        /// Dispose calls Set. Because it auto-resets, one Set releases one wait, so each error
        /// report needs its own Set beforehand.
        /// </summary>
        private readonly AutoResetEvent GotClientLog = new AutoResetEvent(false);
        /// <summary>
        /// Written by PrepareLog. It is then used as the target of Save, RemoveSender and
        /// Process.Start for the same report.
        /// </summary>
        private string logMailPathName;
        private string logFileZip;
        /// <summary>
        /// Overwritten by every mail method before it builds a message.
        /// </summary>
        private MailAddress senderAddress;

        private readonly string logFilePath;

        private readonly string igelLog;

        private readonly string logFolder;

        private bool disposedValue;

        public MailGenerator()
        {
            logFilePath = FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME;

            // Logs and the client log go into the "log" subfolder. The zip and .eml files are
            // written one level up, so zipping the folder never includes them.
            logFolder = Path.Combine(logFilePath, "log");
            igelLog = Path.Combine(logFolder, FilesAndFolders.IGELLOG_FILENAME);

            // CreateDirectory does nothing when the folder exists. PrepareLog deletes the folder
            // later, and GetClientLog creates it again.
            Directory.CreateDirectory(logFolder);
        }

        /// <summary>
        /// Returns at once; the report is built inside Delayed.RunParallel. Any exception is logged
        /// and shown through ErrorReporter instead of reaching the caller.
        /// </summary>
        public void GenerateErrorMail(IErrorLogProvider errorLogProvider, string errorCategory, string errorDescriptionText, ICallHistoryEntry callHistoryEntry = null, bool loadEventLog = false)
        {
            // build and export the mail parallel to the gui but with lower priority
            Delayed.RunParallel(() =>
            {
                // Next(9999) yields 0 to 9998, and "D4" pads it, so 42 becomes "0042". The same ID
                // appears in the subject and body so the two can be matched.
                var serviceId = new Random().Next(9999).ToString("D4");
                Log.Info($"Generating error report mail: {nameof(serviceId)}={serviceId};", tag: Tag.Mail);
        
                try
                {
                    if (loadEventLog)
                    {
                        // The body later reads CommunicationControl.EventLogEntries, so the
                        // optional reload has to happen before GenerateMailBody.
                        CommunicationControl.LoadEventLog();
                    }
                    // Blocks until GotClientLog is set.
                    var mail = PrepareLog(errorLogProvider);
                    // The warning sign U+2672 in the category is written as "(!)" in the subject.
                    mail.Subject = $"Windows {Properties.Resources.ErrorReport}: Service-ID: {serviceId} - {errorCategory.Replace("\u26A0", "(!)")} - {Identity.ProvisionedIdentity.ServerName}";
                    mail.IsBodyHtml = false;
                    var body = GenerateMailBody(errorLogProvider, serviceId, errorCategory, errorDescriptionText, callHistoryEntry);
                    mail.Body = body;

                    // The zip exists only when the log folder held files at zipping time.
                    if (File.Exists(logFileZip))
                    {
                        mail.Attachments.Add(new Attachment(logFileZip));
                    }

                    // Save writes the complete message first. RemoveSender then rereads and
                    // rewrites that file, so the two calls must stay in this order.
                    mail.Save(logMailPathName);
                    RemoveSender(logMailPathName);
                    // Runs only when a call entry was given. It sends the same plain-text body for
                    // that call's CrownCallId.
                    callHistoryEntry?.Identity.SendProblemReport(callHistoryEntry.CrownCallId, body);
                    // UseShellExecute opens the .eml with whatever program handles that file type.
                    Process.Start(new ProcessStartInfo { FileName = logMailPathName, UseShellExecute = true });
                    // Disposing the message also disposes its attachments, which releases the zip
                    // file.
                    mail.Dispose();
                }
                catch (Exception exception)
                {
                    Log.Error("Error creating mail.", null, Tag.Mail, null, exception);
                    ErrorReporter.Instance.ReportError(Properties.Resources.ErrorSendingMail);
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, unlike the other generators.
        /// </summary>
        public void GenerateCrashMail(Identity identity)
        {
            var serviceId = new Random().Next(9999).ToString("D4");
            Log.Info($"Generating error report mail: {nameof(serviceId)}={serviceId};", tag: Tag.Mail);

            // build the mail
            try
            {
                // Signals the event itself so the wait in PrepareLog returns immediately instead
                // of waiting for GetClientLog.
                GotClientLog.Set();
                var mail = PrepareLog(identity);
                mail.Subject = $"Windows {Properties.Resources.CrashReport} - Service-ID: {serviceId} - {Identity.ProvisionedIdentity.ServerName}";
                mail.IsBodyHtml = false;
                
                mail.Body = Brandings.CompanyName + " " + Brandings.ProductName + "\r\n" +
                            "App Version: " + App.Assemblies.Exe.Version3 + "\r\n" +
                            "Service-ID: " + serviceId + "\r\n" +
                            "Loginname: " + identity.Username;


                // Each event-log entry is appended after a blank line, as its time followed by its
                // message.
                foreach (var eve in CommunicationControl.EventLogEntries)
                {
                    mail.Body += $"{Environment.NewLine}{Environment.NewLine}{eve.TimeGenerated}:{Environment.NewLine}{eve.Message}";
                }

                if (File.Exists(logFileZip))
                    mail.Attachments.Add(new Attachment(logFileZip));

                mail.Save(logMailPathName);
                RemoveSender(logMailPathName);

                Process.Start(new ProcessStartInfo { FileName = logMailPathName, UseShellExecute = true });


            }
            catch (Exception exception)
            {
                Log.Error("Error creating mail.", null, Tag.Mail, null, exception);
                ErrorReporter.Instance.ReportError(Properties.Resources.ErrorSendingMail);
            }
        }

        /// <summary>
        /// Fills the HTML person and body templates with the caller details and saves the result as
        /// a fixed-name draft. The sender and recipient headers are then removed.
        /// </summary>
        public void GenerateCallbackMail(Identity identity, string name, string company, string phoneNumber, string date)
        {
            // build and export the mail parallel to the gui but with lower priority so the the config is avaiable
            Delayed.RunParallel(() =>
            {
                try
                {
                    var listEntryFormat = "<td class='tdleft'>" + Properties.Resources.CallbackNote + "</td>\r\n" +
                                          "<td class='tdright' style='max-width:300pt;font-size:11pt;'>";

                    // Color.ToString gives "#AARRGGBB", and Substring(3) drops "#" and the alpha
                    // byte, so "#FF1A2B3C" becomes "1A2B3C". User-supplied values are
                    // HTML-encoded; resource texts are inserted as they are. Replacing "{1}" does
                    // not touch "{10}", because "{10}" does not contain "{1}".
                    var bodyPerson = Const.Strings.HTML.CALL_MAIL_PERSON.Replace("{0}", ((Color)Application.Current.FindResource("ColorPrimary")).ToString().Substring(3))
                        .Replace("{1}", Properties.Resources.CallbackHeader)
                        .Replace("{2}", Properties.Resources.CallbackCaller)
                        .Replace("{3}", HtmlEncode(name))
                        .Replace("{4}", Properties.Resources.CallbackCompany)
                        .Replace("{5}", HtmlEncode(company))
                        .Replace("{6}", Properties.Resources.CallbackNumber)
                        .Replace("{7}", HtmlEncode(phoneNumber))
                        .Replace("{8}", Properties.Resources.CallbackWhen)
                        .Replace("{9}", HtmlEncode(date))
                        .Replace("{10}", listEntryFormat);
                    // {0} is the colour, {1} the person block and {2} the notes section, which
                    // stays empty for a callback.
                    var mailBody = Const.Strings.HTML.CALL_MAIL_BODY
                        .Replace("{0}", ((Color)Application.Current.FindResource("ColorPrimary")).ToString().Substring(3))
                        .Replace("{1}", bodyPerson)
                        .Replace("{2}", "");

                    // Uses a placeholder address when the identity has no email, because
                    // MailMessage requires a sender.
                    senderAddress = identity.Email != null ? new MailAddress(identity.Email) : new MailAddress("Please_Select_A_Mail_Address@mail.org");

                    // The recipient is also a placeholder; RemoveRecipient strips the To header
                    // after saving.
                    var mail = new MailMessage(senderAddress, new MailAddress("Please_Select_A_Mail_Address@mail.org"));
                    mail.Body = mailBody;
                    mail.IsBodyHtml = true;
                    mail.BodyEncoding = System.Text.Encoding.UTF8;
                    mail.Subject = Properties.Resources.CallbackHeader;
                    mail.SubjectEncoding = System.Text.Encoding.UTF8;

                    // call mail always has the same path
                    var mailPath = Path.Combine(logFilePath, "callbackmail.eml");
                    // Overwrites any callbackmail.eml left from an earlier call before both header
                    // removals rewrite it.
                    mail.Save(mailPath);
                    RemoveSender(mailPath);
                    RemoveRecipient(mailPath);
                    Process.Start(new ProcessStartInfo { FileName = mailPath, UseShellExecute = true });
                }
                catch (Exception exception)
                {
                    Log.Error("Error creating callback-mail.", null, Tag.Mail, null, exception);
                    ErrorReporter.Instance.ReportError(Properties.Resources.ErrorSendingMail);
                }
            });
        }

        /// <summary>
        /// Runs on Task.Run. Builds one person block per call contact, followed by the journal
        /// notes.
        /// </summary>
        public void GenerateCallNotesMail(Identity identity, CallJournal callJournal, ICallHistoryEntry entry)
        {
            Task.Run(() =>
            {
                try
                {
                    // This row is labelled with the Author resource but holds the journal's
                    // ProjectCode. It fills placeholder {10} in every contact block.
                    var projectNumber = $"<td class='tdleft'>{Properties.Resources.Author}</td>\r\n<td class='tdright'>{HtmlEncode(callJournal.ProjectCode)}</td></tr>";
                    var noteText = "<br/><br/>";
                    // Each line of the details becomes an encoded line plus "<br/>". For example,
                    // "a\nb" gives "<br/><br/>a<br/>b<br/>".
                    foreach (var note in callJournal.Details.Split('\n'))
                        noteText += $"{HtmlEncode(note)}<br/>";

                    var mailBody = Const.Strings.HTML.CALL_MAIL_BODY;

                    var currentFormat = projectNumber;
                    var senders = "";
                    // With no contacts, senders stays empty and {1} is replaced by nothing.
                    foreach (var contact in entry.CallContacts)
                    {
                        senders += Const.Strings.HTML.CALL_MAIL_PERSON
                                .Replace("{1}", Properties.Resources.CallInfoHeader)
                                .Replace("{2}", Properties.Resources.CallbackCaller)
                                .Replace("{3}", HtmlEncode(contact.DisplayName))
                                .Replace("{4}", Properties.Resources.CallbackCompany)
                                .Replace("{5}", HtmlEncode(contact.CompanyName))
                                .Replace("{6}", Properties.Resources.CallbackNumber)
                                .Replace("{7}", HtmlEncode(contact.DisplayLine2))
                                .Replace("{8}", Properties.Resources.CallbackWhen)
                                .Replace("{9}", HtmlEncode(entry.StartTimeString))
                                .Replace("{10}", currentFormat);
                    }

                    mailBody = mailBody
                        .Replace("{0}", ((Color)Application.Current.FindResource("ColorPrimary")).ToString().Substring(3))
                        .Replace("{1}", senders)
                        .Replace("{2}", noteText);

                    senderAddress = identity.Email != null ? new MailAddress(identity.Email) : new MailAddress("Please_Select_A_Mail_Address@mail.org");
                    var mail = new MailMessage(senderAddress, new MailAddress("Please_Select_A_Mail_Address@mail.org"));
                    mail.Body = mailBody;
                    mail.IsBodyHtml = true;
                    mail.BodyEncoding = System.Text.Encoding.UTF8;
                    mail.Subject = Properties.Resources.CallNotesSubject;
                    mail.SubjectEncoding = System.Text.Encoding.UTF8;

                    // call mail always has the same path
                    var mailPath = Path.Combine(logFilePath, "callinfomail.eml");
                    mail.Save(mailPath);
                    RemoveSender(mailPath);
                    RemoveRecipient(mailPath);
                    Process.Start(new ProcessStartInfo { FileName = mailPath, UseShellExecute = true });
                }
                catch (Exception exception)
                {
                    Log.Error("Error creating callback-mail.", null, Tag.Mail, null, exception);
                    ErrorReporter.Instance.ReportError(Properties.Resources.ErrorSendingMail);
                }
            });
        }

        /// <summary>
        /// Treats null as empty and escapes characters such as &lt;, &gt;, &amp; and quotes, so
        /// user text shows as text inside the HTML templates.
        /// </summary>
        private static string HtmlEncode(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// Deletes everything from the first "From:" up to the first "To:", which removes the From
        /// header line. For "From: a@b\r\nTo: c@d", indexFrom is 0 and the count is 11, leaving
        /// "To: c@d". This relies on "From:" appearing before "To:" in the saved file.
        /// </summary>
        private void RemoveSender(string filename)
        {
            var fileReader = new StreamReader(filename);
            var text = fileReader.ReadToEnd();

            // remove "From:" text
            var indexFrom = text.IndexOf("From:");
            var indexTo = text.IndexOf("To:") - indexFrom;
            text = text.Remove(indexFrom, indexTo);

            // The reader has to be closed before StreamWriter reopens the same file for
            // overwriting. Otherwise the open would fail with a sharing conflict.
            fileReader.Close();

            var fileWriter = new StreamWriter(filename);
            fileWriter.Write(text);
            fileWriter.Close();
        }

        /// <summary>
        /// Deletes everything from the first "To:" up to the first "Date:". It needs "To:" to
        /// appear before "Date:", as in the header written by Save.
        /// </summary>
        private void RemoveRecipient(string filename)
        {
            var fileReader = new StreamReader(filename);
            var text = fileReader.ReadToEnd();

            // remove "To:" text
            var indexTo = text.IndexOf("To:");
            var indexDate = text.IndexOf("Date:") - indexTo;
            text = text.Remove(indexTo, indexDate);

            fileReader.Close();

            var fileWriter = new StreamWriter(filename);
            fileWriter.Write(text);
            fileWriter.Close();
        }

        /// <summary>
        /// Fetches the client log in the background and writes it to igelLog. It then sets
        /// GotClientLog whether or not the fetch worked, so PrepareLog's wait always ends.
        /// </summary>
        public void GetClientLog(IErrorLogProvider errorLogProvider)
        {
            // get the client log in a different task since it takes several seconds
            Delayed.RunParallel(() =>
            {
                try
                {
                    var logBin = errorLogProvider.GetClientLog();

                    // Recreates the folder here because PrepareLog deletes it after each zip.
                    if (!Directory.Exists(logFolder))
                    {
                        Directory.CreateDirectory(logFolder);
                    }
                    // A null result writes nothing, but the event is still set below.
                    if (logBin != null)
                    {
                        File.WriteAllBytes(igelLog, logBin);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Error getting ClientLog.", null, Tag.Mail, null, exception);
                }

                try
                {
                    // Set throws once the event has been disposed, so it is guarded on its own and
                    // a fetch failure cannot skip it.
                    GotClientLog.Set();
                }
                catch (Exception exception)
                {
                    Log.Error("Error setting GotClientlog.", null, Tag.Mail, null, exception);
                }
            });
        }

        /// <summary>
        /// Takes the snapshot, deletes the previous zip and mail, waits for the client log, zips
        /// the log folder, removes the folder and returns a message with sender and recipient set.
        /// The snapshot happens before the wait; the zip comes after it so that igelLog is
        /// included.
        /// </summary>
        private MailMessage PrepareLog(IErrorLogProvider errorLogProvider)
        {
            // create snapshot of log db
            Log.Info("Creating database snapshot.", tag: Tag.Mail);
            var start = DateTime.Now.Ticks;
            Log.Instance.Snapshot(logFolder);
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. For example, 25,000,000
            // ticks is 2500 ms.
            var time = (DateTime.Now.Ticks - start) / 10000L;
            Log.Debug($"Database snapshot creation took {time}ms.", tag: Tag.Mail);

            // make zip and delete the folder afterwards
            logFileZip = Path.Combine(logFilePath, FilesAndFolders.LOGDB_FILENAME + ".zip");
            logMailPathName = Path.Combine(logFilePath, FilesAndFolders.LOGDB_FILENAME + ".eml");

            // delete old file
            File.Delete(logFileZip);
            File.Delete(logMailPathName);

            // wait for the client log
            try
            {
                // No timeout, so this blocks until some caller sets the event.
                GotClientLog.WaitOne();
            }
            catch (Exception exception)
            {
                Log.Error("Error waiting for ClientLog.", null, Tag.Mail, null, exception);
            }


            var filesInLog = Directory.GetFiles(logFolder).Length;
            Log.Debug($"Logfolder [\"{logFolder}\"] contains [{filesInLog}] file(s).", tag: Tag.Mail);
            // An empty folder yields no zip, and the callers then skip the attachment.
            if (filesInLog > 0)
            {
                ZipFile.CreateFromDirectory(logFolder, logFileZip);
            }
            // Recursive delete of the snapshot and client log; everything sent is now only in the
            // zip.
            Directory.Delete(logFolder, true);

            senderAddress = errorLogProvider.Email != null ? new MailAddress(errorLogProvider.Email) : new MailAddress("Please_Select_A_Mail_Address@mail.org");

            // The ERROR_MAIL_TO setting takes precedence, with the branding address as its
            // default. An invalid address throws here, and the callers catch it.
            var recipientAddress = new MailAddress(Settings.Instance.GetString(SettingNames.ERROR_MAIL_TO, errorLogProvider.BrandingErrorMailTo));

            return new MailMessage(senderAddress, recipientAddress);
        }

        /// <summary>
        /// Assembles the plain-text report body in a fixed order. It combines the call details,
        /// identity data, error list, description, active accounts, event log and masked
        /// provisioning XML.
        /// </summary>
        private string GenerateMailBody(IErrorLogProvider errorLogProvider, string serviceId, string errorCategory, string errorDescriptionText,
            ICallHistoryEntry callHistoryEntry)
        {
            var resource = Properties.Resources.XMPPResourceName;
            if (!string.IsNullOrEmpty(errorLogProvider.HotDeskingId))
            {
                // For example, resource "R" and hot-desking ID "7" give "R-7", shown after the
                // JID.
                resource += $"-{errorLogProvider.HotDeskingId}";
            }

            var callInformationString = "";
            if (callHistoryEntry != null)
            {
                var incomingString = callHistoryEntry.IsIncoming ? Properties.Resources.Incoming : Properties.Resources.Outgoing;
                var callTypeString = callHistoryEntry.IsMissed ? Properties.Resources.Missed : Properties.Resources.Reached;
                var callTypeFormat = incomingString + " -> " + callTypeString;
                // The CallInformation resource gets four arguments: the call IDs, start time, end
                // time and direction with outcome.
                callInformationString = string.Format(Properties.Resources.CallInformation,
                    callHistoryEntry.CrownCallId + " (" + callHistoryEntry.OtherCallId + ")", callHistoryEntry.StartTimeString,
                    callHistoryEntry.EndTimeString, callTypeFormat);
            }

            var eventLog = "";
            foreach (var eventEntry in CommunicationControl.EventLogEntries)
            {
                eventLog += $"{eventEntry.TimeGenerated}:\r\n{eventEntry.Message}\r\n\r\n";
            }

            // The event-log heading is added only when there is at least one entry.
            if (!string.IsNullOrEmpty(eventLog))
            {
                eventLog = Properties.Resources.EventLog + "\r\n" + eventLog;
            }

            var errorList = $"{ErrorReporter.Instance.GetErrorList()}";
            // A non-empty error list gets a blank line after it so the next section starts on its
            // own.
            if (!string.IsNullOrEmpty(errorList))
            {
                errorList += "\r\n\r\n";
            }

            var accounts = "";
            // Only rows with activeData 1 are listed.
            ACCOUNT.SelectBy(AppDb.Instance.DB, activeData: 1).ForEach(a =>
            {
                accounts +=
                    $"Id: {a.ACCOUNTID}; Type: {a.ACCOUNT_TYPEID}; Alias: {a.ALIAS}; Username: {a.USERNAME};\r\n";
            });

            var provisioning = "";
            PROVISIONING.SelectBy(AppDb.Instance.DB, activeData: 1).ForEach(p =>
            {
                provisioning +=
                    $"{Properties.Resources.LastProvisioning} {p.MODIFIED}\r\n\r\n{RemovePasswords(p.LASTXML)}\r\n\r\n";
            });

            string info; 
            try
            {
                // Any exception while reading the setting makes the line "unknown" instead of
                // failing the report.
                var selfUpdatingSettingValue = Settings.Instance.GetBool(SettingNames.ISSELFUPDATING, null);
                info = selfUpdatingSettingValue ? "yes" : "no";
            }
            catch
            {
                info = "unknown";
            }

            return $"{callInformationString}" +
                   $"{Brandings.CompanyName} {Brandings.ProductName}\r\n" +
                   $"App Version: {App.Assemblies.Exe.Version3}\r\n" +
                   $"App gestartet: {CommunicationControl.StartingTimeStamp:yyyy-MM-dd HH:mm:ss}\r\n" +
                   $"Service-ID: {serviceId}\r\n" +
                   $"Loginname: {errorLogProvider.Username}\r\n" +
                   $"{Properties.Resources.PhoneNumber}: {errorLogProvider.PhoneNumber}\r\n" +
                   $"SIP-Username: {errorLogProvider.SipUsername}\r\n" +
                   $"JID: {errorLogProvider.JID}/{resource}\r\n" +
                   $"Email: {errorLogProvider.Email}\r\n" +
                   $"Windows version: {GetWindowsVersion()}\r\n" +
                   $"Self-updating: {info}\r\n\r\n" +
                   $"{Properties.Resources.ErrorReport}\r\n{errorCategory}\r\n\r\n" +
                   $"{errorList}" +
                   $"{Properties.Resources.ErrorReportDescription}:\r\n{errorDescriptionText}\r\n\r\n" +
                   $"{Properties.Resources.AccountList}\r\n{accounts}\r\n\r\n" +
                   $"{eventLog}" +
                   $"{Properties.Resources.ProvisioningXML}\r\n{provisioning}\r\n\r\n";
        }

        /// <summary>
        /// Retrieve the windows version and bit info from the os
        /// </summary>
        private string GetWindowsVersion()
        {
            var windowsVersion = "";
            using (var searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                var information = searcher.Get();
                if (information != null)
                {
                    foreach (var obj in information)
                    {
                        // Keeps the values of the last returned object as "Caption -
                        // OSArchitecture"; the string stays empty if there are none.
                        windowsVersion = $"{obj["Caption"]} - {obj["OSArchitecture"]}";
                    }
                }

                windowsVersion = windowsVersion.Replace("NT 5.1.2600", "XP");
                windowsVersion = windowsVersion.Replace("NT 5.2.3790", "Server 2003");

                return windowsVersion;
            }
        }

        /// <summary>
        /// Replaces each password element's content with six asterisks. For example,
        /// "&lt;a&gt;&lt;password&gt;x&lt;/password&gt;" gives startIndex 3; the prefix ends after
        /// the tag (3+10) and is joined with "******" and the text from "&lt;/password&gt;". The
        /// next search starts at startIndex+16, just past the asterisks.
        /// </summary>
        private string RemovePasswords(string xmlString)
        {
            // remove password in error-provisioning (replace chars with *)
            var startIndex = xmlString.IndexOf("<password>", StringComparison.Ordinal);
            while (startIndex > 0)
            {
                var endIndex = xmlString.IndexOf("</password>", startIndex, StringComparison.Ordinal);
                xmlString = $"{xmlString.Substring(0, startIndex + 10)}{"******"}{xmlString.Substring(endIndex)}";
                startIndex = xmlString.IndexOf("<password>", startIndex + 16, StringComparison.Ordinal);
            }

            return xmlString;
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // clean up to prevent thread in rare cases waitingforevent blocks application exit
                    if (GotClientLog != null)
                    {
                        Log.Debug("Disposing MailGenerator.", tag: Tag.Lifetime);
                        // Set comes before Dispose so a thread blocked in PrepareLog's WaitOne is
                        // released first.
                        GotClientLog.Set();
                        GotClientLog.Dispose();
                    }
                }

                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }
    }
}
