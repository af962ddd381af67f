/*
 * Shows one contact detail, either a phone number or an e-mail address, and turns buttons,
 * double-clicks and context-menu choices into an InitiateCall event or a mailto launch. Text in
 * TextNumber containing "@" is handled as mail. A TextSource label ending in "fax", checked
 * case-insensitively, blocks calling and mailing. The event's bool is true for video and false for
 * voice.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using UDI = Velrovo.IXNERO.UI.Properties.Resources;

namespace Velrovo.IXNERO.UI.Controls;

/// <summary>
/// Interaktionslogik für ContactDetailNumber.xaml
/// </summary>
public partial class ContactDetailNumber : UserControl
{
    private readonly Identity identity;

    public event ItemEventHandler<bool> InitiateCall;

    /// <summary>
    /// Callers pass a plain bool, so this depends on a conversion from bool to
    /// ItemEventArgs&lt;bool&gt;. With no subscribers, nothing happens.
    /// </summary>
    protected virtual void OnInitiateCall(ItemEventArgs<bool> e)
    {
        if (InitiateCall != null) InitiateCall(this, e);
    }

    public ContactDetailNumber(Identity identity)
    {
        InitializeComponent();
        this.identity = identity;
    }

    private void Call_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("Initiating call from ContactDetailNumber.", null, Velrovo.UniConnect.Logging.Tag.GUI);
        OnInitiateCall(false);
    }

    private void VideoCall_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("Initiating video-call from ContactDetailNumber.", null, Velrovo.UniConnect.Logging.Tag.GUI);
        OnInitiateCall(true);
    }

    private void Item_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        Log.Debug("Double-click on ContactDetailNumber. Text=" + TextSource.Text, null, Velrovo.UniConnect.Logging.Tag.Contacts);

        // The fax test runs before the "@" test, so double-clicking a fax entry neither calls nor
        // opens mail. For example, "Business Fax" lowercases to "business fax" and returns here.
        if (TextSource.Text.ToLower().EndsWith("fax"))
        {
            return;
        }

        if (TextNumber.Text.Contains("@"))
        {
            OpenMail();
            return;
        }

        OnInitiateCall(false);
    }

    private void Mail_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("Mail clicked.", null, Velrovo.UniConnect.Logging.Tag.Contacts);
        OpenMail();
    }

    private void OpenMail()
    {
        // UseShellExecute lets the shell hand the mailto: URI to the default mail handler instead
        // of treating it as an executable path.
        _ = Process.Start(new ProcessStartInfo()
        {
            FileName = "mailto:" + TextNumber.Text,
            UseShellExecute = true
        });
    }

    private void Detail_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        Log.Debug("ContactDetailNumber opening contextmenu.", null, Velrovo.UniConnect.Logging.Tag.Contacts);

        if (TextNumber.Text.Contains("@"))
        {
            MenuItemCall.Visibility = Visibility.Collapsed;

            MenuItemCopy.Header = UDI.CopyAddress;
        }
        else
        {
            MenuItemMail.Visibility = Visibility.Collapsed;
        }

        // DE: Fax nicht đü/von Handy aus wđhlen
        // EN: No fax with mobile phone
        if (TextSource.Text.ToLower().EndsWith("fax"))
        {
            // This runs after the mail/number branch, so for fax entries it overrides that choice
            // and also drops the separator.
            MenuItemCall.Visibility = Visibility.Collapsed;
            MenuItemMail.Visibility = Visibility.Collapsed;
            Seperator.Visibility = Visibility.Collapsed;
        }
    }

    private void Copy_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("Copying number into clipboard. Text=" + TextNumber.Text + ";", null, Velrovo.UniConnect.Logging.Tag.Contacts);

        if (TextNumber.Text.Contains("@"))
        {
            Clipboard.SetDataObject(TextNumber.Text);
            return;
        }

        // Numbers are copied in calling format, while addresses above are copied unchanged.
        Clipboard.SetDataObject(PhoneNumberConverter.FormatNumberForCalling(TextNumber.Text));
    }

    private void MenuItemCall_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("ContactDetailnumber initiating call from contextmenu.", null, Velrovo.UniConnect.Logging.Tag.GUI);
        OnInitiateCall(false);
    }

    private void MenuItemVideo_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("ContactDetailnumber initiating video-call from contextmenu.", null, Velrovo.UniConnect.Logging.Tag.GUI);
        OnInitiateCall(true);
    }

    private void MenuItemMail_Click(object sender, RoutedEventArgs e)
    {
        Log.Debug("ContactDetailnumber opening mail from contextmenu.", null, Velrovo.UniConnect.Logging.Tag.Contacts);
        OpenMail();
    }
}
