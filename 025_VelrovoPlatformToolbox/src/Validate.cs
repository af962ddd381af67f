/*
 * Argument guard helpers. Each method checks one condition and, when it fails, throws an
 * ArgumentException or a derived exception. The text starts with the calling member's name, which
 * the compiler fills in through CallerMemberName, and then gives the value's label. Methods taking
 * dynamic values resolve their comparison operators at run time on the actual argument types. They
 * therefore accept any pair for which such an operator exists, but give up compile-time checks.
 * Nothing is returned; a call that finishes normally means the check passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Toolbox
{
    public static class Validate
    {
        public static void AreEqual(string name, dynamic value, dynamic expectedValue, [CallerMemberName] string caller = "")
        {
            // Uses the runtime-bound != operator, so an int 5 and a long 5 count as equal.
            if (value != expectedValue)
                throw new ArgumentException(
                    string.Format("{0}: Validation failed for [{1}]. Current value was [{2}]. Expected value was [{3}].", caller, name, value, expectedValue));
        }

        public static void AreNotEqual(string name, dynamic value, dynamic notExpectedValue, [CallerMemberName] string caller = "")
        {
            if (value == notExpectedValue)
                throw new ArgumentException(
                    string.Format("{0}: Validation failed for [{1}]. May not be equal to [{2}].", caller, name, notExpectedValue));
        }

        public static void IsInRange(string name, dynamic value, dynamic minValue, dynamic maxValue, [CallerMemberName] string caller = "")
        {
            // Both bounds are inclusive: value 5 with range 1 to 5 passes, while 0 or 6 throws.
            if (value < minValue || value > maxValue) throw new ArgumentOutOfRangeException(
                string.Format("{0}: Validation failed for [{1}]. Current value was [{2}]. Allowed range is [{3}] to [{4}].", caller, name, value, minValue, maxValue));
        }

        public static void IsNotNull(string name, object value, [CallerMemberName] string caller = "")
        {
            if (value == null)
                throw new ArgumentNullException(
                    $"{caller}: Validation failed for [{name}]. Must not be null.");
        }

        public static void IsNotNullOrEmpty(string name, string value, [CallerMemberName] string caller = "")
        {
            // Whitespace-only text also fails, because the check uses IsNullOrWhiteSpace: "   "
            // throws just like null or "".
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentOutOfRangeException(
                $"{caller}: Validation failed for [{name}]. Must not be null or empty.");
        }

        public static void IsNotNullOrEmptyList<T>(string name, IEnumerable<T> value, [CallerMemberName] string caller = "")
        {
            // A null sequence is treated as count 0, so null and empty both throw; Count() may
            // enumerate the whole sequence to get the number.
            if ((value?.Count() ?? 0) < 1) throw new ArgumentOutOfRangeException(
                $"{caller}: Validation failed for [{name}]. Must not be null or empty list.");
        }

        public static void IsGreaterThanZero(string name, dynamic value, [CallerMemberName] string caller = "")
        {
            // Zero itself fails here, whereas IsZeroOrGreater below accepts it.
            if (value <= 0)
                throw new ArgumentOutOfRangeException(
                    string.Format("{0}: Validation failed for [{1}]. Current value was [{2}]. Must be greater than zero.", caller, name, value));
        }

        public static void IsZeroOrGreater(string name, dynamic value, [CallerMemberName] string caller = "")
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(
                    string.Format("{0}: Validation failed for [{1}]. Current value was [{2}]. Must be zero or greater.", caller, name, value));
        }

        public static void IsAnyOf<T>(string name, T value, IEnumerable<T> validValueList, [CallerMemberName] string caller = "")
        {
            // Membership uses the default equality for T, so reference types match by their Equals
            // implementation.
            if (!validValueList.Contains(value))
                throw new ArgumentOutOfRangeException(
                    $"{caller}: Validation failed for [{name}]. Current value was [{value}], which is not in the list of allowed values.");
        }

        public static void IsNotAnyOf<T>(string name, T value, IEnumerable<T> invalidValueList, [CallerMemberName] string caller = "")
        {
            // The inverse of IsAnyOf: a value found in the list throws, and any other value
            // passes.
            if (invalidValueList.Contains(value))
                throw new ArgumentOutOfRangeException(
                    $"{caller}: Validation failed for [{name}]. Current value was [{value}], which is in the list of invalid values.");
        }

        /// <summary>
        /// Lets a caller validate any precomputed condition, with the name describing that
        /// condition in the error text.
        /// </summary>
        public static void IsTrue(string name, bool expression, [CallerMemberName] string caller = "")
        {
            if (!expression)
                throw new ArgumentException(
                    $"{caller}: Validation failed for [{name}]. Must evaluate to true, but was false.");
        }

        public static void IsFalse(string name, bool expression, [CallerMemberName] string caller = "")
        {
            if (expression)
                throw new ArgumentException(
                    $"{caller}: Validation failed for [{name}]. Must evaluate to false, but was true.");
        }
    }
}
