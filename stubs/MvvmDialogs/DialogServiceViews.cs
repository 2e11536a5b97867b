// Replacement for MvvmDialogs' DialogServiceViews (package not served here): keeps the views registered for the dialog service.
using System.Collections.Generic;
using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("https://github.com/fantasticfiasco/mvvm-dialogs", "MvvmDialogs")]

namespace MvvmDialogs
{
    public static class DialogServiceViews
    {
        private static readonly List<FrameworkElement> registered = new List<FrameworkElement>();

        public static readonly DependencyProperty IsRegisteredProperty = DependencyProperty.RegisterAttached(
            "IsRegistered", typeof(bool), typeof(DialogServiceViews), new PropertyMetadata(false, IsRegisteredChanged));

        public static bool GetIsRegistered(DependencyObject target) => (bool)target.GetValue(IsRegisteredProperty);

        public static void SetIsRegistered(DependencyObject target, bool value) => target.SetValue(IsRegisteredProperty, value);

        internal static IEnumerable<FrameworkElement> Views => registered;

        private static void IsRegisteredChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is FrameworkElement view)) return;
            if ((bool)e.NewValue) registered.Add(view);
            else registered.Remove(view);
        }
    }
}
