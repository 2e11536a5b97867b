/*
 * A modal dialog that asks how to handle a duplicate, shows the bound DispContent text and reports
 * the choice through Operation. Every button sets Operation and then sets DialogResult to true, so
 * callers must read Operation to tell Cancel apart from the other choices. Closing the window
 * without a button leaves Operation at the Cancel default set in the constructor.
 */
using System;
using System.Windows;
using UiCommon;
using static RevitCommon.Workspace;

namespace MainUi
{
    public partial class DuplicatedWarningWindow : NaiveWindowBase
    {
        static DuplicatedWarningWindow()
        {
            // This runs in the static constructor, before any instance exists, so the field is set
            // before InitializeComponent can bind to DispContent; the default value is an empty
            // string.
            DispContentProperty = DependencyProperty.Register(
                nameof(DispContent),
                typeof(string),
                typeof(DuplicatedWarningWindow),
                new PropertyMetadata(string.Empty));
        }

        public static readonly DependencyProperty DispContentProperty;


        public DuplicatedWarningWindow()
        {
            Operation = DuplicatedOperation.Cancel;
            InitializeComponent();
        }


        public DuplicatedOperation Operation { get; private set; }


        public string DispContent
        {
            get => (string)GetValue(DispContentProperty);
            set => SetValue(DispContentProperty, value);
        }


        protected override void This_Initiated(object sender, EventArgs e)
        {
            RevitWindow.SetWpfOwner(this);
        }


        private void xButtonOverwrite_Click(object sender, RoutedEventArgs e)
        {
            Operation = DuplicatedOperation.Overwrite;
            DialogResult = true;
        }


        private void xButtonKeep_Click(object sender, RoutedEventArgs e)
        {
            Operation = DuplicatedOperation.KeepBoth;
            DialogResult = true;
        }


        private void xButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Operation = DuplicatedOperation.Cancel;
            DialogResult = true;
        }
    }
}
