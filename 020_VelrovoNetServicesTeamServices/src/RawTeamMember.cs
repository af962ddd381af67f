/*
 * Carries one person's fields as flat values: a single string each for internal, external, fax and
 * mobile numbers and for mail, plus an int Employee field. Every property is set once in the
 * constructor and is read-only from outside.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velrovo.Net.Services.TeamServices
{
    /// <summary>
    /// A raw person with all the fields from xpert.
    /// </summary>
    public class RawTeamMember
    {
        /// <summary>
        /// Non-nullable here, unlike TeamMember.PersonId, so every raw record has a person id.
        /// </summary>
        public long PersonId { get; private set; }
        public string Salutation { get; private set; }
        public string Title { get; private set; }
        public string Abbreviation { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Birthday { get; private set; }
        public string InternalNumber { get; private set; }
        public string ExternalNumber { get; private set; }
        public string FaxNumber { get; private set; }
        public string Mail { get; private set; }
        public string AvatarRequestKey { get; private set; }
        public string RemoteAvatarId { get; private set; }
        public string ChatId { get; private set; }
        public string ChatDomain { get; private set; }
        /// <summary>
        /// Holds the sequence passed in, not a copy, so a lazily built sequence is enumerated again
        /// on every read.
        /// </summary>
        public IEnumerable<string> GroupNames { get; private set; }
        public string MobileNumber { get; private set; }
        public string Location { get; private set; }
        public int Employee { get; private set; }

        /// <summary>
        /// The last four parameters come in the order groups, employee, mobileNumber, location,
        /// which differs from the property order above, so positional callers must follow this
        /// list. No argument is checked, so nulls are stored as they are.
        /// </summary>
        public RawTeamMember(long personid, string salutation, string title, string abbreviation, string firstName,
                       string lastName, string birthday, string internalNumber, string externalNumber,
                       string faxNumber, string mail, string avatarRequestKey, string remoteAvatarId, string chatId, string chatDomain, 
                       IEnumerable<string> groups, int employee, string mobileNumber, string location)
        {
            PersonId = personid;
            Salutation = salutation;
            Title = title;
            Abbreviation = abbreviation;
            FirstName = firstName;
            LastName = lastName;
            Birthday = birthday;
            InternalNumber = internalNumber;
            ExternalNumber = externalNumber;
            FaxNumber = faxNumber;
            Mail = mail;
            AvatarRequestKey = avatarRequestKey;
            RemoteAvatarId = remoteAvatarId;
            ChatId = chatId;
            ChatDomain = chatDomain;
            GroupNames = groups;
            Employee = employee;
            MobileNumber = mobileNumber;
            Location = location;
        }
    }
}
