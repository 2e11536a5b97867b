/*
 * Dialog window for choosing filters and target views; its constructor caps MaxHeight before
 * loading the XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Common;
using UiCommon;
using Forms = System.Windows.Forms;

namespace MainUi.MigrateViewFilter {
    #region Class:MigrateViewFilterWindow

    public partial class MigrateViewFilterWindow : NaiveWindowBase {
        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MigrateViewFilterWindow() {
            // For example, a working area 1000 units high gives a MaxHeight of 700.
            this.MaxHeight = WpfDpiUtil.WorkingArea.Height * 0.7;
            this.InitializeComponent();
        }

        #endregion
    }

    #endregion
}
