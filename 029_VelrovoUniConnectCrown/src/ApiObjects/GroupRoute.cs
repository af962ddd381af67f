/*
 * A Route that also carries a type string from the type tag.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class GroupRoute : Route
    {
        #region ApiObject Fields

        [ParsingTag("type")]
        public string Type { get; set; } = "";
        #endregion ApiObject Fields
    }
}
