// Runtime stand-in of WPF's System.Windows.FrameworkElement (PresentationFramework) under Mono, not used at compile time: a base type of the controls; no layout.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public FrameworkElement()
        {
        }

        public double Width { get; set; }

        public double MinWidth { get; set; }

        public double MaxHeight { get; set; }

        public object DataContext { get; set; }

        public object Tag { get; set; }

        /// <summary>False: nothing is ever loaded into a window here.</summary>
        public bool IsLoaded => false;

        public event EventHandler Initialized;

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        public event DependencyPropertyChangedEventHandler DataContextChanged;
    }
}
