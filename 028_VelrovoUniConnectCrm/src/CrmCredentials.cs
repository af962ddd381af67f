namespace Velrovo.UniConnect.Crm
{
    /// <summary>
    /// Sign-in and address values of a CRM connection. An empty DynamicsUrl selects Business
    /// Central, which then uses Environment and CompanyName.
    /// </summary>
    public class CrmCredentials
    {
        public string TenantId { get; set; } = "";
        public string ClientId { get; set; } = "";
        public string RefreshToken { get; set; } = "";
        public string DynamicsUrl { get; set; } = "";
        public string Environment { get; set; } = "";
        public string CompanyName { get; set; } = "";
    }
}
