// Runtime stand-in of WPF's System.Windows.ResourceDictionary (PresentationFramework) under Mono, not used at compile time: a base type of the style dictionaries; nothing is loaded from markup.
namespace System.Windows
{
    public class ResourceDictionary
    {
    }
}
