/*
 * Turns chat partner data into display text and ordering. Names with a space are cut to an initial
 * plus the last word. Partner lists are reordered so those with an external avatar come first. A
 * window title is built by fetching each partner's display name through the external delegates,
 * shortening it, and joining the results with an optional localized self entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.IXNERO.ChatBase.Abstractions;

namespace Velrovo.IXNERO.ChatBase.UI
{
    /// <summary>
    /// this class just holds methods for the chatbase module
    /// </summary>
    public static class ChatHelperMethods
    {
        /// <summary>
        /// Keeps the first character and everything from the last space on, space included, so
        /// "Anna Maria Berg" gives "A" + "." + " Berg" = "A. Berg". Null or whitespace-only input
        /// yields null, and a name without a space comes back unchanged.
        /// </summary>
        public static string ShortenPartnerNameIfContainsSpace(string partnerName)
        {
            if (string.IsNullOrWhiteSpace(partnerName))
                return null;

            if (!partnerName.Contains(' '))
                return partnerName;

            var firstLetter = partnerName.Substring(0, 1);
            var dot = ".";
            var space_position = partnerName.LastIndexOf(' ');
            var spaceFollower = partnerName.Substring(space_position, partnerName.Length - space_position);
            var result = firstLetter + dot + spaceFollower;

            return result;
        }

        public static IEnumerable<IChatPartnerDataHolder> PrioritizeChatPartnersWithImages(
        IExternalDelegates infoFetcher,
        IEnumerable<IChatPartnerDataHolder> users)
        {
            if (infoFetcher == null)
            {
                throw new ArgumentNullException(nameof(infoFetcher));
            }

            if (users is null)
            {
                throw new ArgumentNullException(nameof(users));
            }
            // Snapshots the input once so both filters see the same users. The avatar lookup runs
            // lazily, once per user in each filter, when the result is enumerated. Each group
            // keeps its input order.
            var collUsers = users.ToArray();
            var usersOnlyWithImage = collUsers.Where(x => infoFetcher.GetAvatarExternally(x.Uid) != null);
            var usersWithoutAnyImage = collUsers.Where(x => infoFetcher.GetAvatarExternally(x.Uid) == null);

            return usersOnlyWithImage.Concat(usersWithoutAnyImage);
        }
        public static string CreatePartnersTitle(
        IExternalDelegates infoFetcher,
        IEnumerable<ChatPartnerModel> userList,
        bool excludeSelfIndicator)
        {
            // the info fetcher is external and fetches all the names
            infoFetcher = infoFetcher ?? throw new ArgumentNullException(nameof(infoFetcher));
            userList = userList ?? throw new ArgumentNullException(nameof(userList));

            var chatUserIds = userList;

            var userStrings = chatUserIds.Select(partner => infoFetcher.GetChatUserInfo(partner.ExternalId).DisplayName)
                                         .Select(ShortenPartnerNameIfContainsSpace);

            // Every name gets a ", " prefix, so partners "Anna Berg" and "Tom" give ", A. Berg,
            // Tom", and with the self entry ", A. Berg, Tom, You", before the first two characters
            // are cut.
            var userName = userStrings.Aggregate(string.Empty,
                (current, partnerName) => current + (", " + partnerName));

            if (!excludeSelfIndicator)
            {
                // Unless excludeSelfIndicator is set, the localized "You" entry is appended.
                userName = userName + ", " + Velrovo.IXNERO.ChatBase.UI.Properties.Resources.You;
            }

            // Drops the leading ", "; with no partners and no self entry the title stays empty.
            userName = userName.Length > 0 ? userName[2..] : userName;
            return userName;
        }
   }
}
