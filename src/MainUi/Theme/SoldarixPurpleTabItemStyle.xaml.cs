/*
 * Code-behind for a TabItem style dictionary; its constructor only loads the XAML.
 */
namespace MainUi.Theme
{
    using System.Windows;

    public partial class SoldarixPurpleTabItemStyle : ResourceDictionary
    {
        public SoldarixPurpleTabItemStyle()
        {
            this.InitializeComponent();
        }
    }
}
