/*
 * Holds one team member's contact data as get-only properties, with phone numbers as a
 * string-to-string dictionary and fax numbers and mail as lists. The constructor stores its
 * arguments, drops empty mail entries and derives a lowercase JID from the chat id and domain.
 * Team uses that JID and the Numbers keys as lookup keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovo.Net.Services.TeamServices
{
    public class TeamMember
    {
		public long TeamMemberId { get; }
		public long? PersonId { get; }
		public string Salutation { get; }
		public string Title { get; }
		public string Abbreviation { get; }
		public string FirstName { get; }
		public string LastName { get; }
		public string Birthday { get; }
		public string InternalNumber { get; }

		/// <summary>
		/// This initializer and the one for FaxNumbers are replaced in the constructor by the
		/// caller's instances, so later changes to those collections show up here.
		/// </summary>
		public Dictionary<string, string> Numbers { get; } = new Dictionary<string, string>();
		public List<string> FaxNumbers { get; } = new List<string>();
		public List<string> Mail { get; }
		public string CrmTag { get; }
		public byte[]? Avatar { get; }
		public string RemoteAvatarId { get; }
		public string ChatId { get; }
		public string ChatDomain { get; }
		/// <summary>
		/// Always non-null after construction: either the lowercase id@domain or an empty string.
		/// </summary>
		public string Jid { get; }
		public IEnumerable<string> GroupNames { get; }
		public string Location { get; }
		public bool Valid { get; }
		public bool Visible { get; }
		
		public TeamMember(
		    long teammemberid,
		    long? personid,
		    string salutation, 
		    string title,
		    string abbreviation, 
		    string firstName,
		    string lastName, 
		    string birthday, 
		    string internalNumber,
		    Dictionary<string, string> numbers, 
		    List<string> faxNumbers, 
		    List<string> mail,
		    string crmTag, 
		    byte[]? avatar, 
		    string remoteAvatarId, 
		    string chatId, 
		    string chatDomain, 
		    IEnumerable<string> groups,
		    string location, 
		    bool valid, 
		    bool visible)
		{
			TeamMemberId = teammemberid;
			PersonId = personid;
		    Salutation = salutation;
		    Title = title;
		    Abbreviation = abbreviation;
		    FirstName = firstName;
		    LastName = lastName;
		    Birthday = birthday;
		    InternalNumber = internalNumber;
		    Numbers = numbers;
			FaxNumbers = faxNumbers;
			// Keeps only non-null, non-empty addresses in a new list; ["a@x", "", null] becomes
			// ["a@x"]. A null mail argument throws here.
			Mail = mail.Where(m => !string.IsNullOrEmpty(m)).ToList();
		    CrmTag = crmTag;
		    Avatar = avatar;
		    RemoteAvatarId = remoteAvatarId;
		    ChatId = chatId;
		    ChatDomain = chatDomain;
		    GroupNames = groups;
			Location = location;
			Valid = valid;
		    Visible = visible;
			
            if(!string.IsNullOrEmpty(ChatId) && !string.IsNullOrEmpty(ChatDomain))
			{
				Jid = (ChatId + "@" + ChatDomain).ToLower();
			}
			else
			{
				Jid = "";
			}
		}

    }
}
