/*
 * Revit command that opens the vertical alignment window. It stores every level in the document,
 * sorted by elevation and then id, and the generating level of the current view in static
 * properties, failing when there are no levels. A new window is created and shown only if none is
 * loaded, so running it again just refreshes that data. The command is offered only in floor plan,
 * ceiling plan and elevation views.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.Messaging;
using MainUi.GuiCommon;
using RevitCommon;
using UiCommon;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace MainUi.AlignMepCurve
{
  [AppContext.Protector.Auth(AppContext.Protector.AuthType.Registered)]
  [TransactionAttribute(TransactionMode.Manual)]
  public sealed class AlignVerticalCmd : UniqueTransactionCmd
  {
    public static AlignVerticalWindow WindowEntry { get; private set; }

    public static List<Level> LevelsInDoc { get; private set; }

    public static Level ViewGenLevel { get; private set; }

    protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
    {
      var fec = new FilteredElementCollector(Aid.Doc).OfClass(typeof(Level));
      // The rough comparer treats nearly equal elevations as ties, which then sort by id, so the
      // order is stable.
      LevelsInDoc = fec.Cast<Level>()
        .OrderBy(_ => _.Elevation, DoubleComparer.DefaultRough)
        .ThenBy(_ => _.Id.IntegerValue)
        .ToList();
      if (LevelsInDoc.Any() == false)
      {
        msg = "当前工程文档中没有任何标高。";
        return Result.Failed;
      }

      // Null when the command data has no view or the view has no generating level.
      ViewGenLevel = cmd?.View?.GenLevel;

      if (WindowEntry == null || WindowEntry.IsLoaded == false)
      {
        WindowEntry = MvvmLightUtil.NewWpfElementEntry<AlignVerticalWindow>();
        WindowEntry.Expandable = true;
        WindowEntry.CommandType = GetType();

        var activeUIView = Aid.UiDoc.GetActiveUIView();
        WindowEntry.SetStartLocation(activeUIView);
        WindowEntry.Show();
      }

      return Result.Succeeded;
    }

    // The ribbon asks the command class itself; AlignVerticalAvailability decides.
    protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet categories)
      => new AlignVerticalAvailability().IsCommandAvailable(uiApp, categories);
  }

  public sealed class AlignVerticalAvailability : IExternalCommandAvailability
  {
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      // With no open document the command is unavailable; otherwise the active graphical view's
      // type decides.
      if (applicationData.Application.Documents.Size > 0)
      {
        var vt = applicationData.ActiveUIDocument.ActiveGraphicalView.ViewType;
        return vt == ViewType.FloorPlan
          || vt == ViewType.CeilingPlan
          || vt == ViewType.Elevation;
      }
      else
      {
        return false;
      }
    }
  }
}
