/*
 * Loads the document's levels and the invoking view's generating level into static properties,
 * then opens the single horizontal alignment window unless one is already loaded. The window's
 * view model reads these properties during Init. The command fails with a message when the
 * document has no levels, and button availability is delegated to AlignHorizontalAvailability.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using MainUi.GuiCommon;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using UiCommon;

namespace MainUi.AlignMepCurve {
    /// <summary>
    /// 横向管线对齐命令
    /// </summary>
    // 【AppContext.Protector】
    [AppContext.Protector.Auth(AppContext.Protector.AuthType.Registered)]
    [Transaction(TransactionMode.Manual)]
    public sealed class AlignHorizontalCmd : UniqueTransactionCmd {
        /// <summary>
        /// Shared with the view model, which builds its reference picker from this window. A new
        /// window is created only when none exists or the previous one is no longer loaded.
        /// </summary>
        public static AlignHorizontalWindow WindowEntry { get; private set; }

        public static List<Level> LevelsInDoc { get; private set; }

        public static Level ViewGenLevel { get; private set; }

        /// <summary>
        /// 外部命令入口
        /// </summary>
        protected override Result Execute(ExternalCommandData cmd,
                                          ref string msg,
                                          ElementSet es) {
            FilteredElementCollector levels = new FilteredElementCollector(Aid.Doc)
                                                .OfClass(typeof(Level));

            // Levels are sorted by elevation using a rough tolerance, so levels whose elevations
            // compare equal are ordered by element id. The view model's fallback picks the first
            // entry, which is the lowest level.
            LevelsInDoc = levels.Cast<Level>()
                                .OrderBy(l => l.Elevation, Common.DoubleComparer.DefaultRough)
                                .ThenBy(l => l.Id.IntegerValue)
                                .ToList();
            if (!(LevelsInDoc?.Any() ?? false)) {
                msg = "当前工程文档中没有任何标高。";
                return Result.Failed;
            }

            // Null when the command runs from a view without a generating level; Init then falls
            // back to the last-used level or the first level.
            ViewGenLevel = cmd?.View?.GenLevel;

            if (WindowEntry == null || !(WindowEntry?.IsLoaded ?? false)) {
                WindowEntry = MvvmLightUtil.NewWpfElementEntry<AlignHorizontalWindow>();
                WindowEntry.Expandable = true;
                WindowEntry.CommandType = GetType();

                UIView view = Aid.UiDoc.GetActiveUIView();
                WindowEntry.SetStartLocation(view);
                Autodesk.Revit.DB.View dbView = Aid.Doc.GetElement(view.ViewId) as Autodesk.Revit.DB.View;

                WindowEntry.Show();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// 按钮可用性，由 <see cref="AlignHorizontalAvailability"/> 决定
        /// </summary>
        protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet categories)
            => new AlignHorizontalAvailability().IsCommandAvailable(uiApp, categories);
    }
}
