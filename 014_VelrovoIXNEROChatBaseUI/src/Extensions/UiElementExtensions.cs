/*
 * Extension helpers that compare doubles with a tolerance, so tiny rounding errors do not break
 * equality checks.
 */
using System.Windows;

namespace Velrovo.IXNERO.ChatBase.UI.Extensions;

public static class UiElementExtensions
{

    /// <summary>
    /// True only when the number lies strictly inside (-epsilon, epsilon); a value exactly at
    /// ±epsilon counts as non-zero.
    /// </summary>
    public static bool AlmostEqualsToZero(this double number, double epsilon = 0.00001)
    {
        return number > -epsilon && number < epsilon;
    }

    /// <summary>
    /// Uses the difference against zero, so 1.000004 and 1.0 are equal with the default epsilon,
    /// while 1.00002 and 1.0 are not.
    /// </summary>
    public static bool AlmostEquals(this double number, double other, double epsilon = 0.00001)
    {
        return (number - other).AlmostEqualsToZero(epsilon);
    }
}
