// Runtime stand-in of WPF's System.Windows.Media.Visual (PresentationCore) under Mono, not used at compile time: a base type of the elements; nothing is drawn.
using System.Windows;

namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
        protected Visual()
        {
        }
    }
}
