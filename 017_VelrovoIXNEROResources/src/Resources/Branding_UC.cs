// Stands in for the missing Branding_UC.resx resource class: strings in plain text from their names, blank placeholder images.
using System.Drawing;

namespace Velrovo.IXNERO.Resources.Resources
{
    public static class Branding_UC
    {
        public static string ProductName => "Product Name";
        public static string Company => "Company";
        public static string ServerPostfix => "Server Postfix";
        public static Bitmap CompanyLogo => new Bitmap(1, 1);
        public static Bitmap ProductLogo => new Bitmap(1, 1);
        public static Bitmap phone_active => new Bitmap(1, 1);
    }
}
