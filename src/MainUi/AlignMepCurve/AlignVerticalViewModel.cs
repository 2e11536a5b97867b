/*
 * Holds the settings behind the vertical pipe alignment window, which moves the top and/or bottom
 * ends of vertical MEP curves to offsets measured from a chosen reference level. Init fills the
 * level list and picks a level, and Loaded restores the alignment mode and method saved in the
 * workspace GUI config. PickRefer and PickReferFinished turn a picked element or point into top
 * and bottom offsets relative to the selected level. Commit then applies those offsets to every
 * unpinned picked curve inside the caller's transaction. Both offsets and the selected level are
 * shared state that picking, keyboard shortcuts and Commit all read and overwrite.
 */
namespace MainUi.AlignMepCurve
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.UI;
  using Common;
  using Common.Collections;
  using RevitCommon;
  using Wintellect.PowerCollections;
  using DoubleExtensions = Common.DoubleExtensions;

  public sealed class AlignVerticalViewModel : AlignMepVmBase
  {
    #region  Fields

    /// <summary>
    /// Options offered for the alignment mode, filled once in the constructor.
    /// </summary>
    private ObservableCollection<AlignVer> _AlignmentItems;

    private AlignVer _Alignment;

    private double _TopOffset;

    private double _BottomOffset;
    #endregion // Fields


    #region  Properties

    protected sealed override string PICK_MULTI_PROMPT
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return "拾取“垂直管线”以进行批量对齐(可按R键拾取“参照管线”)，右键、空格或回车完成";
      }
    }

    protected sealed override string PICK_REFER_ELEM_PROMPT
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return "拾取构件实例，以作为标高参照"; }
    }

    protected sealed override string PICK_REFER_POINT_PROMPT
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return "拾取构件上的点，以作为标高参照"; }
    }

    public ObservableCollection<AlignVer> AlignmentItems
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this._AlignmentItems; }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { this._AlignmentItems = value; }
    }

    /// <summary>
    /// The alignment mode (top, bottom or both) that Commit applies to each curve.
    /// </summary>
    public AlignVer Alignment
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this._Alignment;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // The new value is written to the GUI config before Set raises the change, so Loaded can
        // restore it next time; assigning the current value writes nothing.
        if (this._Alignment != value)
        {
          RevitCommon.Workspace.GuiConfig.AlignMepAlignVer = value.ToString();
          base.Set(() => this.Alignment, ref this._Alignment, value);
        }
      }
    }

    public double TopOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this._TopOffset; }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Rechecks the pair after every change, so the error flag always reflects the latest top
        // and bottom values.
        base.Set(() => this.TopOffset, ref this._TopOffset, value);
        this.VerifyOffsets(this._BottomOffset, this._TopOffset);
      }
    }

    public double BottomOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this._BottomOffset; }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Same check as TopOffset; either setter can raise or clear the error.
        base.Set(() => this.BottomOffset, ref this._BottomOffset, value);
        this.VerifyOffsets(this._BottomOffset, this._TopOffset);
      }
    }
    #endregion // Properties


    #region  Constructors

    public AlignVerticalViewModel()
    {
      // Offers top, both and bottom, in that order.
      this.AlignmentItems = new ObservableCollection<AlignVer>()
      {
        AlignVer.Top,
        AlignVer.TopBottom,
        AlignVer.Bottom
      };

      // Assigned through the fields, so no change notice or offset check runs during construction.
      this._TopOffset = AlignMepVmBase.DEFAULT_TOP_OFFSET;
      this._BottomOffset = AlignMepVmBase.DEFAULT_BOTTOM_OFFSET;
    }
    #endregion // Constructors


    #region  Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override void Init()
    {
      // The level list is cleared before being refilled from the command's levels, so reopening
      // does not duplicate entries.
      this.Reset();

      this.LevelsItemsSource.AddRange(AlignVerticalCmd.LevelsInDoc);

      // If the activeView belongs to some level, simply return it
      if (AlignVerticalCmd.ViewGenLevel != null
        && AlignVerticalCmd.ViewGenLevel.IsValidObject)
      {
        // First choice is the level that generates the active view, if it still exists.
        this.SelectedReferLevel = AlignVerticalCmd.ViewGenLevel;
        return;
      }

      // Second choice is the level used last time, but only while it is valid and still in the
      // list, matched by SameElemComparer.
      if (this.LastLevel != null
        && this.LastLevel.IsValidObject
        && this.LevelsItemsSource.Contains(this.LastLevel, RevitCommon.SameElemComparer.Default))
      {
        this.SelectedReferLevel = this.LastLevel;
        return;
      }

      // Falls back to the first level, or null when the document has no levels.
      this.SelectedReferLevel = this.LevelsItemsSource.FirstOrDefault();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override void Loaded()
    {
      base.Loaded();
      // Only a stored "Auto" selects automatic mode; any other or missing value falls back to the
      // reference-level method.
      if (StringExt.OrdinalEquals(RevitCommon.Workspace.GuiConfig.AlignMepVerAlignMethod, AlignmentMethod.Auto.ToString(), false))
      {
        this.AlignMethod = AlignmentMethod.Auto;
      }
      else
      {
        this.AlignMethod = AlignmentMethod.RefLevel;
      }

      // Bottom and Top are matched by name; any other stored value, including an empty one, gives
      // TopBottom.
      if (StringExt.OrdinalEquals(RevitCommon.Workspace.GuiConfig.AlignMepAlignVer, AlignVer.Bottom.ToString(), false))
      {
        this.Alignment = AlignVer.Bottom;
      }
      else if (StringExt.OrdinalEquals(RevitCommon.Workspace.GuiConfig.AlignMepAlignVer, AlignVer.Top.ToString(), false))
      {
        this.Alignment = AlignVer.Top;
      }
      else
      {
        this.Alignment = AlignVer.TopBottom;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override void PickRefer(UIApplication uiApp)
    {
      try
      {
        // Unregisters the MessageLoopListener.
        this.UnregMsg();

        var cmdAid = new CmdAid(uiApp);
        // Loops while Repick is true: a Continued result repeats the pick, and every other result
        // leaves Repick false and ends the loop.
        do
        {
          this.Repick = false;
          var picker = AlignVerticalCmd.WindowEntry._PickReferSetting.GenPicker();
          var result = picker.Execute();

          switch (result)
          {
            case PickerResult.Finished:
              // A Finished pick with no host elements changes nothing.
              if (picker.PickedData.HostElements.Any())
              {
                this.PickReferFinished(picker);
              }
              else
              {
                if (picker.PickedData.HostElements.Any())
                {
                  this.PickReferFinished(picker);
                }
              }
              break;

            case PickerResult.Continued:
              this.Repick = true;
              break;

            case PickerResult.Undoing:
            case PickerResult.Redoing:
              // Undo or redo hands control to BreakAndReloopAsync and leaves this loop.
              this.BreakAndReloopAsync();
              break;
          }
        }
        while (this.Repick);
      }
      finally
      {
        // Registers the MessageLoopListener again.
        this.RegMsg();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override SelectionFilter GenMultiFilter()
    {
      SelectionFilter ret = base.GenMultiFilter();
      // Adds the AllowVertical predicate to the base filter, so multi-picking only accepts
      // elements that pass it.
      ret.Predicates.Add(this.AllowVertical);

      return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override MultiPicker GenMultiPicker(UIDocument uiDoc, SelectionFilter filter)
    {
      MultiPicker ret = new MultiPicker(uiDoc);
      ret.Filter = filter;
      ret.Prompt = this.PICK_MULTI_PROMPT;

      return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override void PickReferFinished(ElemPickerBase picker)
    {
      if (picker.PickedData.AllElemWraps.Any())
      {
        // The picker's Tag carries the settings control that decides between object and point
        // picking.
        var pickReferSettingControl = picker.Tag as PickReferSettingControl;

        // Pick object
        if (StringExt.OrdinalEquals(pickReferSettingControl.PickMethod, PickReferSettingControl.PICK_OBJECT, false))
        {
          // Object picking maps the chosen pick position to a mode; an unrecognised position keeps
          // TopBottom.
          AlignVer align = AlignVer.TopBottom;
          if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPosition, PickReferSettingControl.VER_TOP, false))
          {
            align = AlignVer.Top;
          }
          else if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPosition, PickReferSettingControl.VER_BOTH, false))
          {
            align = AlignVer.TopBottom;
          }
          else if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPosition, PickReferSettingControl.VER_BOTTOM, false))
          {
            align = AlignVer.Bottom;
          }

          // Only the first picked element is used as the reference.
          var pickedWrap = picker.PickedData.AllElemWraps.First();

          var pair = new Pair<double, double>();

          // The picked object is a regular MEP, not a FabricationPart
          if (ElementPredicates.IsRegularMep(pickedWrap.Elem))
          {
            // For an element in a linked model, the link's total transform is passed so the
            // offsets are taken in host coordinates.
            var xyz_trans = pickedWrap.IsLinked ? pickedWrap.LinkInstanceWrap.TotalTransform : Transform.Identity;

            // The reference level is switched to the picked curve's own level before its offsets
            // are measured against it.
            this.SelectedReferLevel = (pickedWrap.Elem as MEPCurve).ReferenceLevel;
            pair = AlignMepUiUtil.GetVerticalReferOffsets(pickedWrap.Elem as MEPCurve,
                                                          this.SelectedReferLevel,
                                                          xyz_trans);
          }
          // For FabricationPart
          else
          {
            // Otherwise the union solid's extreme points along Z give the bottom and top, measured
            // against the element's first reference level. Example: Z values 10 and 12 with a
            // level elevation of 3 give offsets 7 and 9.
            var resultPair = pickedWrap.GetUnionSolid(false).ClosestFarthestPoints(XYZ.BasisZ, 100);
            this.SelectedReferLevel = pickedWrap.Elem.GetReferLevels().FirstOrDefault();
            pair.First = resultPair.First.Z - this.SelectedReferLevel.Elevation;
            pair.Second = resultPair.Second.Z - this.SelectedReferLevel.Elevation;
          }

          // The mode only chooses which offsets are copied; the Alignment property itself is left
          // unchanged.
          switch (align)
          {
            case AlignVer.TopBottom:
              this.BottomOffset = pair.First;
              this.TopOffset = pair.Second;
              break;
            case AlignVer.Top:
              this.TopOffset = pair.Second;
              break;
            case AlignVer.Bottom:
              this.BottomOffset = pair.First;
              break;
          }

          return;
        }

        // Pick point
        if (StringExt.OrdinalEquals(pickReferSettingControl.PickMethod, PickReferSettingControl.PICK_POINT_ON_ELEMENT, false)
        && picker.PickedData.References.Any())
        {
          var reference = picker.PickedData.References.FirstOrDefault();
          // Point picking measures the picked point's height against the currently selected level,
          // without changing that level.
          var currentOffset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;

          if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPointPosition, PickReferSettingControl.VER_TOP, false))
          {
            this.TopOffset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;
            return;
          }

          if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPointPosition, PickReferSettingControl.VER_BOTTOM, false))
          {
            this.BottomOffset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;
            return;
          }

          // Closest mode replaces whichever offset is nearer the picked height, and ties go to the
          // top. Example: top 10, bottom 2 and a picked offset of 6 gives differences 4 and 4, so
          // the top becomes 6.
          if (StringExt.OrdinalEquals(pickReferSettingControl.VerPickPointPosition, PickReferSettingControl.VER_CLOSEST_LEVEL, false))
          {
            var topDif = Math.Abs(currentOffset - this.TopOffset);
            var bottomDif = Math.Abs(currentOffset - this.BottomOffset);

            if (DoubleExtensions.AlmostEquals(topDif, bottomDif, Constants.Epsilon)
            || DoubleExtensions.LessThan(topDif, bottomDif, Constants.Epsilon))
            {
              this.TopOffset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;
              return;
            }

            this.BottomOffset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;
          }

          return;
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected sealed override void Commit(UIApplication uiApp, Transaction trans)
    {
      var cmdAid = new CmdAid(uiApp);
      IEnumerable<MEPCurve> elems = null;
      var list_elems = this.ObjElems.ToList();

      // Auto mode replaces both offsets with values computed from the picked curves before
      // anything is moved.
      if (this.AlignMethod == AlignmentMethod.Auto)
      {
        var pair = AlignMepUiUtil.CalcVerticalAutoOffsets(list_elems, this.SelectedReferLevel);
        this.BottomOffset = pair.First;
        this.TopOffset = pair.Second;
      }

      // A bottom above the top is swapped, as the error tooltip warns; equal values are left as
      // they are.
      if (DoubleExtensions.GreaterThan(this.BottomOffset, this.TopOffset, Constants.Epsilon))
      {
        var tmp = this.BottomOffset;
        this.BottomOffset = this.TopOffset;
        this.TopOffset = tmp;
      }

      // Filter out pinned elements
      elems = list_elems.RemovePinned<MEPCurve>();

      trans.SetName(string.Format("立管对齐 *{0}", elems.Count()));
      foreach (var elem in elems)
      {
        switch (this.Alignment)
        {
          case AlignVer.TopBottom:
            // Top and bottom are each applied twice, with a regenerate after every call, so each
            // step works on geometry updated by the step before it.
            var sucTop = AlignMepUiUtil.AlignVerticalTop(elem, this.SelectedReferLevel, this._TopOffset);
            cmdAid.Doc.Regenerate();

            var sucBtm = AlignMepUiUtil.AlignVerticalBottom(elem, this.SelectedReferLevel, this._BottomOffset);
            cmdAid.Doc.Regenerate();

            var sucT = AlignMepUiUtil.AlignVerticalTop(elem, this.SelectedReferLevel, this._TopOffset);
            cmdAid.Doc.Regenerate();

            var sucB = AlignMepUiUtil.AlignVerticalBottom(elem, this.SelectedReferLevel, this._BottomOffset);
            cmdAid.Doc.Regenerate();

            break;

          case AlignVer.Top:
            var sucTp = AlignMepUiUtil.AlignVerticalTop(elem, this.SelectedReferLevel, this._TopOffset);
            cmdAid.Doc.Regenerate();

            break;

          case AlignVer.Bottom:
            var sucBm = AlignMepUiUtil.AlignVerticalBottom(elem, this.SelectedReferLevel, this._BottomOffset);
            cmdAid.Doc.Regenerate();

            break;
        }
      }
    }

    private void VerifyOffsets(double bottomOffset, double topOffset)
    {
      // A bottom must be below the top by more than the epsilon; equal offsets also raise the
      // error.
      if (DoubleExtensions.LessThan(bottomOffset, topOffset, Constants.Epsilon))
      {
        this.OffsetError = false;
        this.ErrorToolTip = null;
      }
      else
      {
        this.OffsetError = true;
        this.ErrorToolTip = "底部偏移值必须小于顶部偏移值，" +
          "\r\n如果继续操作，则两个值将被自动互换。";
      }
    }

    /// <summary>
    /// Returns the lower and higher end heights of a line-based curve relative to its own reference
    /// level, also handed back through the out parameter; a curve that is not line-based throws.
    /// </summary>
    private static Pair<double, double> GetLowerHigherOffsets(MEPCurve elem, out Level level)
    {
      elem.AssertNotNull("elem");
      if (!ElementPredicates.IsLocationLine(elem))
        throw new InvalidOperationException("The location is not a line.");

      level = elem.ReferenceLevel;

      var endPair = elem.GetLowerHigherEnd(null);
      var bottomOffset = endPair.First.Z - level.Elevation;
      var topOffset = endPair.Second.Z - level.Elevation;

      return Pair.Create(bottomOffset, topOffset);
    }

    /// <summary>
    /// Returns the lowest lower-end Z and highest higher-end Z over all curves, and hands back
    /// through the out parameter the reference level of the curve chosen by GetReferVerticalElem.
    /// </summary>
    private static Pair<double, double> CalcVerticalAutoOffsets(List<MEPCurve> elems, AlignVer align, out Level level)
    {
      var referElem = AlignVerticalViewModel.GetReferVerticalElem(elems, align);
      level = referElem.ReferenceLevel;

      var pairs = new List<Pair<XYZ, XYZ>>(elems.Select(a => a.GetLowerHigherEnd(null)));
      var minLowers = new List<XYZ>(pairs.Select(a => a.First));
      var maxHighers = new List<XYZ>(pairs.Select(a => a.Second));

      var bottomOffset = minLowers.Min(a => a.Z);
      var topOffset = maxHighers.Max(a => a.Z);

      return Pair.Create(bottomOffset, topOffset);
    }

    /// <summary>
    /// Chooses one curve to represent the group: for both ends, the last after sorting by
    /// MepRoughnessComparer.Insulation; for top, the one with the highest upper end; for bottom,
    /// the first after sorting lower ends in descending order. A null or empty list fails the
    /// assertion.
    /// </summary>
    private static MEPCurve GetReferVerticalElem(List<MEPCurve> elems, AlignVer align)
    {
      elems.AssertNotNullOrEmpty("elems");
      List<MEPCurve> lst = new List<MEPCurve>(elems);
      switch (align)
      {
        case AlignVer.TopBottom:
          lst.Sort(MepRoughnessComparer.Insulation);
          return lst.Last();

        case AlignVer.Top:
          lst.Sort(MepHigherEndComparer.Ascend);
          return lst.Last();

        case AlignVer.Bottom:
          lst.Sort(MepLowerEndComparer.Descend);
          return lst.First();

        default:
          throw new InvalidOperationException("GetReferVerticalElem");
      }
    }

    /// <summary>
    /// Applies the same selection rules as GetReferVerticalElem, but without the empty check, so an
    /// empty list throws from First or Last.
    /// </summary>
    private static MEPCurve GetUniqueVertialElem(List<MEPCurve> elems, AlignVer align)
    {
      List<MEPCurve> lst = new List<MEPCurve>(elems);
      switch (align)
      {
        case AlignVer.TopBottom:
          lst.Sort(MepRoughnessComparer.Insulation);
          return lst.Last();

        case AlignVer.Top:
          lst.Sort(MepHigherEndComparer.Ascend);
          return lst.Last();

        case AlignVer.Bottom:
          lst.Sort(MepLowerEndComparer.Descend);
          return lst.First();

        default:
          throw new InvalidOperationException("GetUniqueVertialElem");
      }
    }

    protected sealed override void HandleKeyUp(KeyEventArgs e)
    {
      // The base handler runs first, and then G, B and T switch the mode to both, bottom and top.
      // KeyData includes modifiers, so a key pressed with Shift or Ctrl does not match.
      base.HandleKeyUp(e);

      switch (e.KeyData)
      {
        case Keys.G:
          e.Handled = true;
          this.Alignment = AlignVer.TopBottom;
          break;
        case Keys.B:
          e.Handled = true;
          this.Alignment = AlignVer.Bottom;
          break;
        case Keys.T:
          e.Handled = true;
          this.Alignment = AlignVer.Top;
          break;
      }
    }
    #endregion // Methods
  }
}
