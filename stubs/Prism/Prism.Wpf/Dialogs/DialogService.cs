// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Prism.Unity;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Shows the view registered under a name (RegisterForNavigation) in a plain modal Window.
    /// </summary>
    internal sealed class DialogService : IDialogService
    {
        private readonly UnityContainerExtension container;

        internal DialogService(UnityContainerExtension container)
        {
            this.container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Type viewType = container.FindViewType(name)
                ?? throw new InvalidOperationException($"No view is registered as '{name}'.");
            object view = container.Resolve(viewType);
            // The view itself may implement IDialogAware in this stub, whereas Prism accepts only
            // the view's DataContext and throws otherwise.
            IDialogAware aware = view as IDialogAware ?? (view as FrameworkElement)?.DataContext as IDialogAware
                ?? throw new InvalidOperationException($"The view '{name}' or its DataContext must implement IDialogAware.");

            // The window settings are fixed in this stub, unlike Prism, which builds its
            // registered dialog window and applies any style set through its Dialog attached
            // properties.
            var window = new Window
            {
                Content = view,
                DataContext = (view as FrameworkElement)?.DataContext,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)) { Source = aware });
            Window owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }

            IDialogResult result = null;
            bool closed = false;
            Action<IDialogResult> requestClose = r =>
            {
                IDialogResult previous = result;
                result = r;
                window.Close();
                if (!closed)
                {
                    result = previous;
                }
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !aware.CanCloseDialog();
            aware.RequestClose += requestClose;
            window.Closing += closing;
            window.Closed += (s, e) =>
            {
                closed = true;
                aware.RequestClose -= requestClose;
                window.Closing -= closing;
                aware.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };

            aware.OnDialogOpened(parameters ?? new DialogParameters());
            window.ShowDialog();
        }
    }
}
