// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// How a dialog was closed.
    /// </summary>
    public enum ButtonResult
    {
        /// <summary>No button (closed another way).</summary>
        None = 0,

        /// <summary>OK.</summary>
        OK = 1,

        /// <summary>Cancel.</summary>
        Cancel = 2,

        /// <summary>Abort.</summary>
        Abort = 3,

        /// <summary>Retry.</summary>
        Retry = 4,

        /// <summary>Ignore.</summary>
        Ignore = 5,

        /// <summary>Yes.</summary>
        Yes = 6,

        /// <summary>No.</summary>
        No = 7
    }

    /// <summary>
    /// Parameters passed to a dialog.
    /// </summary>
    public interface IDialogParameters
    {
        /// <summary>
        /// The value of the key as T (default when missing).
        /// </summary>
        T GetValue<T>(string key);
    }

    /// <summary>
    /// Key/value dialog parameters.
    /// </summary>
    public class DialogParameters : IDialogParameters
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Adds an entry.
        /// </summary>
        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <inheritdoc/>
        public T GetValue<T>(string key)
        {
            return ParameterValue.Convert<T>(ParameterValue.Find(entries, key));
        }
    }

    /// <summary>
    /// The outcome of a dialog.
    /// </summary>
    public interface IDialogResult
    {
        /// <summary>
        /// The button that closed the dialog.
        /// </summary>
        ButtonResult Result { get; }

        /// <summary>
        /// Values returned by the dialog.
        /// </summary>
        IDialogParameters Parameters { get; }
    }

    /// <summary>
    /// A dialog outcome.
    /// </summary>
    public class DialogResult : IDialogResult
    {
        /// <summary>
        /// Creates a result with no parameters.
        /// </summary>
        public DialogResult(ButtonResult result)
            : this(result, new DialogParameters())
        {
        }

        /// <summary>
        /// Creates a result with parameters.
        /// </summary>
        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters ?? new DialogParameters();
        }

        /// <inheritdoc/>
        public ButtonResult Result { get; }

        /// <inheritdoc/>
        public IDialogParameters Parameters { get; }
    }

    /// <summary>
    /// Implemented by the view model (or view) of a dialog.
    /// </summary>
    public interface IDialogAware
    {
        /// <summary>
        /// The window title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Raised by the dialog to close itself with a result.
        /// </summary>
        event Action<IDialogResult> RequestClose;

        /// <summary>
        /// False keeps the window open.
        /// </summary>
        bool CanCloseDialog();

        /// <summary>
        /// Called after the window closed.
        /// </summary>
        void OnDialogClosed();

        /// <summary>
        /// Called before the window is shown.
        /// </summary>
        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// Shows dialogs by registered view name.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the view registered under name in a modal window; callback gets the result.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
