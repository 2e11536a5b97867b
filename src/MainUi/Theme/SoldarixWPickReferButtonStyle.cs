/*
 * A plain class, not a resource dictionary, with only an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace MainUi.Theme
{
    public class SoldarixWPickReferButtonStyle
    {
        public SoldarixWPickReferButtonStyle()
        {
        }

    }
}
