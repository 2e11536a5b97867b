/*
 * Code-behind for the rotate-accessory window. It only loads the XAML layout, and the window
 * derives from UniqueWindow.
 */
#region Namespaces

using System.Windows;
using System.Windows.Controls;
using UiCommon;

#endregion

namespace MainUi.RotateAccessary
{
    // RotateAccessaryWindow.xaml 的交互逻辑
    public partial class RotateAccessaryWindow : UniqueWindow
    {
        public RotateAccessaryWindow()
        {
            InitializeComponent();            
        }
    }
}
