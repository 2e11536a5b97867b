// Replacement for Xceed.Wpf.Toolkit's CheckListBox (package not served here): a list box whose items carry a check state.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class CheckListBox : ListBox
    {
        public static readonly DependencyProperty SelectedMemberPathProperty =
            DependencyProperty.Register(nameof(SelectedMemberPath), typeof(string), typeof(CheckListBox));

        public static readonly DependencyProperty SelectedItemsOverrideProperty =
            DependencyProperty.Register(nameof(SelectedItemsOverride), typeof(IList), typeof(CheckListBox));

        public string SelectedMemberPath
        {
            get => (string)GetValue(SelectedMemberPathProperty);
            set => SetValue(SelectedMemberPathProperty, value);
        }

        /// <summary>
        /// Both properties only store values here, unlike the toolkit's control, which ties them to
        /// items' check states.
        /// </summary>
        public IList SelectedItemsOverride
        {
            get => (IList)GetValue(SelectedItemsOverrideProperty);
            set => SetValue(SelectedItemsOverrideProperty, value);
        }
    }
}
