/*
 * Code-behind for a message input control that exposes three bindable commands, for toggling
 * emojis, sending a message and reporting typing. The emoji and send commands are only stored for
 * binding, while the typing command is run from the message text box's typing event.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
///     Interaction logic for Input.xaml
/// </summary>
public partial class Input
{
    #region Dependency Properties

    /// <summary>
    /// All three properties default to null, so each command stays unset until a binding or caller
    /// supplies one.
    /// </summary>
    public static readonly DependencyProperty EmojiToggleButtonCommandProperty =
        DependencyProperty.Register($"{nameof(EmojiToggleButtonCommand)}", typeof(ICommand), typeof(Input),
            new PropertyMetadata(null));

    public static readonly DependencyProperty SendMessageButtonCommandProperty =
        DependencyProperty.Register($"{nameof(SendMessageButtonCommand)}", typeof(ICommand), typeof(Input),
            new PropertyMetadata(null));

    public static readonly DependencyProperty OnCurrentlyTypingCommandProperty =
        DependencyProperty.Register(nameof(OnCurrentlyTypingCommand), typeof(IRelayCommand), typeof(Input),
            new PropertyMetadata(null));

    #endregion

    public Input()
    {
        InitializeComponent();
    }

    #region Additional Properties

    public ICommand EmojiToggleButtonCommand
    {
        get => (ICommand)GetValue(EmojiToggleButtonCommandProperty);
        set => SetValue(EmojiToggleButtonCommandProperty, value);
    }

    public ICommand SendMessageButtonCommand
    {
        get => (ICommand)GetValue(SendMessageButtonCommandProperty);
        set => SetValue(SendMessageButtonCommandProperty, value);
    }

    public IRelayCommand OnCurrentlyTypingCommand
    {
        get => (IRelayCommand)GetValue(OnCurrentlyTypingCommandProperty);
        set => SetValue(OnCurrentlyTypingCommandProperty, value);
    }

    #endregion

    #region Events

    /// <summary>
    /// The bound command runs through its ICommand interface with a null parameter and no null
    /// check, so a command must be bound before this event fires.
    /// </summary>
    private void TextBoxMessage_OnCurrentlyTyping(object sender, EventArgs e)
    {
        ((ICommand)OnCurrentlyTypingCommand).Execute(null);
    }

    #endregion
}
