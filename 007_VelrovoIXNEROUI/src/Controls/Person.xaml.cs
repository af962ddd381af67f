/*
 * A person entry control that turns mouse and context-menu input into events and can copy the
 * bound person's second display line, formatted for calling, to the clipboard. A double-click
 * raises the shared static PersonClicked unless the control sits, beneath any nested Grids, inside
 * an active call view or a slim call history item. Avatar clicks and context-menu opening raise
 * per-instance events, and each raise is logged at debug level first.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.UniConnect.Logging;
using ContextMenu = System.Windows.Controls.ContextMenu;
using static Velrovo.Platform.Logging.Log;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.UI.Controls;

public partial class Person : UserControl
{
    /// <summary>
    /// Static, so handlers subscribed here receive double-clicks from every Person instance; the
    /// sender tells them apart.
    /// </summary>
    public static event ItemEventHandler<Person>? PersonClicked;
    public event ItemEventHandler<Person>? AvatarClicked;
    public event EventHandler? OpenContextMenu;
    
    protected virtual void OnOpenContextMenu( EventArgs e )
    {
        Debug(
            $"{nameof(Person)} raising event \"OpeninContextMenu\".",
            tag: Velrovo.UniConnect.Logging.Tag.Ui );

        OpenContextMenu?.Invoke(this, e);
    }

    protected virtual void OnAvatarClicked(ItemEventArgs<Person> e)
    {
        Debug(
            $"{nameof(Person)} raising event \"{nameof(AvatarClicked)}\".",
            tag: Velrovo.UniConnect.Logging.Tag.Ui );
        
        AvatarClicked?.Invoke(this, e);
    }

    LogContext logContext = new LogContext();
    public Person()
    {
        InitializeComponent();
    }

    protected virtual void OnPersonClicked(ItemEventArgs<Person> e)
    {
        Debug(
            $"Raising event \"{nameof(PersonClicked)}\".",
            tag: Velrovo.UniConnect.Logging.Tag.Ui );
        
        PersonClicked?.Invoke(this, e);
    }

    private void Person_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        Debug(
            $"Person double clicked.",
            tag: Velrovo.UniConnect.Logging.Tag.Ui );
        

        DependencyObject parent = FindParent();

        // Avoid double opening when double-clicked inside an active call or a call history item
        if(parent is not ActiveCallView && parent is not CallHistoryItemSlim)
        {
            OnPersonClicked( new ItemEventArgs<Person>( this ) );
        }
    }

    /// <summary>
    /// Walks up through directly nested Grid parents and returns the first logical ancestor that is
    /// not a Grid; a null Parent ends the loop and is returned as is.
    /// </summary>
    private DependencyObject FindParent()
    {

        DependencyObject parent = Parent;
        while (parent is Grid)
            parent = ((Grid)parent).Parent;

        return parent;
    }

    private void Avatar_Click( object sender, MouseButtonEventArgs e )
    {
        OnAvatarClicked(this);
    }

    private void Person_ContextMenuOpening( object sender, ContextMenuEventArgs e )
    {
        OnOpenContextMenu( EventArgs.Empty );
    }

    public void Copy_Number()
    {
        // Both start empty so the error log shows how far the copy got: an empty formattedString
        // means it failed before or during formatting.
        string stringToCopy = "";
        string formattedString = "";
        try
        {
            // Throws if DataContext is null or not an IPerson; the catch below logs it instead of
            // letting it escape.
            stringToCopy = ( (IPerson)DataContext ).DisplayLine2;
            formattedString = PhoneNumberConverter.FormatNumberForCalling(stringToCopy);
            Clipboard.SetDataObject(formattedString);
        }
        catch(Exception e)
        {
            Error($"Could not copy phonenumber to clipboard. stringToCopy=\"{stringToCopy}\"; formattedString=\"{formattedString}\";", tag: Velrovo.UniConnect.Logging.Tag.Ui, exception: e );
        }
    }
}
