using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer.Bindings;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The selection list the operator screen shows over its state (DND, route DND, dial-out route,
/// profile); choosing an entry hides it.
/// </summary>
public class MultiSelectListViewModel : BindableBase, IMultiSelectListViewModel
{
    private bool isVisible;
    private IList<IMultiSelectListItemViewModel> items = new List<IMultiSelectListItemViewModel>();

    public event EventHandler IsVisibleChanged;

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (isVisible != value)
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public int Count => items.Count;

    public IList<IMultiSelectListItemViewModel> Items => items;

    public void SetItems(IList<IMultiSelectListItemViewModel> Items)
    {
        foreach (var item in items)
        {
            item.SelectionChanged -= Item_SelectionChanged;
        }
        items = Items?.ToList() ?? new List<IMultiSelectListItemViewModel>();
        foreach (var item in items)
        {
            item.SelectionChanged += Item_SelectionChanged;
        }
        OnPropertyChanged(nameof(this.Items));
        OnPropertyChanged(nameof(Count));
    }

    private void Item_SelectionChanged(object sender, EventArgs e)
    {
        IsVisible = false;
    }
}
