/*
 * Base for objects that carry a numeric Id read from the uppercase ID tag.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class IdObject : ApiObject
    {
        [ParsingTag("ID")]
        public long Id { get; set; }
    }
}
