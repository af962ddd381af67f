/*
 * Hosts a window for choosing chats to form a group and keeps it docked beside a parent window.
 * The constructor sets the view model as the data context and hands it the window's Close. Once
 * loaded, the window takes the parent's height, sits on the side of the parent that faces the
 * screen center, and follows the parent's moves and resizes until closing detaches those handlers.
 * Selection changes rebuild the view model's selected list from the list box plus the initial
 * group members, and typing in the search box re-filters the grouped list by display name.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Dialogs;

/// <summary>
/// Interaction logic for NewGroupDialog.xaml
/// </summary>
public partial class NewGroupDialog : Window, IViewModelUnload
{
    #region Init

    /// <summary>
    /// May be null; then no docking happens and no parent handlers are attached.
    /// </summary>
    private readonly Window _parentWindow;

    public NewGroupDialog(INewGroupDialogViewModel vm, Window parentWindow)
    {
        // Throws ArgumentNullException for a null view model; DataContext is set before
        // InitializeComponent so XAML bindings resolve against it from the start.
        DataContext = ViewModel = vm ?? throw new ArgumentNullException(nameof(vm));
        _parentWindow = parentWindow;
        // Lets the view model close this window through its own Action.
        vm.CloseWindow = Close;
        InitializeComponent();
        Loaded += OnLoaded;
        Closing += NewGroupDialog_Closing;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Positioning waits for Loaded because it reads ActualWidth, which has a measured value
        // only after layout.
        SetupInterlockedLogic();
    }

    public INewGroupDialogViewModel ViewModel { get; protected set; }

    /// <summary>
    /// Runs on Unloaded; afterwards ViewModel is null, so handlers that dereference it must not run
    /// after this point.
    /// </summary>
    public void Unload()
    {
        (ViewModel as IViewModelUnload)?.Unload();
        ViewModel = null;
    }
  #endregion

    private void OnUnloaded(object sender, EventArgs e)
    {
        Unload();
    }

    private void SearchField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Makes the default view re-evaluate its items, so the filter runs again against the new
        // search text.
        CollectionViewSource.GetDefaultView(ChatsPanel.ItemsSource).Refresh();
    }

    private void ChatsPanel_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Rebuilds the selection from scratch on every change. It takes the selected list items,
        // which must be ChatDetailDataContext or Cast throws, then appends every initial group
        // member so existing members always count as selected. Finally it re-queries the command's
        // CanExecute.
        ViewModel.CurrentlySelectedChats = new ObservableCollection<IChatDetailDataContext>(ChatsPanel.SelectedItems.Cast<ChatDetailDataContext>());
        foreach (var groupUser in ViewModel.InitialGroupUsers)
        {
            ViewModel.CurrentlySelectedChats.Add(groupUser);
        }
        ViewModel.ActionCommand.RaiseCanExecuteChanged();
    }

    private void GroupHeaderClicked(object sender, RoutedEventArgs e)
    {
        var groupHeaderControl = (FrameworkElement) sender;
        // The header's Tag holds the group name. Each chat in that group flips its own selection,
        // so a group with 2 of 5 chats selected ends with the other 3 selected and those 2
        // cleared.
        var groupTag = groupHeaderControl.Tag as string;

        var containedItems = ViewModel.Chats.Where(x => x.GroupName == groupTag);

        foreach (var containedItem in containedItems)
        {
            if (!ChatsPanel.SelectedItems.Contains(containedItem))
            {
                ChatsPanel.SelectedItems.Add(containedItem);
            }
            else
            {
                ChatsPanel.SelectedItems.Remove(containedItem);
            }
        }
    }

    private void GroupedItems_OnFilter(object sender, FilterEventArgs e)
    {
        // Items must be ChatDetailDataContext. The match is a case-insensitive substring test
        // through ToLower, so "ann" accepts "Anna", and empty or whitespace text accepts every
        // item.
        var item = (ChatDetailDataContext) e.Item;
        var searchString = SearchField.Text.ToLower();

        if (string.IsNullOrWhiteSpace(searchString) || searchString.Length == 0)
        {
            e.Accepted = true;
            return;
        }
            
        e.Accepted = item.DisplayName.ToLower().Contains(searchString);
    }

    #region Dialog resize and position with parent

    /// <summary>
    /// These Win32 calls find the monitor nearest the parent and read its work area, which is the
    /// screen area excluding taskbars.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);
        
    [DllImport("user32.dll")]
    public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
    /// <summary>
    /// Makes MonitorFromWindow return the nearest monitor instead of none when the parent is off
    /// every screen.
    /// </summary>
    const int MONITOR_DEFAULTTONEAREST = 2;
        
    [StructLayout(LayoutKind.Sequential)]
    public struct MONITORINFO
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public int dwFlags;
    }
        
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
        
    private void SetupInterlockedLogic()
    {
        if (_parentWindow == null)
        {
            return;
        }

        Height = _parentWindow.Height;

        var parentHwnd = new System.Windows.Interop.WindowInteropHelper(_parentWindow).Handle;
        var monitorHandle = MonitorFromWindow(parentHwnd, MONITOR_DEFAULTTONEAREST);

        var monitorInfo = new MONITORINFO();
        // GetMonitorInfo requires cbSize to be set to the structure size before the call.
        monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
        GetMonitorInfo(monitorHandle, ref monitorInfo);
            
        var screenCenterX = monitorInfo.rcWork.Left + (monitorInfo.rcWork.Right - monitorInfo.rcWork.Left) / 2.0;
        // True when the parent's center lies left of the work-area center, and the dialog then
        // goes to the parent's right. Example: a work area of 0–1920 has its center at 960; a
        // parent at Left 100 with Width 400 has its center at 300, so the dialog's Left becomes
        // 510.
        var isParentOnRight = _parentWindow.Left + (_parentWindow.Width / 2.0) < screenCenterX;
            
        Top = _parentWindow.Top;
        if (isParentOnRight)
        {
            Left = _parentWindow.Left + _parentWindow.Width + 10;
        }
        else
        {
            // Otherwise the dialog sits 10 units left of the parent, offset by its own measured
            // width.
            Left = _parentWindow.Left - ActualWidth - 10;
        }
            
        // These subscriptions keep the dialog docked and are removed in NewGroupDialog_Closing.
        _parentWindow.SizeChanged += ParentWindow_SizeChanged;
        _parentWindow.LocationChanged += ParentWindow_LocationChanged;
    }
        
    private void ParentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Height follows the parent on every resize. Position is recomputed too, because a wider
        // parent shifts the right-hand placement.
        Height = _parentWindow.Height;
        UpdatePosition();
    }

    private void ParentWindow_LocationChanged(object sender, EventArgs e)
    {
        UpdatePosition();
    }

    /// <summary>
    /// Repeats the side choice from SetupInterlockedLogic on each move, so dragging the parent
    /// across the screen center flips the dialog to the other side.
    /// </summary>
    private void UpdatePosition()
    {
        Top = _parentWindow.Top;
            
        var parentHwnd = new System.Windows.Interop.WindowInteropHelper(_parentWindow).Handle;
        var monitorHandle = MonitorFromWindow(parentHwnd, MONITOR_DEFAULTTONEAREST);
        var monitorInfo = new MONITORINFO();
        monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
        GetMonitorInfo(monitorHandle, ref monitorInfo);
            
        var screenCenterX = monitorInfo.rcWork.Left + (monitorInfo.rcWork.Right - monitorInfo.rcWork.Left) / 2.0;
        var isParentOnRight = _parentWindow.Left + (_parentWindow.Width / 2.0) < screenCenterX;
            
        if (isParentOnRight)
        {
            Left = _parentWindow.Left + _parentWindow.Width + 10;
        }
        else
        {
            Left = _parentWindow.Left - ActualWidth - 10;
        }
    }

    private void NewGroupDialog_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }
        
    private void NewGroupDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Detaches from the parent so its later moves and resizes no longer reposition this
        // closing window.
        if (_parentWindow != null)
        {
            _parentWindow.SizeChanged -= ParentWindow_SizeChanged;
            _parentWindow.LocationChanged -= ParentWindow_LocationChanged;
        }
        SizeChanged -= NewGroupDialog_SizeChanged;
    }
  #endregion
}
