/*
 * Declares a selectable list entry with text, id, icon and a HasState and State flag pair, raising
 * SelectionChanged and exposing an ItemSelected command.
 */
using System;
using Velrovo.Net.Services.PresenceService;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IMultiSelectListItemViewModel
    {
        bool HasState { get; }
        System.Drawing.Image Icon { get; }
        string Id { get; }
        event EventHandler SelectionChanged;
        Command.RelayCommand ItemSelected { get; }
        bool State { get; }
        string Text { get; }
    }
}
