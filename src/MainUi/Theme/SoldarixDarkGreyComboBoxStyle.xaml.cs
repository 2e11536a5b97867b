/*
 * Code-behind for a dark grey ComboBox style resource dictionary; its constructor only loads the
 * XAML.
 */
namespace MainUi.Theme
{
    using System.Windows;

    // https://stackoverflow.com/questions/9371381/how-to-change-default-combobox-style
    public partial class SoldarixDarkGreyComboBoxStyle : ResourceDictionary
    {
        public SoldarixDarkGreyComboBoxStyle()
        {
            this.InitializeComponent();
        }
    }
}
