/*
 * Groups the phone and e-mail fields of a CRM record so code can read and write them through one
 * type. ValueDyn implements it; its fax and manager phone fields sit outside this set.
 */
namespace Velrovo.UniConnect.Crm
{
    internal interface IDynamicsNumbers
    {
        string Telephone1 { get; set; }

        string Telephone2 { get; set; }

        string Telephone3 { get; set; }

        string Address1_Telephone1 { get; set; }

        string Address1_Telephone2 { get; set; }

        string Address1_Telephone3 { get; set; }

        string Address2_Telephone1 { get; set; }

        string Address2_Telephone2 { get; set; }

        string Address2_Telephone3 { get; set; }

        string MobilePhone { get; set; }

        string EmailAddress1 { get; set; }

        string EmailAddress2 { get; set; }

        string EmailAddress3 { get; set; }

    }
}
