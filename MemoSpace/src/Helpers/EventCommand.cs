/*
 * Lets XAML attach a command to one of five routed events (Loaded, Unloaded, ScrollChanged,
 * SelectionChanged, MouseLeftButtonDown) through attached properties built by Register. Each
 * property gets one handler delegate of its own. Setting the property removes that delegate from
 * the element and adds it back only when the new value is non-null, so an element holds at most
 * one subscription per property. When the event reaches the element, the handler reads whatever
 * command is stored on the sender at that moment, so swapping commands later needs no re-wiring.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MemoSpace.Helpers
{
    /// <summary>
    /// Attached properties that run a view model command when an element raises an event; the
    /// command gets the event's args as its parameter.
    /// </summary>
    public static class EventCommand
    {
        /// <summary>
        /// Each field runs Register once when the class initializes. The name passed must match the
        /// Get/Set accessor names so XAML can resolve the attached property.
        /// </summary>
        public static readonly DependencyProperty LoadedProperty = Register("Loaded", FrameworkElement.LoadedEvent);
        public static readonly DependencyProperty UnloadedProperty = Register("Unloaded", FrameworkElement.UnloadedEvent);
        public static readonly DependencyProperty ScrollChangedProperty = Register("ScrollChanged", ScrollViewer.ScrollChangedEvent);
        public static readonly DependencyProperty SelectionChangedProperty = Register("SelectionChanged", Selector.SelectionChangedEvent);
        public static readonly DependencyProperty MouseLeftButtonDownProperty = Register("MouseLeftButtonDown", UIElement.MouseLeftButtonDownEvent);

        public static ICommand GetLoaded(DependencyObject obj) => (ICommand)obj.GetValue(LoadedProperty);
        public static void SetLoaded(DependencyObject obj, ICommand value) => obj.SetValue(LoadedProperty, value);
        public static ICommand GetUnloaded(DependencyObject obj) => (ICommand)obj.GetValue(UnloadedProperty);
        public static void SetUnloaded(DependencyObject obj, ICommand value) => obj.SetValue(UnloadedProperty, value);
        public static ICommand GetScrollChanged(DependencyObject obj) => (ICommand)obj.GetValue(ScrollChangedProperty);
        public static void SetScrollChanged(DependencyObject obj, ICommand value) => obj.SetValue(ScrollChangedProperty, value);
        public static ICommand GetSelectionChanged(DependencyObject obj) => (ICommand)obj.GetValue(SelectionChangedProperty);
        public static void SetSelectionChanged(DependencyObject obj, ICommand value) => obj.SetValue(SelectionChangedProperty, value);
        public static ICommand GetMouseLeftButtonDown(DependencyObject obj) => (ICommand)obj.GetValue(MouseLeftButtonDownProperty);
        public static void SetMouseLeftButtonDown(DependencyObject obj, ICommand value) => obj.SetValue(MouseLeftButtonDownProperty, value);

        /// <summary>
        /// Registers a command property that keeps one handler of the routed event on the element
        /// while the command is set; the handler runs the command current at that time.
        /// </summary>
        private static DependencyProperty Register(string name, RoutedEvent routedEvent)
        {
            // Starts null so the handler lambda can capture the variable before the property
            // exists. It is assigned below before any handler can be attached, because attaching
            // happens only in the property's change callback.
            DependencyProperty property = null;
            RoutedEventHandler handler = (sender, args) =>
            {
                ICommand command = ((DependencyObject)sender).GetValue(property) as ICommand;
                // The event args go to both CanExecute and Execute. A stored value that is not an
                // ICommand reads as null, and nothing runs.
                if (command != null && command.CanExecute(args))
                {
                    command.Execute(args);
                }
            };
            property = DependencyProperty.RegisterAttached(name, typeof(ICommand), typeof(EventCommand),
                new PropertyMetadata(null, (d, e) =>
                {
                    // Only UIElements get a handler; on other objects the value is stored but
                    // never fires.
                    if (d is UIElement element)
                    {
                        // Removing first keeps a second assignment from stacking another handler.
                        // Removing a handler that was never added does nothing.
                        element.RemoveHandler(routedEvent, handler);
                        if (e.NewValue != null)
                        {
                            element.AddHandler(routedEvent, handler);
                        }
                    }
                }));
            return property;
        }
    }
}
