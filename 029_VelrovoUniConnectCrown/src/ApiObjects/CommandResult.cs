/*
 * Holds a command's outcome message; Success stays true when the reply has no success element.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class CommandResult : ApiObject
{
    [ParsingTag("message", " ")]
    public string Message { get; set; } = "";

    [ParsingTag("success", " ")]
    public bool Success { get; set; } = true;
}
