// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>
    /// Attached property that sets a view's DataContext to its view model found by convention:
    /// namespace segment <c>Views</c> becomes <c>ViewModels</c>, and the type name gets
    /// <c>ViewModel</c> appended (a name ending in <c>View</c> also tries <c>Model</c>).
    /// </summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// When true, the view model is created (through the container once the bootstrapper ran)
        /// and set as DataContext.
        /// </summary>
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        /// <summary>
        /// Creates view models; set by the bootstrapper, Activator when null.
        /// </summary>
        internal static Func<Type, object> Factory { get; set; }

        /// <summary>
        /// Gets the AutoWireViewModel value of an element.
        /// </summary>
        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        /// <summary>
        /// Sets the AutoWireViewModel value of an element.
        /// </summary>
        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || DesignerProperties.GetIsInDesignMode(d) || !(d is FrameworkElement view))
            {
                return;
            }

            Type viewModelType = FindViewModelType(view.GetType());
            if (viewModelType != null)
            {
                Func<Type, object> factory = Factory;
                view.DataContext = factory != null ? factory(viewModelType) : Activator.CreateInstance(viewModelType);
            }
        }

        private static Type FindViewModelType(Type viewType)
        {
            string[] segments = (viewType.Namespace ?? string.Empty).Split('.');
            int index = Array.LastIndexOf(segments, "Views");
            if (index < 0)
            {
                return null;
            }

            segments[index] = "ViewModels";
            string prefix = string.Join(".", segments) + ".";
            string name = viewType.Name;
            string[] candidates = name.EndsWith("View", StringComparison.Ordinal)
                ? new[] { name + "Model", name + "ViewModel" }
                : new[] { name + "ViewModel" };

            foreach (string candidate in candidates)
            {
                Type type = viewType.Assembly.GetType(prefix + candidate);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }
    }
}
