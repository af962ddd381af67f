/*
 * Holds a single login name read from the apiLoginname tag.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class SignUpLoginname : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("apiLoginname")]
        public string Loginname { get; set; } = "";
        #endregion ApiObject Fields
    }
}
