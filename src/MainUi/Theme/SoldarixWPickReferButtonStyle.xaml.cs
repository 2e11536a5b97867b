using System.Windows;
using System.Windows.Controls;

namespace MainUi.Theme
{
    /// <summary>
    /// Code-behind of a XAML resource dictionary (its base class comes from the XAML), with no logic of its own.
    /// </summary>
    public partial class SoldarixWPickReferButtonStyle
    {
        public SoldarixWPickReferButtonStyle()
        {
        }

    }
}
