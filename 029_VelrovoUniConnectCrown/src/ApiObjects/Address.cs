/*
 * Holds the contact and postal fields of an address as plain strings. ApiObject.ParseXml copies
 * each child element's InnerText into the property whose ParsingTag names it. A missing element
 * leaves the empty-string default in place.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class Address:ApiObject
{
    /// <summary>
    /// The " " delimiter only matters for list properties. String properties like these store the
    /// whole InnerText unsplit, spaces included, so "Main St 5" stays one value.
    /// </summary>
    [ParsingTag("internalNumber", " ")]
    public string InternalNumber { get; set; } = "";
    
    [ParsingTag("phone1", " ")]
    public string Phone1 { get; set; } = "";
    
    [ParsingTag("phone2", " ")]
    public string Phone2 { get; set; } = "";
    
    [ParsingTag("phone3", " ")]
    public string Phone3 { get; set; } = "";
    
    [ParsingTag("mobile1", " ")]
    public string Mobile1 { get; set; } = "";
    
    [ParsingTag("mobile2", " ")]
    public string Mobile2 { get; set; } = "";
    
    [ParsingTag("mobilePrivate", " ")]
    public string MobilePrivate { get; set; } = "";
    
    [ParsingTag("denotationMobile2", " ")]
    public string DenotationMobile2 { get; set; } = "";

    [ParsingTag("denotationPhone1", " ")]
    public string DenotationPhone1 { get; set; } = "";
    
    [ParsingTag("denotationPhone2", " ")]
    public string DenotationPhone2 { get; set; } = "";

    [ParsingTag("denotationPhone3", " ")]
    public string DenotationPhone3 { get; set; } = "";

    [ParsingTag("fax", " ")]
    public string Fax { get; set; } = "";
    
    [ParsingTag("email", " ")]
    public string EMail { get; set; } = "";

    [ParsingTag("location", " ")]
    public string Location { get; set; } = "";
    
    [ParsingTag("country", " ")]
    public string Country { get; set; } = "";

    /// <summary>
    /// Because this is kept as text, leading zeros such as "01234" survive.
    /// </summary>
    [ParsingTag("postalCode", " ")]
    public string PostalCode { get; set; } = "";

    [ParsingTag("streetAndNumber", " ")]
    public string StreetAndNumber { get; set; } = "";
}
