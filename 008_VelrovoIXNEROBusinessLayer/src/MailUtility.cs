using System.IO;
using System.Reflection;
using System.Text;
using System.Net.Mail;


namespace Velrovo.IXNERO.BusinessLayer
{
    public static class MailUtility
    {
        /// <summary>
        /// Writes a MailMessage to an .eml file by calling internal System.Net.Mail members through
        /// reflection. It breaks if those non-public members change.
        /// </summary>
        public static void Save(this MailMessage message, string filename, bool addUnsentHeader = true)
        {
            using (var filestream = File.Open(filename, FileMode.Create))
            {
                // The "X-Unsent: 1" header goes first in the file so mail programs open it as an
                // editable draft.
                if (addUnsentHeader)
                {
                    // Not disposed, because disposing the writer would close the stream the
                    // MailWriter still writes to.
                    var binaryWriter = new BinaryWriter(filestream);
                    binaryWriter.Write(Encoding.UTF8.GetBytes("X-Unsent: 1" + System.Environment.NewLine));
                }

                var assembly = typeof(SmtpClient).Assembly;
                var mailWriterType = assembly.GetType("System.Net.Mail.MailWriter");

                // Get reflection info for MailWriter contructor
                var mailWriterContructor = mailWriterType.GetConstructor(
                BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Stream), typeof(bool) }, null);

                // Construct MailWriter object with our FileStream
                var mailWriter = mailWriterContructor.Invoke(new object[] { filestream, true });

                // Get reflection info for the send method on MailMessage: on .NET it is
                // SendAsync<TIOAdapter>, run synchronously with the sync adapter.
                var sendMethod = typeof(MailMessage).GetMethod("SendAsync",
                BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(assembly.GetType("System.Net.SyncReadWriteAdapter"));

                // Call method passing in MailWriter 
                ((System.Threading.Tasks.Task)sendMethod.Invoke(message,
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { mailWriter, true, true, System.Threading.CancellationToken.None }, null)).GetAwaiter().GetResult();

                // Finally get reflection info for Close method on our MailWriter
                var closeMethod = mailWriter.GetType().GetMethod("Close",
                BindingFlags.Instance | BindingFlags.NonPublic);

                // Call close method
                closeMethod.Invoke(mailWriter,
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { }, null);
            }
        }
    }
}
