using System;
using System.Globalization;
using System.Windows.Data;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;

namespace Velrovo.IXNERO.UI.Converters;

/// <summary>
/// Turns a System.Drawing image (avatars, branding pictures, icons) into a frozen WPF bitmap; null
/// for anything else. Target type and culture are not used and may be null.
/// </summary>
public class ImageToBitmapImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is System.Drawing.Image image ? image.ToBitmapImageOptimized() : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
