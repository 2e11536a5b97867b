/*
 * Holds shared view-model state for the offset and saddle-bend windows: angle, side orientation,
 * height, the picked MEP curves and the main category list. It also supplies commands for angle
 * presets and category settings. Init clears the picked curves and loads angle and orientation
 * from Workspace.GuiConfig, and Reset writes them back, so the last choices carry over to the next
 * session. Subclasses supply the pick prompts, the category text and the category-setting action.
 * Arrow keys or WASD set the orientation, C opens category settings, and rendering the content
 * raises the base loop command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using System.Windows;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

using Common;

using AppContext.Protector;

using RevitCommon;

using UiCommon;

using GalaSoft.MvvmLight.CommandWpf;

namespace MainUi.OffsetSaddleBend
{
	public abstract class OsbVmBase : NaiveVmBase
	{

		#region Static Fields

		/// <summary>
		/// Element tests available to subclasses. The column and wall tests each accept two
		/// built-in categories, while the others test one class or one category.
		/// </summary>
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> DUCT_PREDICATE = a => a is Autodesk.Revit.DB.Mechanical.Duct;
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> PIPE_PREDICATE = a => a is Autodesk.Revit.DB.Plumbing.Pipe;
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> CABLE_TRAY_PREDICATE = a => a is Autodesk.Revit.DB.Electrical.CableTray;
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> CONDUIT_PREDICATE = a => a is Autodesk.Revit.DB.Electrical.Conduit;
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> STRUCTURAL_FRAMING_PREDICATE = a => a.GetBuiltInCategory() == BuiltInCategory.OST_StructuralFraming;
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> COLUMN_PREDICATE = a => { var c = a.GetBuiltInCategory(); return c == BuiltInCategory.OST_Columns || c == BuiltInCategory.OST_StructuralColumns; };
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> WALL_PREDICATE = a => { var c = a.GetBuiltInCategory(); return c == BuiltInCategory.OST_Walls || c == BuiltInCategory.OST_StructuralWallsConnection; };
		protected static readonly Func<Autodesk.Revit.DB.Element, bool> FLOOR_PREDICATE = a => a is Floor;

		#endregion

		/// <summary>
		/// Angle is held in radians; the default π/2 matches the "90" preset.
		/// </summary>
		private double _angle = Math.PI / 2;

		/// <summary>
		/// Presets are degree strings, parsed with the invariant culture in AnglePresetChanged.
		/// </summary>
		private List<string> _anglePresets = new List<string> { "90", "60", "45", "30", "22.5" };
		private string _selectedPresetAngle;

		private RevitOrient _orient;

		private double _height;

		#region OrientItems

		/// <summary>
		/// The four side orientations offered in the UI; Init also passes this list when parsing
		/// the saved orientation.
		/// </summary>
		private List<RevitOrient> _orientItems = new List<RevitOrient> { RevitOrient.Top, RevitOrient.Bottom, RevitOrient.Left, RevitOrient.Right };

		#endregion

		#region BatchElems

		private List<MEPCurve> _pickedElems = new List<MEPCurve>();

		#endregion

		#region MainCategories

		/// <summary>
		/// ToList copies CategorySettingWindow.MainCategoryItems at construction, so later changes
		/// to that source list are not seen by this instance.
		/// </summary>
		private readonly List<string> _mainCategories;
		#endregion


		#region Ctor

		protected OsbVmBase()
		{
			_mainCategories = CategorySettingWindow.MainCategoryItems.ToList();
		}

		#endregion


		#region Abstract Methods

		protected abstract string PICK_MAIN_PROMPT { get; }
		protected abstract string PICK_SLAVE_PROMPT { get; }
		protected abstract string MAIN_CATEGORY_TEXT { get; }

		protected abstract void CategorySetting();

		#endregion


		#region Overriden Methods

		protected override void Init()
		{
			BatchElems.Clear();
			Angle = Workspace.GuiConfig.OsbAngle;
			// The orientation is stored as its name, since Reset writes Orient.ToString(); here it
			// is parsed back, with Top passed as the fallback.
			Orient = Workspace.GuiConfig.OsbSideOrient.ToEnum(RevitOrient.Top, OrientItems);
		}

		/// <summary>
		/// Persists the current angle in radians and the orientation name so the next Init restores
		/// them.
		/// </summary>
		protected override void Reset()
		{
			Workspace.GuiConfig.OsbAngle = Angle;
			Workspace.GuiConfig.OsbSideOrient = Orient.ToString();
		}

		#endregion


		#region Props

		/// <summary>
		/// MvvmLight's Set updates the field and raises PropertyChanged only when the value
		/// actually changes.
		/// </summary>
		public double Angle
		{
			get { return _angle; }
			set { Set(() => Angle, ref _angle, value); }
		}

		public List<string> AnglePresets
		{
			get { return _anglePresets; }
			set { Set(() => AnglePresets, ref _anglePresets, value); }
		}

		public string SelectedPresetAngle
		{
			get { return _selectedPresetAngle; }
			set { Set(() => SelectedPresetAngle, ref _selectedPresetAngle, value); }
		}

		public RevitOrient Orient
		{
			get { return _orient; }
			set { Set(() => Orient, ref _orient, value); }
		}

		public double Height
		{
			get { return _height; }
			set { Set(() => Height, ref _height, value); }
		}

		public List<RevitOrient> OrientItems
		{
			get { return _orientItems; }
			protected set { _orientItems = value; }
		}

		/// <summary>
		/// BatchElems exposes the picked-curve list itself; Init clears it in place rather than
		/// replacing it.
		/// </summary>
		protected List<MEPCurve> BatchElems
		{
			get { return _pickedElems; }
			set { _pickedElems = value; }
		}

		protected List<string> MainCategories
		{
			get { return _mainCategories; }
		}

		#endregion


		#region Commands

		#region CategorySettingCmd

		RelayCommand _categorySettingCmd;
		public RelayCommand CategorySettingCmd
		{
			// Commands are created on first access and reused afterwards.
			get { return _categorySettingCmd ?? (_categorySettingCmd = new RelayCommand(CategorySetting)); }
		}

		#endregion

		#region AnglePresetChangedCmd

		RelayCommand _anglePresetChangedCmd;
		public RelayCommand AnglePresetChangedCmd
		{
			get { return _anglePresetChangedCmd ?? (_anglePresetChangedCmd = new RelayCommand(AnglePresetChanged)); }
		}

		#endregion

		#endregion


		#region Command Handler

		protected override void Loaded()
		{
			base.Loaded();
		}

		protected override void ContentRendered()
		{
			// Loaded only defers to the base class; the loop command is raised once the content
			// has rendered.
			RaiseLoopCmd.Execute(null);
		}

		/// <summary>
		/// A listed preset is converted from degrees to radians, so "22.5" gives about 0.3927.
		/// SelectedPresetAngle is then reset to null, which fails the Contains check and ends the
		/// change without touching Angle again.
		/// </summary>
		protected virtual void AnglePresetChanged()
		{
			if (AnglePresets.Contains(SelectedPresetAngle, StringComparer.Ordinal))
			{
				Angle = double.Parse(SelectedPresetAngle, CultureInfo.InvariantCulture).DegToRad();
				SelectedPresetAngle = null;
			}
		}

		#endregion


		#region Local Event Handler

		/// <summary>
		/// Every token, OkToViewModel included, is accepted without any action.
		/// </summary>
		protected override void HandleMsg(MessageToken mt)
		{
			switch (mt)
			{
				case MessageToken.OkToViewModel:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Arrow keys and W/A/S/D map to the same four orientations, C runs the category-setting
		/// command, and any other key does nothing.
		/// </summary>
		protected override void HandleKeyUp(KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				case Keys.Up:
				case Keys.W:
					Orient = RevitOrient.Top;
					break;
				case Keys.Down:
				case Keys.S:
					Orient = RevitOrient.Bottom;
					break;
				case Keys.Left:
				case Keys.A:
					Orient = RevitOrient.Left;
					break;
				case Keys.Right:
				case Keys.D:
					Orient = RevitOrient.Right;
					break;
				case Keys.C:
					CategorySettingCmd.Execute(null);
					break;
			}
		}

		#endregion

	}
}
