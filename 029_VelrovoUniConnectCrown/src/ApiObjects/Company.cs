/*
 * Holds a company's number, name and optional billing address; BillingAddress stays null when no
 * billingAddress element is present.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class Company : IdObject
{
    [ParsingTag("companyNumber", " ")]
    public string CompanyNumber { get; set; } = "";

    [ParsingTag("name", " ")]
    public string Name { get; set; } = "";

    [ParsingTag("billingAddress", " ")]
    public BillingAddress? BillingAddress { get; set; }
}
