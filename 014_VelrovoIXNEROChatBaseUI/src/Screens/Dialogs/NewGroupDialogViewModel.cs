/*
 * Holds the state of the new-group dialog: the full chat list, the members already in the group,
 * the current selection, and the command and close callback the window uses.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Dialogs;

public class NewGroupDialogViewModel : BaseViewModel, INewGroupDialogViewModel, IThemePathable, IViewModelUnload
{
    public NewGroupDialogViewModel (IEnumerable<IChatDetailDataContext> chats)
    {
        if (chats == null)
        {
            throw new ArgumentNullException(nameof(chats));
        }
        
        Chats = new ObservableCollection<IChatDetailDataContext>(chats);
        // This is a deferred query over the passed sequence, so every enumeration re-filters it
        // for entries with IsNotPartOf false.
        InitialGroupUsers = chats.Where(c => !c.IsNotPartOf);
        CurrentlySelectedChats = new ObservableCollection<IChatDetailDataContext>(); 
    }

    public bool IsCreatingNew { get; set; }
    public IEnumerable<IChatDetailDataContext> InitialGroupUsers { get; set; }
    public string GroupTitle { get; set; }
    public ObservableCollection<IChatDetailDataContext> Chats { get; set; }
    public ObservableCollection<IChatDetailDataContext> CurrentlySelectedChats { get; set; }
    public IRelayCommand ActionCommand { get; set; }
    public Action CloseWindow { get; set; }
    public string ThemePath { get; set; }

    /// <summary>
    /// Unloads each chat that supports it, then clears and nulls the collections and the command,
    /// so the view model cannot be used after this call.
    /// </summary>
    public void Unload()
    {
        foreach (var chat in Chats)
        {
            (chat as IViewModelUnload)?.Unload();;
        }
        Chats.Clear();
        CurrentlySelectedChats.Clear();
        Chats = null;
        CurrentlySelectedChats = null;
        InitialGroupUsers = null;
        ActionCommand = null;
    }
}
