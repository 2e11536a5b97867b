using System.Windows;

namespace MainUi.Theme
{
    /// <summary>
    /// Code-behind for a XAML resource dictionary, with no logic of its own.
    /// </summary>
    public partial class SoldarixButtonBaseStyle : ResourceDictionary
    {
        public SoldarixButtonBaseStyle()
        {
        }
    }
}
