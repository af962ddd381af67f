/*
 * A Route bound to one person through the personId tag.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class PersonRoute : Route
    {
        #region ApiObject Fields

        [ParsingTag("personId")]
        public long PersonId { get; set; }
        #endregion ApiObject Fields
    }
}
