/*
 * Runs as a Revit command that shows the connection window without blocking Revit. A static
 * property keeps at most one instance, so running the command again reuses a window that is
 * already open.
 */
using System.Windows;
using AppContext.Protector;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MainUi.GuiCommon;
using RevitCommon;
using UiCommon;

namespace MainUi.ConnectMepCurve
{
    [Transaction( TransactionMode.Manual )]
    [Auth( AuthType.Registered )]
    public class ConnectMepCmd : UniqueTransactionCmd
    {
        public static ConnectMepWindow WindowEntry { get; private set; }

        protected override Result Execute( ExternalCommandData commandData, ref string message,
            ElementSet elements )
        {
            // A closed window reports IsLoaded as false, so running the command after closing it
            // builds a fresh window; while a window is open, the command only returns Succeeded.
            if( WindowEntry == null || WindowEntry.IsLoaded == false )
            {
                WindowEntry = MvvmLightUtil.NewWpfElementEntry<ConnectMepWindow>();
                WindowEntry.CommandType = GetType();
                var view = Aid.UiDoc.GetActiveUIView();
                WindowEntry.SetStartLocation( view );
                WindowEntry.Show();
            }

            return Result.Succeeded;
        }
    }
}
