using System;
using System.Collections.Generic;
using System.Drawing;
using Velrovo.IXNERO.Resources.Resources;

namespace Velrovo.IXNERO.Resources
{
    /// <summary>
    /// Holds branding specific information of customer specific project
    /// </summary>
    public static class Brandings
    {
        #region PROJECT SPECIFIC PROPERTIES

        #region RELEASE INFORMATION

        /// <summary>Gets the release information.</summary>
        /// <value>The release information.</value>
        public static string ReleaseName => "Festnetz";

        #endregion RELEASE INFORMATION

        #region SOLUTION BRANDING SPECIFIC INFORMATION

        /// <summary>
        /// Gets the product name
        /// </summary>
        public static string ProductName => Branding_UC.ProductName;

        /// <summary>
        /// Gets the company name
        /// </summary>
        public static string CompanyName => Branding_UC.Company;

        /// <summary>
        /// Gets the powered by logo
        /// </summary>
        public static Bitmap PoweredBy => Branding_UC.CompanyLogo;

        /// <summary>
        /// Gets the product logo
        /// </summary>
        public static Bitmap Logo => Branding_UC.ProductLogo;

        /// <summary>
        /// Gets the dialer icon
        /// </summary>
        public static Bitmap DialerIcon => Branding_UC.phone_active;

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public static System.Windows.Media.ImageSource Icon => System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/Resources/icon_velrovo.ico", UriKind.RelativeOrAbsolute));

        /// <summary>Gets the server post fix.</summary>
        /// <value>The server post fix.</value>
        public static string ServerPostFix => Branding_UC.ServerPostfix;

        #endregion SOLUTION BRANDING SPECIFIC INFORMATION

        #region APPLICATION DATA CONFIGURATION

        /// <summary>
        /// Name of the folder in roaming profile of operating system
        /// </summary>
        public static readonly string RoamingFolderName = "MobilesFestnetz";

        /// <summary>
        /// Folder name of the default theme
        /// </summary>
        public static readonly string THEME_DEFAULT = Const.Strings.Themes.THEME_VELROVO;

        #endregion APPLICATION DATA CONFIGURATION

        #region SINGLE SIGN ON DATA

        /// <summary>
        /// A list of trusted server domain endings
        /// </summary>
        public static readonly List<string> AllowedDomains = new()
                                                             {
                                                                 ".mainhost.example", ".partner01.example", ".partner02.example", ".partner03.example", "pbx.partner04.example", ".partner05.example",
                                                                 ".partner06.example", "sip.partner07.example", ".partner08.example", ".partner09.example",
                                                                 ".partner10.example", ".partner11.example", ".partner12.example", ".partner13.example", ".partner14.example"
                                                             };

        /// <summary>
        /// A list of theme specific for customer/server
        /// </summary>
        public static readonly Dictionary<string, string> DomainThemes = new()
                                                                         {
                                                                             { ".partner03.example", Const.Strings.Themes.THEME_HFO },
                                                                             { ".partner08.example", Const.Strings.Themes.THEME_HFO },
                                                                             { ".partner05.example", Const.Strings.Themes.THEME_WINWIN },
                                                                             { ".partner06.example", Const.Strings.Themes.THEME_WINWIN },
                                                                             { "branch.mainhost.example", Const.Strings.Themes.THEME_WINWIN },
                                                                             { ".partner09.example", Const.Strings.Themes.THEME_OSTERDAG },
                                                                             { ".partner10.example", Const.Strings.Themes.THEME_OSTERDAG },
                                                                             { ".partner11.example", Const.Strings.Themes.THEME_OSTERDAG }
                                                                         };

        #region MessageBox settings

        /// <summary>The error mail address</summary>
        public static readonly string ErrorMailAddress = "servicedesk@support.example";

        #endregion MessageBox settings

        #endregion SINGLE SIGN ON DATA
        #endregion PROJECT SPECIFIC PROPERTIES
    }
}
