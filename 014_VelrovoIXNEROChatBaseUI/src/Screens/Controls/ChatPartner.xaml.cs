/*
 * Code-behind for a chat partner control that exposes a bindable button command, reads its data
 * context as a ChatPartnerDataContext on demand, and asks that data context to unload when the
 * control unloads.
 */
using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
///     Interaction logic for ChatPartner.xaml
/// </summary>
public partial class ChatPartner
{
    #region Dependency Properties

    public static readonly DependencyProperty ButtonCommandProperty =
        DependencyProperty.Register($"{nameof(ButtonCommand)}", typeof(IRelayCommand),
            typeof(ChatPartner), new PropertyMetadata(null));

    #endregion

    private ChatPartnerDataContext? _dataContext;

    #region Constructors

    public ChatPartner()
    {
        InitializeComponent();

        Unloaded += OnUnloaded;
    }

    public ChatPartnerDataContext? ViewModel
    {
        // The first successful cast is cached, so later reads return it even if DataContext
        // changes; a null result is retried on each read.
        get { return _dataContext ??= DataContext as ChatPartnerDataContext; }
    }

    #endregion

    #region Additional Properties

    public IRelayCommand ButtonCommand
    {
        get => (IRelayCommand)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    #endregion

    #region Events

    /// <summary>
    /// Only a data context implementing IViewModelUnload is told to unload; any other or null data
    /// context is left alone.
    /// </summary>
    private void OnUnloaded(object? sender, RoutedEventArgs e)
    {
        (DataContext as IViewModelUnload)?.Unload();
    }

    #endregion
}
