/*
 * Adds nothing to Address; it gives a person's address its own type under the personAddress tag.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class PersonAddress : Address
    {
    }
}
