/*
 * Indexes a fixed set of team members for lookup by group name, person id, team member id, JID and
 * phone number. The constructor walks the members once and fills five private dictionaries.
 * GetGroupMembers and the Find methods then only read these, returning null when a key is absent.
 * Nothing in this class changes the indexes after construction.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.Net.Services.TeamServices
{
    public class Team
    {
        public IEnumerable<TeamMember> TeamMembers { get; private set; }
        public IEnumerable<string> GroupNames { get;  }

        /// <summary>
        /// Builds an empty team, in which every lookup returns null and GroupNames is empty.
        /// </summary>
        public Team() : this(new List<TeamMember>())
        {
        }

        /// <summary>
        /// Maps each group name to its members in input order; a member listing the same group
        /// twice appears twice in that group's list.
        /// </summary>
        private readonly Dictionary<string, List<TeamMember>> membersInGroups = new Dictionary<string, List<TeamMember>>();
        private readonly Dictionary<long, TeamMember> personIdMembers = new Dictionary<long, TeamMember>();
        private readonly Dictionary<long, TeamMember> MemberIdMembers = new Dictionary<long, TeamMember>();
        private readonly Dictionary<string, TeamMember> jidMembers = new Dictionary<string, TeamMember>();

        private readonly Dictionary<string, TeamMember> phoneNumberMembers = 
            new Dictionary<string, TeamMember>();

        /// <summary>
        /// Where two members share a JID, person id, member id or phone number, the later one
        /// overwrites the earlier, so the last member in the input wins that key.
        /// </summary>
        public Team(IEnumerable<TeamMember> teamMembers)
        {
            TeamMembers = new List<TeamMember>(teamMembers);
            foreach(var teamMember in teamMembers)
            {
                foreach(var groupName in teamMember.GroupNames)
                {
                    // Appends to an existing group list, or creates the list on the first member
                    // of a group, so Add never meets a duplicate key.
                    if(membersInGroups.TryGetValue(groupName, out var groupList))
                    {
                        groupList.Add(teamMember);
                    }
                    else
                    {
                        membersInGroups.Add(groupName, new List<TeamMember>{teamMember});
                    }
                }

                // Members with an empty JID are left out of the JID index.
                if (!string.IsNullOrEmpty(teamMember.Jid))
                {
                    jidMembers[teamMember.Jid] = teamMember;
                }

                // Only members with a person id can be found by FindByPersonId.
                if (teamMember.PersonId != null)
                {
                    personIdMembers[teamMember.PersonId.Value] = teamMember;
                }
                MemberIdMembers[teamMember.TeamMemberId] = teamMember;
                
                // Indexes the keys of Numbers, not the values, so phone lookups match those keys
                // exactly.
                foreach(var number in teamMember.Numbers)
                {
                    phoneNumberMembers[number.Key] = teamMember;
                }
            }

            // A live view of the group dictionary's keys, which is not modified after this point.
            GroupNames = membersInGroups.Keys;
        }

        /// <summary>
        /// Returns all people with the supplied groups name
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public IEnumerable<TeamMember>? GetGroupMembers(string groupName)
        {
            // Returns null for an unknown group. groupName must not be null, since Dictionary
            // rejects null keys.
            membersInGroups.TryGetValue(groupName, out var result);
            return result;
        }

        public TeamMember? FindByPersonId(long personId)
        {
            personIdMembers.TryGetValue(personId, out var result);
            return result;
        }
        public TeamMember? FindByMemberId(long teamMemberId)
        {
            MemberIdMembers.TryGetValue(teamMemberId, out var result);
            return result;
        }

        public TeamMember? FindByJid(string jid)
        {
            jidMembers.TryGetValue(jid.ToLower(), out var result);
            return result;
        }
        public TeamMember? FindByPhoneNumber(string phoneNumber)
        {
            // Exact, case-sensitive match on a Numbers key with no normalisation, so "+49 1" and
            // "+491" are different keys.
            phoneNumberMembers.TryGetValue(phoneNumber, out var result);
            return result;
        }
    }
}
