namespace Velrovo.IXNERO.ChatBase.Abstractions.DependencyInjection
{
    /// <summary>
    /// The service container of the chat modules (Simple Injector).
    /// </summary>
    public class Container : SimpleInjector.Container
    {
    }
}
