// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's interop assembly).
// It holds one in-memory MAPI session shared by every Application instance, the way a running
// Outlook serves all its clients: a "Personal Folders" store with a Contacts and a Calendar folder.
// Only the members that the search engine (037) and the calendar service (018) call are present,
// and an item's Delete, with which tests take their contacts away again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2 }

    public enum OlDefaultFolders { olFolderCalendar = 9, olFolderContacts = 10 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    [Flags]
    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5, olMeetingReceivedAndCanceled = 7 }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3, olWorkingElsewhere = 4 }

    public enum OlRecurrenceType { olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3, olRecursYearly = 5, olRecursYearNth = 6 }

    [Flags]
    public enum OlDaysOfWeek { olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64 }

    public class Application
    {
        private static readonly NameSpace session = new NameSpace();

        public NameSpace GetNamespace(string type)
        {
            if (type != "MAPI")
                throw new ArgumentException($"Unknown namespace type \"{type}\".", nameof(type));
            session.LoggedOn = true;
            return session;
        }

        public object CreateItem(OlItemType itemType) => itemType switch
        {
            OlItemType.olContactItem => new ContactItem(session),
            OlItemType.olAppointmentItem => new AppointmentItem(session),
            _ => throw new NotSupportedException($"Item type {itemType} is not held by this store.")
        };
    }

    public class NameSpace
    {
        private readonly Folder store = new Folder("Personal Folders", "\\\\Personal Folders", OlItemType.olMailItem);

        internal NameSpace()
        {
            store.Folders.Add(new Folder("Contacts", store.FolderPath + "\\Contacts", OlItemType.olContactItem));
            store.Folders.Add(new Folder("Calendar", store.FolderPath + "\\Calendar", OlItemType.olAppointmentItem));
            Folders.Add(store);
        }

        internal bool LoggedOn { get; set; }

        public NameSpace Session => this;

        public Folders Folders { get; } = new Folders();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType) => folderType switch
        {
            OlDefaultFolders.olFolderContacts => store.Folders.Find("Contacts"),
            OlDefaultFolders.olFolderCalendar => store.Folders.Find("Calendar"),
            _ => throw new ArgumentException($"No default folder {folderType}.", nameof(folderType))
        };

        public void Logoff() => LoggedOn = false;
    }

    public interface MAPIFolder
    {
        string Name { get; }
        string FolderPath { get; }
        OlItemType DefaultItemType { get; }
        Items Items { get; }
        Folders Folders { get; }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(string name, string folderPath, OlItemType defaultItemType)
        {
            Name = name;
            FolderPath = folderPath;
            DefaultItemType = defaultItemType;
        }

        public string Name { get; }
        public string FolderPath { get; }
        public OlItemType DefaultItemType { get; }
        public Items Items { get; } = new Items();
        public Folders Folders { get; } = new Folders();
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> folders = new List<MAPIFolder>();

        internal void Add(MAPIFolder folder)
        {
            lock (folders)
                folders.Add(folder);
        }

        internal MAPIFolder Find(string name)
        {
            lock (folders)
                return folders.First(f => f.Name == name);
        }

        public int Count
        {
            get { lock (folders) return folders.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            lock (folders)
                return folders.ToArray().GetEnumerator();
        }
    }

    public class Items : IEnumerable
    {
        private readonly List<object> items = new List<object>();
        private string sortProperty;
        private bool sortDescending;

        public bool IncludeRecurrences { get; set; }

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        /// <summary>Sorts by "Start" or "End" (with or without brackets), as Outlook does for appointments.</summary>
        public void Sort(string property, object descending = null)
        {
            sortProperty = property.Trim('[', ']').ToLowerInvariant();
            sortDescending = descending is true;
        }

        internal void Add(object item)
        {
            lock (items)
                if (!items.Contains(item))
                    items.Add(item);
        }

        internal void Remove(object item)
        {
            lock (items)
                items.Remove(item);
        }

        public IEnumerator GetEnumerator()
        {
            object[] snapshot;
            lock (items)
                snapshot = items.ToArray();
            if (sortProperty == "start" || sortProperty == "end")
            {
                Func<object, DateTime> key = o => o is AppointmentItem a ? (sortProperty == "start" ? a.Start : a.End) : DateTime.MinValue;
                snapshot = (sortDescending ? snapshot.OrderByDescending(key) : snapshot.OrderBy(key)).ToArray();
            }
            return snapshot.GetEnumerator();
        }
    }

    public abstract class OutlookItem
    {
        private readonly NameSpace session;

        internal OutlookItem(NameSpace session) => this.session = session;

        public string EntryID { get; private set; }

        internal abstract OlDefaultFolders DefaultFolder { get; }

        /// <summary>Stores the item in its default folder; the first save gives it its EntryID.</summary>
        public void Save()
        {
            EntryID ??= Guid.NewGuid().ToString("N").ToUpperInvariant();
            session.GetDefaultFolder(DefaultFolder).Items.Add(this);
        }

        /// <summary>Removes the item from its folder.</summary>
        public void Delete() => session.GetDefaultFolder(DefaultFolder).Items.Remove(this);

        public void Close(OlInspectorClose saveMode)
        {
            if (saveMode == OlInspectorClose.olSave)
                Save();
        }

        /// <summary>There is no inspector window here; the item counts as shown and closed.</summary>
        public void Display(object modal = null) { }
    }

    public class ContactItem : OutlookItem
    {
        internal ContactItem(NameSpace session) : base(session) { }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderContacts;

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName
        {
            get => fullName ?? string.Join(" ", new[] { FirstName, LastName }.Where(s => !string.IsNullOrEmpty(s)));
            set => fullName = value;
        }
        private string fullName;
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }

        public Attachments Attachments { get; } = new Attachments();

        public bool HasPicture => Attachments.Contains("ContactPicture.jpg");

        public void AddPicture(string path) => Attachments.Add("ContactPicture.jpg", File.ReadAllBytes(path));
    }

    public class Attachments
    {
        private readonly Dictionary<string, Attachment> attachments = new Dictionary<string, Attachment>(StringComparer.OrdinalIgnoreCase);

        public Attachment this[object index] => attachments[(string)index];

        internal bool Contains(string fileName) => attachments.ContainsKey(fileName);

        internal void Add(string fileName, byte[] data) => attachments[fileName] = new Attachment(fileName, data);
    }

    public class Attachment
    {
        private readonly byte[] data;

        internal Attachment(string fileName, byte[] data)
        {
            FileName = fileName;
            this.data = data;
        }

        public string FileName { get; }

        public void SaveAsFile(string path) => File.WriteAllBytes(path, data);
    }

    public class AppointmentItem : OutlookItem
    {
        private RecurrencePattern pattern;

        internal AppointmentItem(NameSpace session) : base(session) { }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderCalendar;

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public OlBusyStatus BusyStatus { get; set; } = OlBusyStatus.olBusy;
        public bool IsRecurring => pattern != null;

        /// <summary>As in Outlook, asking for the pattern makes the appointment a recurring series.</summary>
        public RecurrencePattern GetRecurrencePattern() => pattern ??= new RecurrencePattern
        {
            PatternStartDate = Start.Date,
            PatternEndDate = DateTime.MaxValue.Date,
            DayOfMonth = Start.Day,
            MonthOfYear = Start.Month,
            DayOfWeekMask = (OlDaysOfWeek)(1 << (int)Start.DayOfWeek)
        };
    }

    public class RecurrencePattern
    {
        public OlRecurrenceType RecurrenceType { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public int Interval { get; set; } = 1;
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public Exceptions Exceptions { get; } = new Exceptions();
    }

    public class Exceptions : IEnumerable
    {
        private readonly List<Exception> exceptions = new List<Exception>();

        public int Count => exceptions.Count;

        public void Add(Exception exception) => exceptions.Add(exception);

        public IEnumerator GetEnumerator() => exceptions.ToArray().GetEnumerator();
    }

    /// <summary>One changed or deleted occurrence of a recurring appointment.</summary>
    public class Exception
    {
        public DateTime OriginalDate { get; set; }
        public bool Deleted { get; set; }
        public AppointmentItem AppointmentItem { get; set; }
    }
}
