/*
 * Handles dial pad clicks. Each button's Tag holds its tone, which is written into the identity
 * window's contact box and sent as DTMF through the data context. A button with a blank Tag
 * instead clears the box and calls the window's voice box action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI.Controls;

public partial class DialPad : UserControl
{
    /// <summary>
    /// Set by Window.GetWindow on the first click and reused after that.
    /// </summary>
    IdentityWindow identityWindow;

    public DialPad()
    {
        InitializeComponent();
    }

    private void DialpadButton_Click(object sender, RoutedEventArgs e)
    {
        var button = (Button)sender;
        var tone = button.Tag?.ToString();

        Log.Debug($"Clicked on dialpad button [\"{tone}\"].", tag: Velrovo.UniConnect.Logging.Tag.Velrovo);

        if (identityWindow == null)
            identityWindow = (IdentityWindow)Window.GetWindow(this);
        
        var txtCmb = identityWindow.cmbContact;
        
        if (!String.IsNullOrWhiteSpace(tone))
        {
            // If text is selected, the tone replaces the selection and the selection is then
            // collapsed. Otherwise the tone is inserted at the caret.
            if (txtCmb.SelectedText != String.Empty)
            {
                // ReSharper disable once PossibleNullReferenceException
                txtCmb.SelectedText = tone;
                txtCmb.SelectionLength = 0;
            }
            else
            {
                int curPos = txtCmb.CaretIndex;
                txtCmb.Text = txtCmb.Text.Insert(curPos, tone);
                txtCmb.CaretIndex = curPos + 1;
            }

            // DTMF errors are logged and swallowed, so the focus change still happens.
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                ((Velrovo.IXNERO.BusinessLayer.Bindings.IIdentity)DataContext).DialDtmf(tone);
            }
            catch (Exception ex)
            {
                Log.Error($"Error dialing DTMF.", tag: Velrovo.UniConnect.Logging.Tag.Dialing, exception: ex);
            }

            // Set focus to the call button so that further DTMF codes cab be quick added by hitting "Enter"
            identityWindow.btnCall.Focus();
        }
        else
        {
            txtCmb.Text = "";
            identityWindow.CallVoiceBox();
        }
    }
}
