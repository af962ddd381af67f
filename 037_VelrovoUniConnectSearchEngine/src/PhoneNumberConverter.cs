using PhoneNumbers;
using System;
using System.Globalization;
using Velrovo.Platform.Logging;
using UcTag = Velrovo.UniConnect.Logging.Tag;

namespace Velrovo.UniConnect.SearchEngine
{
    /// <summary>
    /// Utility to convert phone numbers 
    /// </summary>
    internal class PhoneNumberConverter
    {
        internal static PhoneNumberConverter Instance { get { return instance.Value; } }

        /// <summary>
        /// Region code to convert phone numbers
        /// </summary>
        internal string RegionCode { get; set; }

        #region Constructor

        /// <summary>
        /// Private constructor. Use <see cref="Instance"/>
        /// </summary>
        private PhoneNumberConverter()
        {
            // The region comes from the current culture when the singleton is first used; a
            // neutral or invariant culture name makes RegionInfo throw, so the current region is used then.
            RegionInfo region;
            try
            {
                region = new RegionInfo(CultureInfo.CurrentCulture.Name);
            }
            catch (ArgumentException)
            {
                region = RegionInfo.CurrentRegion;
            }
            RegionCode = region.TwoLetterISORegionName;
        }

        #endregion


        /// <summary>
        /// Gives a key with no spaces, E.164 for recognised numbers, so equal numbers typed
        /// differently share one cache entry.
        /// </summary>
        internal string FormatNumberForCaching(string number, bool returnEmptyOnError = false)
        {
            PhoneNumberUtil util = PhoneNumberUtil.GetInstance();

            try
            {
                PhoneNumber numberToFormat = util.Parse(number, RegionCode);

                if (util.GetNumberType(numberToFormat) == PhoneNumberType.UNKNOWN)
                {
                    // Unknown number types keep the typed digits, only with the spaces removed.
                    return number.Replace(" ", "");
                }

                return util.Format(numberToFormat, PhoneNumberFormat.E164);
            }
            catch (NumberParseException)
            {
                // With returnEmptyOnError the caller gets an empty string and can tell a failed
                // parse from a usable key.
                return returnEmptyOnError ? string.Empty : number;
            }
        }


        /// <summary>
        /// Format the phone number for diasplaying results of the search
        /// </summary>
        /// <param name="number">Number to format for display</param>
        internal string FormatNumberForDisplay(string number)
        {
            PhoneNumberUtil util = PhoneNumberUtil.GetInstance();

            try
            {
                PhoneNumber numberToFormat = util.Parse(number, RegionCode);

                if (util.GetNumberType(numberToFormat) == PhoneNumberType.UNKNOWN)
                {
                    return number;
                }

                // An unknown number type, or one that fails to parse, is shown exactly as given.
                return util.Format(numberToFormat, PhoneNumberFormat.INTERNATIONAL);
            }
            catch (NumberParseException e)
            {
                Log.Error($"Failed to parse phone number for display: number=\"{number}\";", tag: UcTag.DataSource, ex: e);
                return number;
            }
        }

        /// <summary>
        /// Lazy gives a thread-safe single instance, created on first access.
        /// </summary>
        private static Lazy<PhoneNumberConverter> instance = new Lazy<PhoneNumberConverter>(() => { return new PhoneNumberConverter(); });
    }
}
