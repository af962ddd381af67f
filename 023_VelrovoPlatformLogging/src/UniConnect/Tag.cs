namespace Velrovo.UniConnect.Logging
{
    /// <summary>
    /// Tags of the UniConnect parts' log lines.
    /// </summary>
    public enum Tag
    {
        APICORE,
        APP,
        APPCORE,
        AUTH,
        Application,
        Audio,
        BRIRENIX_SDK,
        CTI,
        Cache,
        Calendar,
        Chat,
        Citrix,
        Cockpit,
        CockpitCore,
        Connection,
        Contacts,
        Crm,
        Crown,
        DBVerUpd,
        DEBUG,
        DISPOSE,
        DataSource,
        Debug,
        Database,
        Dialing,
        DisposableCore,
        Disposal,
        Dispose,
        Error,
        Events,
        EngOutlook,
        ExternalCalls,
        Feature,
        GUI,
        HS,
        Info,
        Lifecycle,
        Lifetime,
        Mail,
        MetaData,
        Material,
        OAuthClient,
        OperatorScreen,
        Outlook,
        PJSIP,
        Pjsip,
        PoorCode,
        Presence,
        PresenceService,
        RESOURCE,
        RUNTIME,
        SIP,
        SearchEngine,
        Settings,
        Sip,
        Team,
        TeamView,
        UI,
        UICONTROLLER,
        UICall,
        UICallHistory,
        UNICONNECT,
        Ui,
        UniConnectCrown,
        UniconnectPjsipCitrix,
        UniviewSip0001,
        UserInterface,
        Velrovo,
    }

    /// <summary>
    /// Tags of the start-up, identity and database lines.
    /// </summary>
    public enum Tags
    {
        Startup,
        IdentityLogin,
        DatabaseError,
        UnhandledExceptions
    }

    /// <summary>
    /// Tags that switch on verbose lines.
    /// </summary>
    public enum LogTags
    {
        Info_Verbose_Crown_OutgoingRequests
    }

    /// <summary>
    /// Tags of the remote SIP stack's lines.
    /// </summary>
    public enum LogTag
    {
        Citrix,
        SipManager,
        System
    }

    /// <summary>
    /// Tag groups whose members stand for a <see cref="Tag"/> when cast to it.
    /// </summary>
    public enum UniConnectTag
    {
        Cache = Tag.Cache
    }

    public enum Info
    {
        Database = Tag.Database
    }

    public enum Debugging
    {
        Dispose = Tag.Dispose
    }
}
