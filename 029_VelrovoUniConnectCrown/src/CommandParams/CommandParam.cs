/*
 * Base for command parameters: subclasses build their XML body in GetCommandTagsXml, mostly
 * through NullableStringXml, which wraps a non-null value in a tag and returns an empty string for
 * null.
 */
using System.Security;
using System.Security.Authentication;

namespace Velrovo.UniConnect.Crown.CommandParams;

public abstract class CommandParam
{
    private string? ValueTypeString<T>(T value)
    {
        // Bools become lowercase true or false, and strings are XML-escaped before they are
        // wrapped in the tag.
        return value switch
        {
            bool b => value?.ToString()?.ToLower(),
            string str => SecurityElement.Escape(str),
            _ => value.ToString()
        };
    }

    protected string? NullableStringXml<T>(T value, string tag)
    {
        return value != null ? $"<{tag}>{ValueTypeString(value!)}</{tag}>" : "";
    }
    
    internal abstract string GetCommandTagsXml();
}
