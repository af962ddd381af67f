/*
 * Builds a text key for caching a command's result from the command type, the connection's data
 * source, the command text, and each parameter's type, name and value.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace Velrovo.Platform.Data;

public static class DbCommandExtensions
{
    public static string GetCacheKey(this IDbCommand command)
    {
        var shorterConnectStr = "";
        var key = new StringBuilder();
        // Takes the text after "Data Source" up to the next semicolon with "=" removed, so "Data
        // Source=app.db;Mode=Ro" gives "app.db". The match is case-sensitive, and any other string
        // gives "?".
        if (command.Connection.ConnectionString.Contains("Data Source"))
            shorterConnectStr = command.Connection.ConnectionString
                .Substring(command.Connection.ConnectionString.IndexOf("Data Source") + 11).Split(';')[0]
                .Replace("=", "").Trim();
        else
            shorterConnectStr = "?";
        key.Append($".C{command.GetType().Name}@{shorterConnectStr}:{command.CommandText}");
        foreach (IDataParameter iPar in command.Parameters)
            key.Append($"{iPar.DbType} {iPar.ParameterName}={FormatKeyValue(iPar.Value)}");
        return key.ToString();
    }

    /// <summary>
    /// Dates use the invariant round-trip format, so the key does not vary with the current
    /// culture.
    /// </summary>
    private static string FormatKeyValue(object value) => value switch
    {
        null => "null",
        DateTime dt => dt.ToString("O", CultureInfo.InvariantCulture),
        DateTimeOffset dto => dto.ToString("O", CultureInfo.InvariantCulture),
        byte[] bytes => Convert.ToBase64String(bytes),
        _ => $"{value}"
    };
}
