/*
 * Publishes the local user's availability and personal note to an already running Lync client
 * through one lazily created shared instance. The constructor fetches the client once. If that
 * fails, the error is logged and the instance keeps no client, so later presence calls return
 * silently. SetSkypePresence starts an asynchronous publish and logs failures both when starting
 * it and when completing it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Lync.Model;
using Velrovo.UniConnect.Logging;
using Velrovo.Platform.Logging;

namespace Velrovo.IXNERO.Skype
{
    public class SkypeIntegration
    {
        private static readonly Lazy<SkypeIntegration> instance = new Lazy<SkypeIntegration>(() =>
        {
            return new SkypeIntegration();
        });
        private readonly LyncClient lyncClient;

        public static SkypeIntegration Instance
        {
            get { return instance.Value; }
        }

        private SkypeIntegration()
        {
            try
            {
                lyncClient = LyncClient.GetClient(false);
            }
            catch (Exception ex)
            {
                Log.Error("Error getting skype instance (lyncClient).", tag: Tag.Feature, exception: ex);
            }
        }

        public void SetSkypePresence(SkypePresence presence, string message = "")
        {
            // A missing client or Self means nothing is published, and nothing is logged.
            if (lyncClient?.Self == null)
            {
                return;
            }

            Log.Debug($"Setting skype presence. presence=\"{presence.ToString()}\".", tag: Tag.Feature);
            // Because message defaults to empty, a call without one publishes an empty personal
            // note that replaces any existing one.
            var contactInformation = new Dictionary<PublishableContactInformationType, object>
            {
                { PublishableContactInformationType.Availability, presence },
                { PublishableContactInformationType.PersonalNote, message }
            };

            try
            {
                // The outer catch only covers starting the publish. Errors from the asynchronous
                // work surface in EndPublishContactInformation inside the callback.
                lyncClient.Self.BeginPublishContactInformation(contactInformation, (ar) =>
                {
                    try
                    {
                        lyncClient.Self.EndPublishContactInformation(ar);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Error setting skype presence.", tag: Tag.Feature, exception: ex);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                Log.Error($"Error setting skype presence.", tag: Tag.Feature, exception: ex);
            }
        }

    }

    public enum SkypePresence
    {
        Invalid = -1,
        None = 0,
        Free = 3500,
        FreeIdle = 5000,
        Busy = 6500,
        BusyIdle = 7500,
        DoNotDisturb = 9500,
        TemporarilyAway = 12500,
        Away = 15500,
        Offline = 18500
    }
}
