namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

/// <summary>
/// A view model that drops its subscriptions and children when its view goes away.
/// </summary>
public interface IViewModelUnload
{
    void Unload();
}
