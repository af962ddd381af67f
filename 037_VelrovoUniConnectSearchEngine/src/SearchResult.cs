/*
 * Holds one contact found by a search engine and ranks it against other results for a typed search
 * string. PrepareSort must run on each result first: it lowercases the search, splits it into
 * words and sets private flags recording whether the whole search or a single word equals a name,
 * or a word only appears inside the first, last or company name. The comparer from ResultComparer
 * then reads those flags through its OrderBy list, putting whole-name matches before word matches
 * before substring matches, and compares the field text only when the flags tie. AddContactSources
 * replaces an existing source whose text starts with the same tag.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Velrovo.UniConnect.SearchEngine
{
    /// <summary>
    /// This is a result that each queried Search Engine can return
    /// </summary>
    public  class SearchResult : IComparable<SearchResult>, ISearchResult
    {
        /// <summary>
        /// Value of the Entry
        /// </summary>
        public  virtual long Id { get; set; }

        /// <summary>
        /// UniConnect JID of a Contact that can be called or written to. Not JID of the user.
        /// </summary>
        public virtual string JID { get; set; }

        /// <summary>
        /// Delegate Method for a single method in the SearchEngine so it can update itself when the user presses get MockContact
        /// </summary>
        public delegate void ContactSaver();


        /// <summary>
        /// First Name of the Contact
        /// </summary>
        public virtual string FirstName { get; set; } = "";
        /// <summary>
        /// Last Name of the Contact
        /// </summary>
        public virtual string LastName { get; set; } = "";
        /// <summary>
        /// Company Name of the Contact
        /// </summary>
        public virtual string CompanyName { get; set; } = "";
        /// <summary>
        /// Phone Number of the Contact
        /// </summary>
        public virtual string PhoneNumber { get; set; } = "";
        /// <summary>
        /// Fax Number of the Contact
        /// </summary>
        public virtual string FaxNumber { get; set; } = "";
        /// <summary>
        /// Mail Address Number of the Contact
        /// </summary>
        public virtual string MailAddress { get; set; } = "";


        /// <summary>
        /// Match flags written only by PrepareSort and read by CompareTo and the comparer; all
        /// start false and PrepareSort only ever sets them to true, so a result that was never
        /// prepared ranks as having no hits.
        /// </summary>
        private bool isFullNameHit = false;
        private bool isFirstNameHit = false;
        private bool isLastNameHit = false;
        /// <summary>
        /// The isIn flags mean a search word occurs somewhere inside the field, a weaker match than
        /// the Hit flags, where a word equals the whole field.
        /// </summary>
        private bool isInFirstName = false;
        private bool isInLastName = false;
        private bool isInCompanyName = false;
        /// <summary>
        /// isFirstName and isLastName are set only when the entire search string, spaces included,
        /// equals that name ignoring case; they form the strongest tier in CheckSubFields.
        /// </summary>
        private bool isFirstName = false;
        private bool isLastName = false;
        private bool isCompanyHit = false;

        /// <summary>
        /// Any word-equals-field match; the comparer ranks these above results whose flags show
        /// only substring matches or none.
        /// </summary>
        private bool isAnyHit => isFirstNameHit || isLastNameHit || isCompanyHit;
        /// <summary>
        /// Where is the entry from? What search engine can you start "from scratch".
        /// </summary>
        public virtual string SearchEngineName { get; set; } = "";

        /// <summary>
        /// a list of identifier where this contact was found
        /// </summary>
        public virtual List<string> ContactSources { get;  set; } = new();



        /// <summary>
        /// Mock Method to persist the Result in the database for faster calls the next time
        /// </summary>
        public ContactSaver PersistContact { get; set; }


        /// <summary>
        /// Is there an addional information None Welcome For Example: Organization Unit in LDAP
        /// </summary>
        public virtual string AdditionalInformation { get; set; } = "";

        /// <summary>
        /// Add a Contact Source
        /// </summary>
        /// <param name="additionalSources"></param>
        public virtual void AddContactSources(List<string> additionalSources)
        {
            // Sources are processed in order, so two sources in one call with the same tag leave
            // only the later one.
            foreach (string newSource in additionalSources)
            {
                // The tag is the text before the first colon, or the whole source when it has no
                // colon; for example "ldap:42" gives "ldap".
                string tag = newSource.Split(':')[0];
                // Only the first existing entry starting with that tag text is found and removed.
                var contactsWithTag = this.ContactSources.FirstOrDefault(c => c.StartsWith(tag));

                if (!string.IsNullOrEmpty(contactsWithTag))
                {
                    this.ContactSources.Remove(contactsWithTag);
                }
                
                // The new source is appended at the end rather than put in the old position, so
                // adding "ldap:43" to ["x:1", "ldap:42"] gives ["x:1", "ldap:43"].
                this.ContactSources.Add(newSource);
            }

        }


        /// <summary>
        /// Must be called with the same search string and field order before sorting, since both
        /// comparers only read the flags this sets. Matching is case-insensitive through ToLower.
        /// </summary>
        internal void PrepareSort(string searchString, IEnumerable<ResultField> orderBy)
        {
            // A blank search or an empty field list leaves every flag false, so the comparer falls
            // through to plain text comparison.
            if(string.IsNullOrWhiteSpace(searchString) || orderBy == null || orderBy.Any() == false)
            {
                return;
            }

            // Empty parts from repeated or trailing spaces are dropped, since an empty part is
            // contained in every non-empty name.
            var nameparts = searchString.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // Whole-string equality is tested before splitting into words, so a first name "Anna
            // Maria" is a full hit for the search "anna maria".
            if(FirstName?.ToLower() == searchString.ToLower())
            {
                isFirstName = true;
                isFullNameHit = true;
                isFirstNameHit = true;
                isInFirstName = true;
            }

            if(LastName?.ToLower() == searchString.ToLower())
            {
                isLastName = true;
                isFullNameHit = true;
                isLastNameHit = true;
                isInLastName = true;
            }

            // A company exact match sets isCompanyHit but not isInCompanyName.
            if(searchString.ToLower() == CompanyName?.ToLower())
            {
                isFullNameHit = true;
                isCompanyHit = true;
            }

            // Returning here skips word matching, so the other fields of a full-name hit keep
            // their false flags.
            if (isFullNameHit) return;

            // Fields are matched in orderBy sequence and each consumes the word it used, so a word
            // taken by an earlier field cannot count for a later one. Example: search "jo smith"
            // against John Smith gives parts [jo, smith]; FirstName takes "jo" as a substring
            // match (isInFirstName), then LastName takes "smith" as an exact word (isLastNameHit).
            foreach (var field in orderBy)
            {

                switch (field)
                {
                    case ResultField.FirstName:
                        if (!string.IsNullOrWhiteSpace(this.FirstName)) {
                            if(nameparts.Contains(FirstName.ToLower()))
                            {
                                isFirstNameHit = true;
                                isInFirstName = true;
                                nameparts.Remove(FirstName.ToLower());
                            }
                            else if(nameparts.Any(n => FirstName.ToLower().Contains(n)))
                            {
                                // No word equals the name but one appears inside it; the longest
                                // such word is consumed.
                                isInFirstName = true;
                                RemoveBestMatch(nameparts, FirstName);

                            }
                        };
                        break;
                    case ResultField.LastName:
                        if (!string.IsNullOrWhiteSpace(this.LastName)) {
                            if (nameparts.Contains(LastName.ToLower()))
                            {
                                isLastNameHit = true;
                                isInLastName = true;
                                nameparts.Remove(LastName.ToLower());
                            }
                            else if (nameparts.Any(n => LastName.ToLower().Contains(n)))
                            {
                                isInLastName = true;
                                RemoveBestMatch(nameparts, LastName);
                            }
                        };
                        break;
                    case ResultField.Company:
                        if (!string.IsNullOrWhiteSpace(this.CompanyName)) {
                            if (nameparts.Contains(CompanyName.ToLower()))
                            {
                                isCompanyHit = true; 
                                isInCompanyName = true;
                                nameparts.Remove(CompanyName.ToLower());
                            }else if (nameparts.Any(n => CompanyName.ToLower().Contains(n)))
                            {
                                isInCompanyName = true;
                                RemoveBestMatch(nameparts, CompanyName);
                            }
                        };
                        break;
                }
            }

            // A word matching each of first and last name counts as a full-name hit when both
            // fields are in orderBy, e.g. search "smith john" against John Smith.
            if (isFirstNameHit && isLastNameHit) { isFullNameHit = true; }

            // Leftover words are checked again against all three names regardless of orderBy,
            // without being consumed, so a field missing from orderBy can still get a hit.
            // isInCompanyName is not set in this pass.
            if(nameparts.Count > 0)
            {
                isFirstNameHit = isFirstNameHit || (!string.IsNullOrWhiteSpace(this.FirstName) && nameparts.Contains(FirstName.ToLower()));
                isInFirstName = isInFirstName || (!string.IsNullOrWhiteSpace(this.FirstName) && nameparts.Any(n => FirstName.ToLower().Contains(n)));
                isLastNameHit = isLastNameHit || (!string.IsNullOrWhiteSpace(this.LastName) && nameparts.Contains(LastName.ToLower()));
                isInLastName = isInLastName || (!string.IsNullOrWhiteSpace(this.LastName) && nameparts.Any(n => LastName.ToLower().Contains(n)));
                isCompanyHit = isCompanyHit || (!string.IsNullOrWhiteSpace(this.CompanyName) && nameparts.Contains(CompanyName.ToLower()));
            }
            
           
        }


        /// <summary>
        /// Removes the longest word contained in name; on equal length the earlier word wins
        /// because the test is strictly greater. Example: parts [an, anna] against "Johanna"
        /// removes "anna" and keeps "an". List.Remove drops only the first equal entry.
        /// </summary>
        private void RemoveBestMatch(List<string> nameparts, string name)
        {
            int maxLenghtHit = 0;
            string bestMatch = "";
            foreach (var part in nameparts)
            {
                if (name.ToLower().Contains(part) && part.Length > maxLenghtHit)
                {
                    maxLenghtHit = part.Length;
                    bestMatch = part;
                }
            }
            if (!string.IsNullOrEmpty(bestMatch))
            {
                nameparts.Remove(bestMatch);
            }
        }

        /// <summary>
        /// Full-name hits sort first, as ResultComparer puts them. Ties then fall back to
        /// ordinal-free string.Compare on first, last and company name, which is case-sensitive in
        /// the current culture.
        /// </summary>
        public int CompareTo(SearchResult other)
        {
            // Only the full-name flag is consulted here; the word and substring flags have no
            // effect on this ordering.
            if (this.isFullNameHit && !other.isFullNameHit)
            {
                return -1;
            }
            else if (other.isFullNameHit && !this.isFullNameHit)
            {
                return 1;
            }
            // string.Compare orders a null name before any non-null one.
            int firstNameComparison = string.Compare(this.FirstName, other.FirstName);
            if (firstNameComparison != 0)
            {
                return firstNameComparison;
            }

            int lastNameComparison = string.Compare(LastName, other.LastName);
            if (lastNameComparison != 0)
            {
                return lastNameComparison;
            }
            return string.Compare(CompanyName, other.CompanyName);
        }

        /// <summary>
        /// A new instance is created on each access to ResultComparer; OrderBy must be set before
        /// Compare runs, since both Compare and CheckSubFields enumerate it.
        /// </summary>
        private class ResultComparerHelper : IResultComparer, IComparer<SearchResult>
        {
            public IEnumerable<ResultField> OrderBy { get; set; }


            /// <summary>
            /// Descending only inverts the final text comparisons; the flag tiers above keep the
            /// best matches first either way.
            /// </summary>
            public bool Descending { get; set; }

            /// <summary>
            /// Ranking tiers in order: full-name hit, any word-equals-field hit, the per-field flag
            /// tiers from CheckSubFields, then field text in OrderBy order. Example for the search
            /// "anna": Anna Berg is a full hit and precedes Johanna Berg, which has only
            /// isInFirstName.
            /// </summary>
            public int Compare(SearchResult x, SearchResult y)
            {
                if (x.isFullNameHit && !y.isFullNameHit)
                {
                    return -1;
                }
                else if (y.isFullNameHit && !x.isFullNameHit)
                {
                    return 1;
                }
                                
                if (x.isAnyHit && y.isAnyHit == false)
                {
                    return -1;
                } else if (y.isAnyHit && x.isAnyHit == false)
                {
                    return 1;
                }

                int result = 0;

                //value can only be non zero if there are names written
                result = CheckSubFields(OrderBy, x, y);
                if (result != 0)
                {
                    return result;
                }
                
                
                
                // Text comparison here ignores case in the current culture, unlike CompareTo. An
                // OrderBy entry other than the five handled fields throws, but only once every
                // entry before it has tied.
                foreach (var order in OrderBy)
                {
                    switch (order)
                    {
                        case ResultField.FirstName:
                            result = string.Compare(x.FirstName, y.FirstName, StringComparison.CurrentCultureIgnoreCase);
                            if (result != 0)
                            {
                                return Descending ? result * -1 : result;
                            }
                            break;
                        case ResultField.LastName:
                            result = string.Compare(x.LastName, y.LastName, StringComparison.CurrentCultureIgnoreCase);
                            if (result != 0)
                            {
                                return Descending ? result * -1 : result;
                            }
                            break;
                        case ResultField.Company:
                            result = string.Compare(x.CompanyName, y.CompanyName, StringComparison.CurrentCultureIgnoreCase);
                            if (result != 0)
                            {
                                return Descending ? result * -1 : result;
                            }
                            break;
                        case ResultField.PhoneNumber:
                            result = string.Compare(x.PhoneNumber, y.PhoneNumber, StringComparison.CurrentCultureIgnoreCase);
                            if (result != 0)
                            {
                                return Descending ? result * -1 : result;
                            }
                            break;
                        case ResultField.SearchEngine:
                            result = string.Compare(x.SearchEngineName, y.SearchEngineName, StringComparison.CurrentCultureIgnoreCase);
                            if (result != 0)
                            {
                                return Descending ? result * -1 : result;
                            }
                            break;
                        default:
                            throw new NotSupportedException($"{order} is not supported");
                             
                    }
                }

                return 0;
            }

            /// <summary>
            /// Walks orderBy recursively, one field per call, and returns at the first field whose
            /// flags differ, so earlier fields in OrderBy dominate later ones. For each name field
            /// the tiers are: whole search equals the name, then a word equals it, then a word
            /// appears inside it.
            /// </summary>
            private int CheckSubFields(IEnumerable<ResultField> orderBy, SearchResult x, SearchResult y)
            {
                if (!orderBy.Any())
                {
                    return 0;
                }
                // Skip(1).Take(Count - 1) yields every field after the first.
                var remainingOrderBy = orderBy.Skip(1).Take(orderBy.Count() - 1);
                switch (orderBy.First())
                {
                    case ResultField.FirstName:
                        if (x.isFirstName && !y.isFirstName)
                        {
                            return -1;
                        } else if (!x.isFirstName && y.isFirstName)
                        {
                            return 1;
                        }

                        if(x.isFirstNameHit && y.isFirstNameHit == false)
                        {
                            return -1;
                        }else if(y.isFirstNameHit && x.isFirstNameHit == false)
                        {
                            return 1;
                        }
                        if (x.isInFirstName == true && y.isInFirstName == false)
                        {
                            return -1;
                        }else if (y.isInFirstName == true && x.isInFirstName == false)
                        {
                            return 1;
                        }
                        

                        return CheckSubFields(remainingOrderBy, x, y);
                        
                    case ResultField.LastName:
                        if (x.isLastName && !y.isLastName)
                        {
                            return -1;
                        }
                        else if (!x.isLastName && y.isLastName)
                        {
                            return 1;
                        }
                        if (x.isLastNameHit && y.isLastNameHit == false)
                        {
                            return -1;
                        }
                        else if (y.isLastNameHit && x.isLastNameHit == false)
                        {
                            return 1;
                        }
                        if (x.isInLastName == true && y.isInLastName == false)
                        {
                            return -1;
                        }
                        else if (y.isInLastName == true && x.isInLastName == false)
                        {
                            return 1;
                        }

                        return CheckSubFields(remainingOrderBy, x, y);
                    case ResultField.Company:
                        // Company has only the substring tier here; exact company matches were
                        // already ranked through isAnyHit in Compare.
                        if (x.isInCompanyName == true && y.isInCompanyName == false)
                        {
                            return -1;
                        }
                        else if (y.isInCompanyName == true && x.isInCompanyName == false)
                        {
                            return 1;
                        }
                        return CheckSubFields(remainingOrderBy, x, y);

                    // Fields without match flags, such as PhoneNumber, are skipped here and only
                    // matter in the text comparison.
                    default: return CheckSubFields(remainingOrderBy, x, y);
                }
                

                
            }
        }

        /// <summary>
        /// Instance to compare 2 Search Result (order)
        /// </summary>
        public static IResultComparer ResultComparer => new ResultComparerHelper();

        /// <summary>
        /// A Local Image that can be displayed as profile Image
        /// </summary>
        public virtual System.Drawing.Image Avatar {get;set; }
    }
}
