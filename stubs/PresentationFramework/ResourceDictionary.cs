// Runtime stand-in of WPF's System.Windows.ResourceDictionary (PresentationFramework) under Mono, not used at compile time: resources kept by key; nothing is loaded from markup.
using System.Collections.Generic;

namespace System.Windows
{
    public class ResourceDictionary : Dictionary<object, object>
    {
    }
}
