/*
 * Declares a list of selectable entries that is replaced wholesale through SetItems, with
 * visibility that can be set and observed through IsVisibleChanged.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IMultiSelectListViewModel
    {
        bool IsVisible { get; set; }
        event EventHandler IsVisibleChanged;

        int Count { get; }
        IList<IMultiSelectListItemViewModel> Items { get; }

        void SetItems(IList<IMultiSelectListItemViewModel> Items);

    }
}
