using System.Data;

namespace Velrovo.Platform.Data;

public static class IEnumerableIDataParameterExtensions
{
    /// <summary>
    /// Determine the parameter with a specific ParameterName
    /// </summary>
    public static IDataParameter Get(this IEnumerable<IDataParameter> enumerable, string parameterName)
    {
        // Throws if no parameter has exactly this name; the match is case-sensitive.
        return enumerable.First(p => p.ParameterName == parameterName);
    }
}
