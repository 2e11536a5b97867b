/*
 * Code-behind for the MEP curve spacing window, a UniqueWindow whose constructor only loads its
 * XAML.
 */
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using UiCommon;
using RevitCommon;

namespace MainUi.MepCurveSpacing
{
    /// <summary>
    ///     MepCurveSpacingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MepCurveSpacingWindow : UniqueWindow
    {
        public MepCurveSpacingWindow()
        {
            InitializeComponent();
        }
    }
}
