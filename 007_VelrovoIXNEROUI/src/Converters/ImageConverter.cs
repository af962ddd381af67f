using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;

namespace Velrovo.IXNERO.UI.Converters;

/// <summary>
/// Gives the first of the values that is a picture as a WPF image source: a WPF image as it is, a
/// System.Drawing image converted; null when none is.
/// </summary>
public class ImageConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        foreach (var value in values ?? [])
        {
            if (value is ImageSource source)
            {
                return source;
            }
            if (value is System.Drawing.Image image)
            {
                return image.ToBitmapImageOptimized();
            }
        }
        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
