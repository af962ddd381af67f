using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.UI.Collections;

/// <summary>
/// An observable collection whose change notifications can be held back during bulk changes;
/// switching SuppressNotification off again raises a single Reset.
/// </summary>
public class SuppressibleObservableCollection<T> : ObservableCollection<T>
{
    private bool _suppressNotification;

    public SuppressibleObservableCollection()
    {
    }

    public SuppressibleObservableCollection(IEnumerable<T> items) : base(items)
    {
    }

    public bool SuppressNotification
    {
        get => _suppressNotification;
        set
        {
            _suppressNotification = value;
            if (!value)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (!_suppressNotification)
        {
            base.OnCollectionChanged(e);
        }
    }
}
