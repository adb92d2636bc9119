// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.Unity
{
    /// <summary>
    /// Starts the application: builds the container, registers the core services and the
    /// application's types, creates and shows the shell.
    /// </summary>
    public abstract class PrismBootstrapper
    {
        private IContainerExtension containerExtension;

        /// <summary>
        /// The container; null until <see cref="Run"/> has created it.
        /// </summary>
        public IContainerProvider Container => containerExtension;

        /// <summary>
        /// Creates the container, registers IEventAggregator, IRegionManager, IDialogService and
        /// the container itself, calls RegisterTypes, creates the shell, attaches the region
        /// manager to it, shows it as the main window when it is a Window, then calls OnInitialized.
        /// </summary>
        public void Run()
        {
            containerExtension = CreateContainerExtension();
            if (!(containerExtension is UnityContainerExtension unity))
            {
                throw new NotSupportedException("This bootstrapper needs a UnityContainerExtension.");
            }

            unity.RegisterInstance(typeof(IContainerExtension), unity);
            unity.RegisterInstance(typeof(IContainerProvider), unity);
            unity.RegisterInstance(typeof(IContainerRegistry), unity);
            unity.RegisterInstance(typeof(IEventAggregator), CreateOnUiThread(() => new EventAggregator()));
            var regionManager = new RegionManager(unity);
            unity.RegisterInstance(typeof(IRegionManager), regionManager);
            unity.RegisterInstance(typeof(IDialogService), new DialogService(unity));
            ViewModelLocator.Factory = unity.Resolve;

            RegisterTypes(unity);

            DependencyObject shell = CreateShell();
            if (shell != null)
            {
                RegionManager.SetRegionManager(shell, regionManager);
                if (shell is Window window)
                {
                    if (Application.Current != null)
                    {
                        Application.Current.MainWindow = window;
                    }

                    window.Show();
                }
            }

            OnInitialized();
        }

        /// <summary>
        /// Creates the container; a <see cref="UnityContainerExtension"/> by default.
        /// </summary>
        protected virtual IContainerExtension CreateContainerExtension()
        {
            return new UnityContainerExtension();
        }

        /// <summary>
        /// Registers the application's types.
        /// </summary>
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>
        /// Creates the shell (usually the main window).
        /// </summary>
        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Called last in <see cref="Run"/>.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        private static T CreateOnUiThread<T>(Func<T> create)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? create() : dispatcher.Invoke(create);
        }
    }
}
