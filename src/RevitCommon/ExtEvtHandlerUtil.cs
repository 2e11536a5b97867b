using System;


using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

using Common;

namespace RevitCommon {
    /// <summary>
    /// This static class represent a Revit API context, and provides some tools 
    /// to help with Revit.Document operations.
    /// </summary>
    /// <remarks>
    /// Each method that modifies the Revit database must start or end a transaction within itself. 
    /// Or start a TransactionGroup to warp further methods.
    /// Note that this class may be used as the base class for External event handlers.
    /// </remarks>
    [Obsolete("如果没用建议清理")]
    [System.Diagnostics.DebuggerStepThrough]
    public class ExtEvtHandlerUtil {
        public Application AsApp { get; }
        public Document DbDoc { get; }
        public UIApplication UiApp { get; }
        public UIDocument UiDoc { get; }

        /// <summary>
        /// Captures the active document once. A later switch of documents is not reflected, and
        /// this throws if no document is open, because ActiveUIDocument is dereferenced.
        /// </summary>
        public ExtEvtHandlerUtil(UIApplication uiApp) {
            uiApp.AssertNotNull(nameof(uiApp));

            UiApp = uiApp;
            UiDoc = uiApp.ActiveUIDocument;
            AsApp = uiApp.Application;
            // DbDoc and UiDoc come from the same ActiveUIDocument read, so they refer to the same
            // document at construction time.
            DbDoc = uiApp.ActiveUIDocument.Document;
        }
    }

}
