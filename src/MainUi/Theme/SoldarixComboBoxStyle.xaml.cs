/*
 * Code-behind for a ComboBox style resource dictionary; its constructor loads the XAML, and its
 * mouse-enter handler does nothing.
 */
namespace MainUi.Theme
{
    using System.Windows;
    using System.Windows.Input;

    // https://stackoverflow.com/questions/9371381/how-to-change-default-combobox-style
    public partial class SoldarixComboBoxStyle : ResourceDictionary
    {
        public SoldarixComboBoxStyle()
        {
            this.InitializeComponent();
        }

        void PART_ComboBox_OnMouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
