// Stand-in for the Skype for Business (Lync) client SDK, Microsoft.Lync.Model: the running client
// is the one instance of this process, signed in, and keeps the contact information its user
// publishes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Lync.Model
{
    /// <summary>The kinds of contact information a signed-in user can publish.</summary>
    public enum PublishableContactInformationType
    {
        Availability = 0,
        PersonalNote = 1
    }

    public sealed class LyncClient
    {
        private static readonly object clientLock = new object();
        private static LyncClient running;

        /// <summary>The signed-in user.</summary>
        public Self Self { get; } = new Self();

        /// <summary>
        /// Attaches to the running client; a side-by-side client (true) is not offered here.
        /// </summary>
        public static LyncClient GetClient(bool sideBySide)
        {
            if (sideBySide)
                throw new NotSupportedException("No side-by-side client is installed.");
            lock (clientLock)
                return running ??= new LyncClient();
        }
    }

    public sealed class Self
    {
        private readonly Dictionary<PublishableContactInformationType, object> published = new();

        /// <summary>What this user has published so far, as the client's contact card shows it.</summary>
        public IReadOnlyDictionary<PublishableContactInformationType, object> Published
        {
            get { lock (published) return new Dictionary<PublishableContactInformationType, object>(published); }
        }

        public IAsyncResult BeginPublishContactInformation(IDictionary<PublishableContactInformationType, object> values, AsyncCallback callback, object state)
        {
            var copy = new Dictionary<PublishableContactInformationType, object>(values);
            var task = Task.Factory.StartNew(_ =>
            {
                lock (published)
                    foreach (var entry in copy)
                        published[entry.Key] = entry.Value;
            }, state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public void EndPublishContactInformation(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }
    }
}
