// Runtime stand-in of WPF's System.Windows.Data.Binding (PresentationFramework) under Mono, not used at compile time:
// only DoNothing, which a converter returns to leave the bound value as it is.
namespace System.Windows.Data
{
    public class Binding
    {
        public static readonly object DoNothing = new object();
    }
}
