// Runtime stand-in of WPF's System.Windows.Controls.Primitives.MenuBase (PresentationFramework) under Mono, not used at compile time: a base type of the menus; nothing is shown.
namespace System.Windows.Controls.Primitives
{
    public abstract class MenuBase : ItemsControl
    {
    }
}
