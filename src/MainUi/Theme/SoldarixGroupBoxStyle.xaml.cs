/*
 * Code-behind for a GroupBox style dictionary; its constructor only loads the XAML.
 */
namespace MainUi.Theme
{
    using System.Windows;

    public partial class SoldarixGroupBoxStyle : ResourceDictionary
    {
        public SoldarixGroupBoxStyle()
        {
            this.InitializeComponent();
        }
    }
}
