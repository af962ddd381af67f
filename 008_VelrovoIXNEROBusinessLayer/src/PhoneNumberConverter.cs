using System;
using System.Globalization;
using System.Text;
using PhoneNumbers;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer
{
    public static class PhoneNumberConverter
    {
        /// <summary>
        /// Read once, on first use of the class. A later change of provisioned identity has no
        /// effect, and "" is the value after a failure.
        /// </summary>
        private static string twoLetterCountryCode = InitializeCountryCode();

        /// <summary>
        /// removes unnecessary (system) chars from number/text before handing it to the pbx
        /// </summary>
        public static string FormatNumberForCalling(string number)
        {
            var sb = new StringBuilder();
            foreach (var symbol in number)
            {
                // Keeps only dial characters: digits, + * # and parentheses. Letters, spaces and
                // dashes are dropped.
                if (symbol == '+' || symbol == '*' || symbol == '#' || symbol >= '0' && symbol <= '9' || symbol == '(' || symbol == ')')
                    sb.Append(symbol);
            }

            return sb.ToString();
        }

        private static string InitializeCountryCode()
        {
            try
            {
                string regionOrCountryCode;
                if (Identity.ProvisionedIdentity != null)
                {
                    // Used as the region code for parsing, so it must hold a two-letter region.
                    regionOrCountryCode = Identity.ProvisionedIdentity.UserSettings.DefaultCultureInfo;
                }
                else
                {
                    regionOrCountryCode = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
                }
                return regionOrCountryCode;
            }
            catch (Exception e)
            {
                Log.Info($"Set windows setting as fallback region due to: {e}", tag: Tag.UserInterface);
            }
            return "";
        }

        /// <summary>
        /// formats a number before saving it to cache (+##-### prefixes are used for international numbers)
        /// saves few ms when called before database-fetch, but mostly used after fetching due to practical reasons
        /// </summary>
        public static string FormatNumberForCaching(string number, bool returnEmptyOnError = false)
        {
            // if it is an extension we return the number
            if (number.Length < 5)
                return number;

            var util = PhoneNumberUtil.GetInstance();
            try
            {
                var numberEntry = util.Parse(number, twoLetterCountryCode);
                if (util.GetNumberType(numberEntry) == PhoneNumberType.UNKNOWN)
                {
                    // Numbers the library cannot classify keep their digits with spaces removed,
                    // instead of E.164.
                    return number.Replace(" ", "");
                }
                // E.164, e.g. "+4989123456", gives one cache key per number however it was
                // entered.
                return util.Format(numberEntry, PhoneNumberFormat.E164);
            }
            catch (NumberParseException)
            {
                // if we cannot parse the number we return a "cleaned" version of it
                return returnEmptyOnError ? string.Empty : FormatNumberForCalling(number);
            }
        }

        /// <summary>
        /// formats number so it looks "nice" in gui, similar to international formatting:
        /// 499 123 456 789 - e.g.
        /// </summary>
        public static string FormatNumberForDisplay(string number)
        {
            // if it is an extension we return the number
            if (number.Length < 5)
                return number;

            var util = PhoneNumberUtil.GetInstance();
            try
            {
                var numberEntry = util.Parse(number, twoLetterCountryCode);
                if (util.GetNumberType(numberEntry) == PhoneNumberType.UNKNOWN)
                {
                    return number;
                }
                // INTERNATIONAL format, e.g. "+49 89 123456".
                return util.Format(numberEntry, PhoneNumberFormat.INTERNATIONAL);
            }
            catch (NumberParseException e)
            {
                Log.Error($"Failed to parse phone number for display: number=\"{number}\";", null, Tag.UserInterface, null, e);
                return number;
            }
        }
    }
}
