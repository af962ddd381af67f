/*
 * Wires the chat UI into a static dependency container once per process and exposes it afterwards.
 * Bootstrap takes the repositories, services and external delegates and registers them together
 * with factory lambdas for the view-model factories and the GuiManager. It then resolves
 * GuiManager, so the whole graph is built before the container is published. Container returns
 * null until that has succeeded, and Destroy disposes it and clears the flag.
 */
using System;
using System.Windows;
using Velrovo.IXNERO.ChatBase.Abstractions.DependencyInjection;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.UI.Abstractions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;
using Velrovo.IXNERO.ChatBase.UI.Managers;
using Velrovo.IXNERO.ChatBase.UI.Services;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI
{
    public static class UIBootstrapper
    {
        private static readonly Container _container = new();

        private static bool _isBootstrapped;
        private static bool _currentlyBootstrapping;

        /// <summary>
        /// Read when GuiManager is built inside Bootstrap, so a replacement object must be assigned
        /// before Bootstrap to reach the manager.
        /// </summary>
        public static ChatUIBehaviourSettings ChatUISettings { get; set; } = new();
        public static IExternalDelegates ExternalDelegates { get; private set; }

        /// <summary>
        /// Callers get null, not a partly built container, while Bootstrap runs or after it failed.
        /// </summary>
        public static Container Container => _isBootstrapped ? _container : null;

        public static void Bootstrap(
            Func<IEventAggregator> eventAggregator,
            Func<IChatRepository> repository,
            Func<ISessionService> sessionService,
            Func<IPresenceService> presenceService,
            IRosterService rosterService,
            IDataCrypt dataCrypt,
            IMessageMapper messageMapper,
            IExternalDelegates externalDelegates,
            UIElement baseElement)
        {
            // After a successful run, later calls return at once and ignore their arguments.
            if (_isBootstrapped)
            {
                return;
            }

            // These unlocked checks are a fast path. The busy flag is checked again inside the
            // lock below so two concurrent callers cannot both proceed.
            if (_currentlyBootstrapping)
            {
                return;
            }

            lock (_container)
            {
                if (_currentlyBootstrapping)
                {
                    return;
                }

                _currentlyBootstrapping = true;
            }

            try
            {
                ExternalDelegates = externalDelegates;

                // externals and services
                _container.RegisterSingleton(eventAggregator);
                _container.RegisterSingleton(repository);
                // IChatService and IPhotoService use Register rather than RegisterSingleton, and
                // the session service delegate is registered the same way.
                _container.Register<IChatService, ChatService>();
                _container.Register<IPhotoService, PhotoService>();
                _container.Register(sessionService);
                _container.RegisterSingleton(presenceService);
                // Factory lambdas run only when an instance is first requested. A registration can
                // therefore refer to a service registered further down, such as
                // IPartnerAvatarStatusViewModelFactory here.
                _container.RegisterSingleton<INewGroupDialogViewModelFactory>(() =>
                    new GroupDialogViewModelFactory(_container.GetInstance<IChatService>(),
                                                    _container.GetInstance<IPartnerAvatarStatusViewModelFactory>()));

                _container.RegisterSingleton<IPartnerAvatarStatusViewModelFactory>(() =>
                    new PartnerAvatarStatusViewModelFactory(
                        _container.GetInstance<IPresenceService>(),
                        _container.GetInstance<IPhotoService>(),
                        externalDelegates,
                        _container.GetInstance<IEventAggregator>()));

                _container.RegisterSingleton<IChatOverviewViewModelFactory>(() =>
                    new ChatOverviewViewModelFactory(
                        _container.GetInstance<IChatService>(),
                        externalDelegates,
                        _container.GetInstance<IEventAggregator>(),
                        _container.GetInstance<IPartnerAvatarStatusViewModelFactory>()));

                _container.RegisterSingleton<IChatWindowViewModelFactory>(() =>
                    new ChatWindowViewModelFactory(
                            _container.GetInstance<IChatService>(),
                            _container.GetInstance<IPresenceService>(),
                            _container.GetInstance<ISessionService>(),
                            externalDelegates,
                            _container.GetInstance<IEventAggregator>(),
                            _container.GetInstance<INewGroupDialogViewModelFactory>(),
                            _container.GetInstance<IPartnerAvatarStatusViewModelFactory>()
                    ));

                _container.RegisterSingleton<IViewModelFactory>(() =>
                    new ViewModelFactory(
                        _container.GetInstance<IChatOverviewViewModelFactory>(),
                        _container.GetInstance<IChatWindowViewModelFactory>(),
                        _container.GetInstance<INewGroupDialogViewModelFactory>(),
                        _container.GetInstance<IPartnerAvatarStatusViewModelFactory>()
                ));

                _container.RegisterSingleton(() =>
                    new GuiManager(
                        _container.GetInstance<IViewModelFactory>(),
                        _container.GetInstance<IEventAggregator>(),
                        _container.GetInstance<ISessionService>(),
                        ChatUISettings,
                        _container.GetInstance<IChatService>(),
                        baseElement
                    ));

                // These instances are registered before GuiManager is resolved, and that
                // resolution is the first point at which any factory lambda runs.
                _container.RegisterInstance(rosterService);
                _container.RegisterInstance(externalDelegates);
                _container.RegisterInstance(dataCrypt);
                _container.RegisterInstance(messageMapper);

                // The manager subscribes to the chat events when it is built.
                _container.GetInstance<GuiManager>();

                // all done
                _isBootstrapped = true;
            }
            catch (Exception e)
            {
                _isBootstrapped = false;
                // The client's start does not catch, so the failure is logged and Container stays null.
                Velrovo.Platform.Logging.Log.Error("Chat UI bootstrap failed.", e);
            }
            finally
            {
                // Cleared in every case so a failed attempt does not leave later calls returning
                // early on the busy flag.
                _currentlyBootstrapping = false;
            }
        }


        public static void Destroy()
        {
            if (_isBootstrapped)
            {
                // Container is non-null here because _isBootstrapped is true.
                Container.Dispose();
            }

            _isBootstrapped = false;
        }
    }
}
