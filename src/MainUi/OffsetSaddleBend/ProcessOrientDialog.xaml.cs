/*
 * Two-choice dialog. Each of its two lazily built RelayCommands sets DialogResult (true or false)
 * and closes the window, and the F and B keys run them while the dialog is modal. The caller reads
 * the choice from DialogResult after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    public partial class ProcessOrientDialog : NaiveWindowBase
    {
        public ProcessOrientDialog()
        {
            InitializeComponent();
        }

        private RelayCommand intoViewClickCmd;
        public RelayCommand IntoViewClickCmd
        {
            get
            {
                // The command is built on first access and cached, so bindings and the key handler
                // share one instance.
                return intoViewClickCmd ?? (intoViewClickCmd = new RelayCommand(OnIntoViewClick));
            }
        }

        private void OnIntoViewClick()
        {
            // WPF allows setting DialogResult only on a window opened with ShowDialog, and throws
            // InvalidOperationException otherwise.
            DialogResult = true;
            this.Close();
        }

        private RelayCommand outFromViewClickCmd;
        public RelayCommand OutFromViewClickCmd
        {
            get
            {
                return outFromViewClickCmd ?? (outFromViewClickCmd = new RelayCommand(OnOutFromViewClick));
            }
        }

        private void OnOutFromViewClick()
        {
            DialogResult = false;
            this.Close();
        }

        protected override void ThisHook_KeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            // Keys are handled only while modal, which matches the DialogResult rule above. While
            // modal, every key is marked handled, including keys other than F and B.
            if (this.IsModal())
            {
                e.Handled = true;
                // KeyData includes modifier keys, so only a bare F or B matches; Shift+F does
                // nothing.
                if (e.KeyData == System.Windows.Forms.Keys.F)
                {
                    IntoViewClickCmd?.Execute(null);
                }
                else if (e.KeyData == System.Windows.Forms.Keys.B)
                {
                    OutFromViewClickCmd?.Execute(null);
                }
            }
        }
    }
}
