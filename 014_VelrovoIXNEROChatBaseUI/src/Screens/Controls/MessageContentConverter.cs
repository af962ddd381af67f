using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Extensions;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// Shows a message text as a document with clickable links and phone numbers and with emoji
/// pictures. A link opens in the default program; a phone number is dialled by the host.
/// </summary>
public class MessageContentConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var paragraph = (value as string).GetParagraph(OnNavigate, OnDial).AddSmileys();
        var document = (FlowDocument)paragraph.Parent;
        document.PagePadding = new Thickness(0);
        return document;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;

    private static void OnNavigate(object sender, RequestNavigateEventArgs e)
    {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
    }

    /// <summary>
    /// The link's target name holds the number as it stands in the message.
    /// </summary>
    private static void OnDial(object sender, RequestNavigateEventArgs e)
    {
        UIBootstrapper.ExternalDelegates?.DialNumber?.Invoke(e.Target);
    }
}
