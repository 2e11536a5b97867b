/*
 * Code-behind for the export filter window; its constructor only loads the XAML-defined content.
 */
#region

using RevitCommon;
using System.Windows;
using Autodesk.Revit.UI;
using MvvmDialogs;
using UiCommon;
using System.Windows.Forms;

#endregion

namespace MainUi.PortFilter
{
    public partial class ExportFilterWindow : UniqueWindow
    {
        public ExportFilterWindow() { InitializeComponent(); }
    }
}
