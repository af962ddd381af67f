using System;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Clears what the previous provisioning left in the app database.
/// </summary>
public class DBCleaner
{
    private static readonly Lazy<DBCleaner> instance = new(() => new DBCleaner());

    public static DBCleaner Instance => instance.Value;

    /// <summary>
    /// Deletes the provisioning with its accounts, team view, call history, Outlook cache and the
    /// settings the server did not set, in one transaction.
    /// </summary>
    public void ResetAll()
    {
        Log.Info("Deactivating previous provisioning and accounts.", tag: Tag.Connection);
        using var connection = AppDb.Instance.DB.CreateConnection();
        using var transaction = connection.BeginTransaction();
        CustomQueries.PROVISIONING.DeleteProvisioning(transaction);
        CustomQueries.TEAMVIEW.DeleteTeamview(transaction);
        CustomQueries.CALLHISTORY.DeleteCallHistory(transaction);
        CustomQueries.OUTLOOKCACHE.DeleteOutlookCache(transaction);
        CustomQueries.SETTING.DeleteSettings(transaction, false);
        transaction.Commit();
        Settings.Instance.ReloadSettings();
    }
}
