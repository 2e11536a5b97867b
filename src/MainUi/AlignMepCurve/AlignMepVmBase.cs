/*
 * Abstract view model shared by the horizontal and vertical MEP curve alignment windows. Each loop
 * pass clears the target curves and runs a subclass-built multi-picker, filtered to MEP category
 * types; TryCommit and idle detection run only if curves were picked. The picker's result decides
 * whether to pick again, stop the loop and tell the view to cancel, pick a reference element, or
 * restart after undo or redo. The chosen reference level is kept as the matching instance from
 * LevelsItemsSource. The alignment method is saved to the GUI config under a key chosen by the
 * subclass, and H, A and R keys switch method or start reference picking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MainUi.Detection;
using RevitCommon;
using UiCommon;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace MainUi.AlignMepCurve
{
  public abstract class AlignMepVmBase : NaiveVmBase
  {
    protected abstract string PICK_MULTI_PROMPT { get; }
    protected abstract string PICK_REFER_ELEM_PROMPT { get; }
    protected abstract string PICK_REFER_POINT_PROMPT { get; }

    protected static readonly double DEFAULT_OFFSET = 2800.0.UnitMmToFt();
    protected static readonly double DEFAULT_TOP_OFFSET = 2800.0.UnitMmToFt();
    protected static readonly double DEFAULT_BOTTOM_OFFSET = 0.0;

    protected Predicate<Element> AllowHorizontal;
    protected Predicate<Element> AllowVertical;

    private AlignmentMethod _alignMethod;
    private List<MEPCurve> _objElems;
    private Level _selectedReferLevel;
    private bool _offsetError;
    private string _errorToolTip;

    protected AlignMepVmBase()
    {
      // A curve qualifies for horizontal alignment only if it is a regular MEP element, lies
      // horizontal, and is either round or has one of its own directions matching the Z axis
      // within the angle tolerance.
      AllowHorizontal = _ =>
      {
        if (ElementPredicates.IsRegularMep(_) == false)
          return false;
        var mepCurve = _ as MEPCurve;
        if (mepCurve.IsHorizontal(null) == false)
          return false;
        return mepCurve.IsRound()
          || mepCurve.GetSelfDirections().Values
            .Any(dir => dir.IsSameDirectionAs(XYZ.BasisZ, Constants.AngleTolerance));
      };
      // Vertical alignment takes any regular MEP element that is vertical, with no shape check.
      AllowVertical = _ => ElementPredicates.IsRegularMep(_)
        && (_ as MEPCurve).IsVertical(null);
      _objElems = new List<MEPCurve>();
      LevelsItemsSource = new ObservableCollection<Level>();
    }

    protected override void Reset()
    {
      ObjElems.Clear();
      LevelsItemsSource.Clear();
      SelectedReferLevel = null;
    }

    public AlignmentMethod AlignMethod
    {
      get => _alignMethod;
      set
      {
        // The config is written only on a real change, so setting the same method again leaves the
        // settings alone.
        if (_alignMethod != value)
        {
          // Each alignment subclass saves to its own config key; any other subclass only updates
          // the property.
          if (this is AlignHorizontalViewModel)
            Workspace.GuiConfig.AlignMepHorAlignMethod = value.ToString();
          else if (this is AlignVerticalViewModel)
            Workspace.GuiConfig.AlignMepVerAlignMethod = value.ToString();
          Set(nameof(AlignMethod), ref _alignMethod, value);
        }
      }
    }

    [Obsolete]
    public MEPCurve ReferElem { get; set; }

    public List<MEPCurve> ObjElems
    {
      get => _objElems;
      protected set => _objElems = value;
    }

    public Level SelectedReferLevel
    {
      get => _selectedReferLevel;
      set
      {
        // A level is accepted only if it is still valid and LevelsItemsSource holds one with the
        // same id; the stored value is the collection's own instance, not the one passed in, and a
        // rejected value keeps the previous selection.
        if (value != null
          && value.IsValidObject
          && LevelsItemsSource.Contains(value, SameElemComparer.Default))
        {
          var actualSelected = LevelsItemsSource
            .Where(_ => _.Id.IntegerValue == value.Id.IntegerValue)
            .FirstOrDefault();
          Set(nameof(SelectedReferLevel), ref _selectedReferLevel, actualSelected);
        }
        // LastLevel is re-read from the document by id whenever the current selection is valid,
        // even if the new value was rejected.
        if (_selectedReferLevel != null && _selectedReferLevel.IsValidObject)
        {
          LastLevel = (Level)_selectedReferLevel.Document.GetElement(_selectedReferLevel.Id);
        }
      }
    }
    protected Level LastLevel { get; private set; }
    public ObservableCollection<Level> LevelsItemsSource { get; private set; }

    public bool OffsetError
    {
      get => _offsetError;
      set => Set(nameof(OffsetError), ref _offsetError, value);
    }
    public string ErrorToolTip
    {
      get => _errorToolTip;
      set => Set(nameof(ErrorToolTip), ref _errorToolTip, value);
    }

    protected override void ContentRendered()
    {
      RaiseLoopCmd.Execute(null);
    }

    protected override void RaisePickRefer()
    {
      // This only pauses multi-picking; TryPickRefer runs from PickMulti when the picker reports
      // MultiPickingPaused.
      if (IsPickingRefer == false)
        PickingTracker.PauseMultiPicking();
    }

    protected override bool CanPickRefer()
    {
      // Reference picking applies only to the reference-level method.
      return IsPickingRefer == false
        && AlignMethod == AlignmentMethod.RefLevel;
    }

    protected override void SingleLoop(UIApplication uiApp)
    {
      // Cleared each pass so TryCommit acts only on the curves picked in this pass.
      ObjElems.Clear();
      TryPickMulti(uiApp);

      // When nothing was picked, committing and idle detection are skipped.
      if (ObjElems.Any())
      {
        TryCommit(uiApp);
        DetectAuto.RaiseIdling();
      }
    }

    protected override void PickMulti(UIApplication uiApp)
    {
      var uiDoc = uiApp.ActiveUIDocument;
      var filter = GenMultiFilter();
      var picker = GenMultiPicker(uiDoc, filter);
      var result = picker.Execute();
      switch (result)
      {
        case PickerResult.Finished:
          MultiPickFinished(picker);
          Repick = true;
          break;
        case PickerResult.Cancelled:
        // Cancel or failure stops both repicking and the loop, and tells the view to cancel.
        case PickerResult.Failed:
          Repick = false;
          LoopNext = false;
          Messenger.Default.Send(MessageToken.CancelToView);
          break;
        case PickerResult.Continued:
          Repick = true;
          break;
        case PickerResult.MultiPickingPaused:
          TryPickRefer(uiApp);
          Repick = true;
          break;
        case PickerResult.Undoing:
        // Undo and redo restart the loop asynchronously and leave Repick unchanged.
        case PickerResult.Redoing:
          BreakAndReloopAsync();
          break;
        default:
          TaskDialog.Show("未知操作", result.ToString());
          break;
      }
    }
    protected abstract MultiPicker GenMultiPicker(UIDocument uiDoc, SelectionFilter filter);
    protected virtual SelectionFilter GenMultiFilter()
    {
      var ret = new SelectionFilter();
      // Matches on the element's exact runtime type, so only types listed in the MEP categories
      // pass.
      ret.Predicates.Add(_ => MepCategories.ToTypes().Contains(_.GetType()));
      return ret;
    }
    protected virtual void MultiPickFinished(MultiPicker picker)
    {
      if (picker.PickedData.HostElements.Any())
      {
        // The cast needs every picked host to be an MEPCurve.
        ObjElems.AddRange(picker.PickedData.HostElements.Cast<MEPCurve>());
      }
    }
    protected abstract void PickReferFinished(ElemPickerBase picker);

    protected override void HandleMsg(MessageToken mt)
    {
      switch (mt)
      {
        case MessageToken.OkToViewModel:
          break;
      }
    }

    protected override void HandleKeyUp(KeyEventArgs e)
    {
      switch (e.KeyData)
      {
        // Marking the key handled stops it from reaching other handlers; H and A set the method, R
        // starts reference picking.
        case Keys.H:
          e.Handled = true;
          AlignMethod = AlignmentMethod.RefLevel;
          break;
        case Keys.A:
          e.Handled = true;
          AlignMethod = AlignmentMethod.Auto;
          break;
        case Keys.R:
          e.Handled = true;
          RaisePickReferCmd.Execute(null);
          break;
      }
    }
  }
}
