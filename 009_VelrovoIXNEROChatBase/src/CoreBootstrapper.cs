/*
 * Builds one shared dependency container for the chat services. Bootstrap takes factories for the
 * host-supplied event aggregator, protocol, crypto and repository, plus a message mapper. It
 * registers them alongside the chat services as singletons and only then exposes the container
 * through Container. Overlapping or repeated calls return without registering again, a failed
 * registration can be retried, and Destroy disposes the container and starts a fresh one.
 */
using System;
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.DependencyInjection;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.ChatBase.Services;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase;

public static class CoreBootstrapper
{
    /// <summary>
    /// Not readonly because Destroy swaps in a new instance; it also serves as the lock object in
    /// Bootstrap.
    /// </summary>
    private static Container _container = new();

    private static bool _isBootstrapped;
    private static bool _currentlyBootstrapping;
    /// <summary>
    /// Callers see null until a Bootstrap call has finished registering successfully, so a
    /// half-registered container is not handed out.
    /// </summary>
    public static Container? Container => _isBootstrapped ? _container : null;

    public static IExternalDelegates ExternalDelegates { get; } = new ExternalDelegates();

    public static void Bootstrap(
        Func<IEventAggregator> eventAggregator,
        Func<IProtocol> protocol,
        Func<IDataCrypt> dataCrypt,
        Func<IChatRepository> repository,
        IMessageMapper messageMapper)
    {
        // The lock guards only the check-and-set of the in-progress flag; a second caller arriving
        // while registration runs returns immediately, before registration has finished.
        if (_isBootstrapped) return;
        if (_currentlyBootstrapping) return;
        lock (_container)
        {
            if (_currentlyBootstrapping) return;
            _currentlyBootstrapping = true;
        }

        try
        {
            // Arguments are passed in RegisterServices' order, where repository comes before
            // dataCrypt, unlike Bootstrap's own parameter order.
            RegisterServices(eventAggregator, protocol, repository, dataCrypt, ExternalDelegates, messageMapper);

            _isBootstrapped = true;
        }
        catch (Exception)
        {
            // A failed registration leaves the container hidden and rethrows; the finally block
            // clears the in-progress flag so a later call may try again.
            _isBootstrapped = false;
            throw;
        }
        finally
        {
            _currentlyBootstrapping = false;
        }
    }

    /// <summary>
    /// Each factory lambda resolves its dependencies from the container only when invoked, not at
    /// registration, so a factory may name a service registered below it, as ChatManageService's
    /// does with IRosterService and IContactService.
    /// </summary>
    private static void RegisterServices(Func<IEventAggregator> eventAggregator,
        Func<IProtocol> protocol,
        Func<IChatRepository> repository,
        Func<IDataCrypt> dataCrypt, IExternalDelegates externalDelegates, IMessageMapper messageMapper)
    {
        // The host's factories are registered as singletons, while the delegates object and
        // message mapper are registered as ready instances.
        _container.RegisterSingleton(eventAggregator);
        _container.RegisterSingleton(protocol);
        _container.RegisterSingleton(repository);
        _container.RegisterSingleton(dataCrypt);
        // This is the same ExternalDelegates instance exposed on CoreBootstrapper, so delegates
        // the host assigns there are what the services see.
        _container.RegisterInstance(externalDelegates);
        _container.RegisterInstance(messageMapper);

        _container.RegisterSingleton<ISessionService>(() =>
            new SessionService(
                _container.GetInstance<IProtocol>()
            ));

        _container.RegisterSingleton<IChatArchiveService>(() =>
            new ChatArchiveService(
                _container.GetInstance<IChatRepository>(),
                _container.GetInstance<IProtocol>(),
                _container.GetInstance<ISessionService>(),
                _container.GetInstance<IEventAggregator>()
            ));

        _container.RegisterSingleton<IMessageService>(() =>
            new MessageService(
                _container.GetInstance<IEventAggregator>(),
                _container.GetInstance<IProtocol>(),
                _container.GetInstance<IChatRepository>(),
                externalDelegates,
                _container.GetInstance<IChatArchiveService>(),
                _container.GetInstance<ISessionService>()
            ));

        _container.RegisterSingleton<IChatManageService>(() =>
            new ChatManageService(
                _container.GetInstance<IProtocol>(),
                _container.GetInstance<IRosterService>(),
                _container.GetInstance<IChatArchiveService>(),
                _container.GetInstance<IContactService>(),
                _container.GetInstance<ISessionService>(),
                _container.GetInstance<IMessageService>(),
                _container.GetInstance<IChatRepository>(),
                _container.GetInstance<IEventAggregator>()
            ));

        _container.RegisterSingleton<IContactService>(() =>
            new ContactService(
                _container.GetInstance<IProtocol>()
            ));

        _container.RegisterSingleton<IRosterService>(() =>
            new RosterService(
                _container.GetInstance<IProtocol>(),
                _container.GetInstance<IContactService>(),
                _container.GetInstance<IEventAggregator>()
            ));

        _container.RegisterSingleton<IPresenceService>(() =>
            new PresenceService(
                _container.GetInstance<IProtocol>(),
                _container.GetInstance<IContactService>(),
                _container.GetInstance<IRosterService>(),
                _container.GetInstance<IExternalDelegates>(),
                _container.GetInstance<ISessionService>(),
                _container.GetInstance<IEventAggregator>()
            ));
    }

    /// <summary>
    /// Disposes the container and replaces it with a fresh instance, so Bootstrap after Destroy
    /// registers into a new container.
    /// </summary>
    public static void Destroy()
    {
        if (_isBootstrapped)
        {
            // The Container property is non-null inside this branch, since it depends on the same
            // flag.
            Container.Dispose();
            _container = new();
        }

        // Reset even when nothing was bootstrapped, so repeated Destroy calls do nothing further.
        _isBootstrapped = false;
    }
}
