using System.ComponentModel;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// Base of the business objects and view models that windows bind to.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
