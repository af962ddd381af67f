/*
 * Holds one cached Outlook contact as a master OUTLOOKCACHE row plus its OUTLOOKCACHE_NUMBER rows,
 * and writes them back to the database. An entry is either rebuilt from stored rows, decoding the
 * avatar bytes, or filled from a live ContactItem through UpdateWith, which can be called again
 * later to refresh the same entry. UpdateWith matches each Outlook phone field to a stored row by
 * label so that rows keep their ids. InsertOrUpdate then inserts or updates the master and number
 * rows in one transaction. The read-only properties expose normalized numbers for matching and the
 * numbers as typed in Outlook for display.
 */
using System.Data;
using System.Drawing;
using Microsoft.Office.Interop.Outlook;
using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.SearchEngine.Data;

namespace Velrovo.UniConnect.SearchEngine.OutlookEngine;

/// <summary>
/// One cached Outlook contact: a master row plus one number row per phone label that has a value
/// or was stored with one (a label emptied in Outlook keeps its row with an empty number).
/// Built either from database rows or from a live ContactItem.
/// </summary>
internal class OutlookCacheEntry
{
    /// <summary>
    /// Database used by InsertOrUpdate to open its own connection and passed to each row insert or
    /// update.
    /// </summary>
    private readonly IDatabase db;

    /// <summary>
    /// Unset when built from a ContactItem until UpdateWith creates it.
    /// </summary>
    private OUTLOOKCACHE master;
    /// <summary>
    /// Stays null for an entry built from a ContactItem whose EntryID is null, because UpdateWith
    /// returns before assigning it; the label lookups below guard against that with ?..
    /// </summary>
    private IEnumerable<OUTLOOKCACHE_NUMBER> details;

    internal OutlookCacheEntry(OUTLOOKCACHE master, IEnumerable<OUTLOOKCACHE_NUMBER> details, IDatabase db)
    {
        this.master = master;
        this.details = details;
        this.db = db;
        // Load the avatar here, if there is no image data it stays null
        if (master.IMAGE == null)
        {
            Avatar = null;
        }
        else
        {
            // Decoded from the bytes in IMAGE, which AvatarData returns unchanged.
            MemoryStream ms = new(master.IMAGE);
            Avatar = Image.FromStream(ms);
        }
    }

    internal OutlookCacheEntry(ContactItem item, string folderName, IDatabase db)
    {
        this.db = db;
        // details is still null here, so ApplyDetailNumber finds no stored rows and every
        // non-blank phone field becomes a new row.
        UpdateWith(item, folderName);
    }

    /// <summary>
    /// Reuses the existing detail row with the same label so an update keeps its
    /// OUTLOOKCACHE_NUMBERID. A blank number clears an existing row with that label so the update
    /// overwrites the stored number; otherwise it returns an empty row that UpdateWith filters out.
    /// </summary>
    private OUTLOOKCACHE_NUMBER ApplyDetailNumber(string resourceName, string number)
    {
        if (string.IsNullOrWhiteSpace(number))
        {
            // Example: Outlook's mobile field was cleared and a Mobile row with
            // OUTLOOKCACHE_NUMBERID 17 is stored; that row comes back with empty numbers, passes
            // UpdateWith's filter because its id is not 0, and InsertOrUpdate updates it to empty.
            OUTLOOKCACHE_NUMBER? stored = details?.FirstOrDefault(d => d.DISPLAYNAME == resourceName);
            if (stored != null)
            {
                stored.NUMBER = "";
                stored.DISPLAYNUMBER = "";
                return stored;
            }

            return new OUTLOOKCACHE_NUMBER();
        }

        // A stored row is changed in place, so the previous details sequence holds the new values
        // as well.
        OUTLOOKCACHE_NUMBER cNumber = details?.FirstOrDefault(d => d.DISPLAYNAME == resourceName) ??
                                      new OUTLOOKCACHE_NUMBER();
        // For a contact not yet inserted, InsertOrUpdate replaces this with the generated master
        // id.
        cNumber.OUTLOOKCACHEID = master.OUTLOOKCACHEID;
        cNumber.DISPLAYNAME = resourceName;
        // NUMBER holds the normalized form that HasNumber compares against, while DISPLAYNUMBER
        // keeps the text as entered in Outlook.
        cNumber.NUMBER = PhoneNumberConverter.Instance.FormatNumberForCaching(number, false);
        cNumber.DISPLAYNUMBER = number;

        return cNumber;
    }

    internal void UpdateWith(ContactItem item, string folderName)
    {
        if (master == null)
        {
            master = new OUTLOOKCACHE();
        }

        // Without an EntryID nothing is copied: master keeps its previous values, or stays new and
        // empty, and details is not replaced.
        if (item.EntryID == null)
        {
            return;
        }

        master.ENTRYID = item.EntryID;
        master.FIRSTNAME = item.FirstName ?? "";
        master.LASTNAME = item.LastName ?? "";
        master.FULLNAME = item.FullName ?? "";
        master.COMPANYNAME = item.CompanyName ?? "";
        master.EMAIL = item.Email1Address ?? "";
        master.CITY = item.BusinessAddressCity ?? "";
        master.STREET = item.BusinessAddressStreet ?? "";
        master.ZIP = item.BusinessAddressPostalCode ?? "";

        master.FOLDERNAME = folderName ?? "";

        // Every ApplyDetailNumber call reads the old details before the assignment below replaces
        // it, so each label is matched against the rows loaded earlier.
        List<OUTLOOKCACHE_NUMBER> numberRows =
        [
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelPrimary, item.PrimaryTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelMobile, item.MobileTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelBusiness, item.BusinessTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelBusinessFax, item.BusinessFaxNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelBusiness2, item.Business2TelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelCar, item.CarTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelAssistant, item.AssistantTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelCompanyMain, item.CompanyMainTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelOther, item.OtherTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelHome, item.HomeTelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelHome2, item.Home2TelephoneNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelOtherFax, item.OtherFaxNumber ?? ""),
            ApplyDetailNumber(Properties.Resources.PhoneNumberLabelHomeFax, item.HomeFaxNumber ?? "")
        ];
        // Rows for labels that are now empty are dropped from the list unless already stored; stored
        // ones are kept with an empty number so the update clears them in the database.
        this.details = numberRows.Where(d => !string.IsNullOrEmpty(d.NUMBER) || d.OUTLOOKCACHE_NUMBERID != 0).ToList();
    }

    internal void InsertOrUpdate(IDbConnection? dbConnection = null)
    {
        string step = "opening transaction";
        QueryResult? res = null;
        // A connection passed in belongs to the caller and is left open; one created here is
        // closed at the end.
        IDbConnection connection = dbConnection ?? db.CreateConnection();
        IDbTransaction trans = connection.BeginTransaction();
        try
        {
            // An id of 0 marks a contact never inserted, so the master and all number rows are
            // inserted; otherwise the master is updated and each number row is inserted or updated
            // depending on its own id.
            if (master.OUTLOOKCACHEID == 0)
            {
                step = "inserting OUTLOOKCACHE";
                res = master.Insert(db, trans);
                if (res.Success)
                {
                    step = "inserting OUTLOOKCACHE_NUMBER";
                    // The generated master id is copied into every number row so each points at
                    // the new OUTLOOKCACHE row.
                    int newid = (int)res.InsertedId!;
                    details.ForEach(d =>
                    {
                        d.OUTLOOKCACHEID = newid;
                        // Once one insert fails, res stays failed, the remaining rows are skipped
                        // and an error is logged for each of them.
                        if (res.Success)
                        {
                            res = d.Insert(db, trans);
                        }
                        else
                        {
                            Log.Error("Insert of OUTLOOKCACHE_NUMBER failed.", null, Tags.DatabaseError, exception: res.Exception);
                        }
                    });
                }
                else
                {
                    Log.Error("Insert of OUTLOOKCACHE failed.", null, Tags.DatabaseError, exception: res.Exception);
                }
            }
            else
            {
                step = "updating OUTLOOKCACHE";
                res = master.Update(db, trans);
                if (res.Success)
                {
                    step = "updating OUTLOOKCACHE_NUMBER";
                    details.ForEach(d =>
                    {
                        if (res.Success)
                        {
                            // A new label is inserted; a stored row, including one cleared to an
                            // empty number, is updated in place.
                            if (d.OUTLOOKCACHE_NUMBERID == 0)
                            {
                                res = d.Insert(db, trans);
                            }
                            else
                            {
                                res = d.Update(db, trans);
                            }
                        }
                        else
                        {
                            Log.Error("Update of OUTLOOKCACHE_NUMBER failed.", null, Tags.DatabaseError, exception: res.Exception);
                        }
                    });
                }
                else
                {
                    Log.Error("Update of OUTLOOKCACHE failed.", null, Tags.DatabaseError, exception: res.Exception);
                }
            }
        }
        catch (System.Exception ex)
        {
            // step names the stage that threw, so the log shows where the transaction stopped.
            Log.Error($"Error while {step}.", null, Tags.DatabaseError, exception: ex);
        }
        finally
        {
            // Commits only when the last recorded result succeeded; a failed result, or a null res
            // when the exception came before the first call, rolls everything back.
            if (res?.Success ?? false)
            {
                trans.Commit();
            }
            else
            {
                trans.Rollback();
            }
        }

        if (dbConnection == null)
        {
            connection.Close();
        }
    }

    public string EntryId => master.ENTRYID;
    public string FirstName => master.FIRSTNAME;
    public string LastName => master.LASTNAME;
    public string FullName => master.FULLNAME;
    public string CompanyName => master.COMPANYNAME;
    public string Email => master.EMAIL;
    public string FolderName => master.FOLDERNAME;

    public Image? Avatar { get; private set; }
    public byte[]? AvatarData => master.IMAGE;

    /// <summary>
    /// Each returns the normalized NUMBER of the row with that label, or an empty string when no
    /// such row exists or it was cleared.
    /// </summary>
    public string PrimaryNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelPrimary)?.NUMBER ?? "";
    public string MobileNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelMobile)?.NUMBER ?? "";
    public string BusinessNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelBusiness)?.NUMBER ?? "";

    /// <summary>
    /// Same lookups, returning DISPLAYNUMBER, the number as written in Outlook.
    /// </summary>
    public string OriginalPrimaryNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelPrimary)?.DISPLAYNUMBER ?? "";
    public string OriginalMobileNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelMobile)?.DISPLAYNUMBER ?? "";
    public string OriginalBusinessNumber => details?.FirstOrDefault(d => d.DISPLAYNAME == Properties.Resources.PhoneNumberLabelBusiness)?.DISPLAYNUMBER ?? "";

    /// <summary>
    /// Order follows details: after UpdateWith that is the label order listed there, starting with
    /// Primary, Mobile and Business; for rows from the database it is the order they were passed
    /// in.
    /// </summary>
    public string FirstNonEmptyNumber => details?.FirstOrDefault(d => !string.IsNullOrEmpty(d.NUMBER))?.NUMBER ?? "";

    /// <summary>
    /// Rows kept only to blank a stored number are left out.
    /// </summary>
    public IEnumerable<OUTLOOKCACHE_NUMBER> AllNumbers => details.Where(d => !string.IsNullOrEmpty(d.NUMBER));

    public bool HasNumber(string numberToFind)
    {
        // A blank search never matches, so rows cleared to an empty number are never found.
        if (string.IsNullOrWhiteSpace(numberToFind))
        {
            return false;
        }

        // Normalized with the same FormatNumberForCaching call used when storing NUMBER, so two
        // spellings that normalize alike find the same row.
        string norm = PhoneNumberConverter.Instance.FormatNumberForCaching(numberToFind, false);
        return details.Any(d => d.NUMBER == norm);
    }

    public void SetAvatarFromFile(string filename)
    {
        // A missing file leaves both Avatar and IMAGE unchanged.
        if (File.Exists(filename))
        {
            using Bitmap b = new(filename);
            // Copying into a second Bitmap lets the one reading the file be disposed, which
            // releases the file; the raw bytes go into IMAGE, so AvatarData returns them and a
            // later InsertOrUpdate stores them.
            Avatar = new Bitmap(b);
            master.IMAGE = File.ReadAllBytes(filename);
        }
    }
}
