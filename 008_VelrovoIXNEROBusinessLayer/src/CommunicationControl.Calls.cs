using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.SearchEngine;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Cockpit;
using Velrovo.UniConnect.Crm;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Mobimed;
using Velrovo.UniConnect.Salesforce;
using Velrovo.UniConnect.SearchEngine;
using Velrovo.UniConnect.SearchEngine.Backend;
using Velrovo.UniConnect.SearchEngine.OutlookEngine;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The search engines and connectors the settings enable, added once per start of the business
/// layer (and at login, when a first provisioning brings their settings).
/// </summary>
public static partial class CommunicationControl
{
    private static readonly Dictionary<string, ISearchEngine> searchEngines = [];

    /// <summary>
    /// Tells the windows the business layer shuts down; the engines are unloaded after the
    /// logout.
    /// </summary>
    private static void OnShuttingDown()
    {
        (Identity.ProvisionedIdentity?.EnvironmentManager as EnvironmentManager)?.RaiseShuttingDown();
        lock (searchEngines)
        {
            searchEngines.Clear();
        }
    }

    /// <summary>
    /// The first added engine of the type, or null.
    /// </summary>
    internal static T GetEngine<T>() where T : class, ISearchEngine
    {
        lock (searchEngines)
        {
            return searchEngines.Values.OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Adds the team and every engine whose settings are present and that is not there yet, and
    /// starts each one added. A connector's renewed refresh token is kept in its setting.
    /// </summary>
    internal static void AddEnabledSearchEngines()
    {
        var settings = Settings.Instance;
        string Get(string name) => settings.GetString(name, "");
        try
        {
            SearchManager.Instance.SetCountryCode(new UserSettings().DefaultCultureInfo);
        }
        catch (ArgumentException ex)
        {
            Log.Warn("No region for phone numbers; the current culture's is kept.", tag: Tag.SearchEngine, exception: ex);
        }

        lock (searchEngines)
        {
            // The team engine is always added first: once the search manager has unloaded it,
            // all were unloaded and are added anew.
            if (searchEngines.TryGetValue("Team", out var team) && ((TeamViewResolver)team).IsDisposed)
            {
                searchEngines.Clear();
            }
        }
        Add("Team", () => new TeamViewResolver(() => Identity.ProvisionedIdentity));
        if (settings.GetBool(SettingNames.SearchEngine.SEARCH_USE_OUTLOOK, false))
        {
            Add("Outlook", () => new OutlookEngine());
        }
        if (settings.GetBool(SettingNames.SearchEngine.SEARCH_USE_BACKEND, false) && Get(SettingNames.BACKEND_URL) != "")
        {
            Add("Backend", () =>
            {
                var backend = new BackendEngine();
                backend.SetCredentials(Get(SettingNames.BACKEND_URL), Get(SettingNames.BACKEND_TOKEN), Get(SettingNames.BACKEND_ID));
                backend.SetZohoLinks(Get(SettingNames.SearchEngine.Zoho.ZOHO_UNIQUE), Get(SettingNames.SearchEngine.Zoho.ZOHO_AMBIGOUS), Get(SettingNames.SearchEngine.Zoho.ZOHO_UNKNOWN));
                backend.GotToken += (s, token) => settings.SetValue(SettingNames.BACKEND_TOKEN, token, false);
                return backend;
            });
        }
        if (Get(SettingNames.Cockpit.URL) != "")
        {
            Add("Cockpit", () =>
            {
                var cockpit = new CockpitConnector(new CockpitCredentials(Get(SettingNames.Cockpit.URL), Get(SettingNames.Cockpit.TENANTID),
                    Get(SettingNames.Cockpit.CLIENTID), Get(SettingNames.Cockpit.SCOPE), Get(SettingNames.Cockpit.REFRESHTOKEN)));
                cockpit.RefreshTokenChanged += (s, e) => settings.SetValue(SettingNames.Cockpit.REFRESHTOKEN, e.Item, false);
                return cockpit;
            });
        }
        if (Get(SettingNames.Crm.CLIENTID) != "")
        {
            Add("Crm", () =>
            {
                var crm = new CrmConnector(new CrmCredentials
                {
                    TenantId = Get(SettingNames.Crm.TENANTID),
                    ClientId = Get(SettingNames.Crm.CLIENTID),
                    RefreshToken = Get(SettingNames.Crm.REFRESHTOKEN),
                    DynamicsUrl = Get(SettingNames.Crm.DYNAMICSURL),
                    Environment = Get(SettingNames.Crm.ENVIRONMENT),
                    CompanyName = Get(SettingNames.Crm.COMPANY),
                });
                crm.RefreshTokenChanged += (s, e) => settings.SetValue(SettingNames.Crm.REFRESHTOKEN, e.Item, false);
                return crm;
            });
        }
        if (Get(SettingNames.MOBIMED_URL) != "")
        {
            Add("Mobimed", () => new MobimedConnector(new MobimedCredentials { Url = Get(SettingNames.MOBIMED_URL), BearerToken = Get(SettingNames.MOBIMED_TOKEN) }));
        }
        if (Get(SettingNames.Salesforce.CLIENTID) != "")
        {
            Add("Salesforce", () =>
            {
                var salesforce = new SalesforceConnector(new SalesforceCredentials(Get(SettingNames.Salesforce.CLIENTID),
                    Get(SettingNames.Salesforce.CLIENTSECRET), Get(SettingNames.Salesforce.REFRESHTOKEN)));
                salesforce.RefreshTokenChanged += (s, e) => settings.SetValue(SettingNames.Salesforce.REFRESHTOKEN, e.Item, false);
                return salesforce;
            });
        }
    }

    /// <summary>
    /// Adds and starts the engine under the name unless one is there.
    /// </summary>
    internal static void Add(string name, Func<ISearchEngine> create)
    {
        ISearchEngine engine;
        lock (searchEngines)
        {
            if (searchEngines.ContainsKey(name))
            {
                return;
            }
            try
            {
                engine = create();
            }
            catch (Exception ex)
            {
                Log.Error($"Error creating search engine: name=\"{name}\";", tag: Tag.SearchEngine, exception: ex);
                return;
            }
            searchEngines[name] = engine;
        }
        Log.Info($"Adding search engine: name=\"{name}\";", tag: Tag.SearchEngine);
        SearchManager.Instance.AddEngine(engine);
        Task.Run(engine.Initialize);
    }
}
