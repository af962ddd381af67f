/*
 * Holds one directory entry's attributes as plain strings. The internal setters let only code in
 * the same assembly fill the values, while callers elsewhere can only read them. Unset properties
 * stay null.
 */
namespace Velrovo.UniConnect.SearchEngine.ADEngine;

public class ActiveDirectoryEntry
{
	public string ObjectClass { get; internal set; }
	public string GivenName { get; internal set; }
	public string Surname { get; internal set; }
	public string TelephoneNumber { get; internal set; }
	public string FacsimileTelephoneNumber { get; internal set; }
	public string Mobile { get; internal set; }
	public string Mail { get; internal set; }
	public string PhysicalDeliveryOfficeName { get; internal set; }
	public string Company { get; internal set; }
	public string Department { get; internal set; }
	public string Organization { get; internal set; }
	public string HomePostalAddress { get; internal set; }
	public string PostalCode { get; internal set; }
	public string Street { get; internal set; }
	public string Location { get; internal set; }
}
