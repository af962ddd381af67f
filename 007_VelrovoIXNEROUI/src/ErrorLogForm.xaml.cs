using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// An error report: the user describes the problem, and the error mail (with the client log and,
/// for a call of the history, the call, also reported to the phone system) is prepared. The
/// DataContext is the identity as IErrorLogProvider.
/// </summary>
public partial class ErrorLogForm : Window
{
    private readonly string category;
    private readonly ICallHistoryEntry callHistoryEntry;

    public ErrorLogForm(string category, ICallHistoryEntry callHistoryEntry)
    {
        InitializeComponent();
        this.category = category ?? Properties.Resources.SendCallErrorReport;
        this.callHistoryEntry = callHistoryEntry;
        CallText.Text = callHistoryEntry == null ? "" : $"{callHistoryEntry.StartTimeString} {callHistoryEntry.AllNames}";
    }

    private void Send_Click(object sender, RoutedEventArgs e)
    {
        var generator = new MailGenerator();
        generator.GetClientLog((IErrorLogProvider)DataContext);
        generator.GenerateErrorMail((IErrorLogProvider)DataContext, category, DescriptionBox.Text, callHistoryEntry, callHistoryEntry == null);
        Close();
    }
}
