/*
 * Hosts the WPF settings panel that decides which Revit elements an alignment pick accepts, how
 * they are picked, and which elevation or level reference is used. Each setting is a property
 * whose change is copied into Workspace.GuiConfig, and Init reads those values back, so the panel
 * reopens with the last choices. InitHorizontal or InitVertical must run before GenPicker. They
 * call Init, show the matching option panels and swap the MEP predicates that GenPicker then
 * combines from the checked boxes into one filter for the picker it returns. While the panel is
 * visible, an application keyboard hook turns single letter keys into shortcuts for these
 * settings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ContentControl = System.Windows.Controls.ContentControl;
using MessageBox = System.Windows.MessageBox;
using DependencyObject = System.Windows.DependencyObject;
using Keys = System.Windows.Forms.Keys;
using MouseButtons = System.Windows.Forms.MouseButtons;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

namespace MainUi.AlignMepCurve
{
	/// <summary>
	/// PickReferSettingControl.xaml 的交互逻辑
	/// </summary>
	public partial class PickReferSettingControl : UserControl
	{
		#region Constants

		/// <summary>
		/// 拾取构件
		/// </summary>
		public static string PICK_OBJECT { get; } = "拾取构件";

		/// <summary>
		/// 拾取面上点
		/// </summary>
		public static string PICK_POINT_ON_ELEMENT { get; } = "拾取面上点";

		/// <summary>
		/// Category labels that GenPicker compares with each checkbox's Content text; a box adds a
		/// predicate only when its label equals one of these exactly.
		/// </summary>
		public static string DUCT { get; } = "风管";

		public static string PIPE { get; } = "管道";

		public static string CABLE_TRAY { get; } = "桥架";

		public static string CONDUIT { get; } = "线管";

		/// <summary>
		/// "梁"
		/// </summary>
		public static string STRU_FRAMING { get; } = "梁";

		public static string FLOOR { get; } = "楼板";

		public static string CEILING { get; } = "天花板";

		public static string WALL { get; } = "墙";

		public static string COLUMN { get; } = "柱";

		public static string MASS { get; } = "体量";

		/// <summary>
		/// The field initializers give the horizontal-mode MEP predicates. InitHorizontal reassigns
		/// the same type tests, and InitVertical narrows them to vertical runs.
		/// </summary>
		public Predicate<Element> PRED_DUCT { get; private set; } = delegate(Element item)
		{
			return item is Duct;
		};
		public Predicate<Element> PRED_PIPE { get; private set; } = delegate(Element item)
		{
			return item is Pipe;
		};
		public Predicate<Element> PRED_CABLE_TRAY { get; private set; } = delegate(Element item)
		{
			return item is CableTray;
		};
		public Predicate<Element> PRED_CONDUIT { get; private set; } = delegate(Element item)
		{
			return item is Conduit;
		};
		/// <summary>
		/// The structural predicates are set once here, and neither Init method changes them.
		/// </summary>
		public Predicate<Element> PRED_FRAMING { get; private set; } = ElementPredicates.IsHorizontalStructuralFraming;
		public Predicate<Element> PRED_FLOOR { get; private set; } = ElementPredicates.IsFloorOrSlabEdge;
		public Predicate<Element> PRED_CEILING { get; private set; } = ElementPredicates.IsCeiling;
		public Predicate<Element> PRED_WALL { get; private set; } = ElementPredicates.IsNotCurtainWall;
		public Predicate<Element> PRED_COLUMN { get; private set; } = ElementPredicates.IsVerticalColumn;
		#endregion
		#region HOR and VER
		/// <summary>
		/// 水平: 同对齐位置
		/// </summary>
		public static string HOR_SAME_AS_ALIGN { get; } = "同对齐位置(M)";

		/// <summary>
		/// The letter in parentheses in each option string is the key that Hook_KeyUp maps to it;
		/// T, G and B set the MEP option and both vertical options together.
		/// </summary>
		public static string HOR_MEP_TOP { get; } = "顶边标高(T)";

		public static string HOR_MEP_CENTER { get; } = "中心标高(G)";

		public static string HOR_MEP_BOTTOM { get; } = "底边标高(B)";

		public static string HOR_STR_TOP { get; } = "顶边标高(W)";

		public static string HOR_STR_BOTTOM { get; } = "底边标高(S)";

		public static string VER_TOP { get; } = "顶部标高(T)";

		public static string VER_BOTH { get; } = "两端标高(G)";

		public static string VER_BOTTOM { get; } = "底部标高(B)";

		public static string VER_CLOSEST_LEVEL { get; } = "最近标高(G)";
		#endregion
		#region ItemsSource

		/// <summary>
		/// Option lists exposed for binding; the selected value of each is held separately in the
		/// matching position property below.
		/// </summary>
		public static readonly DependencyProperty VerPickPositionItemsProperty =
			DependencyProperty.Register(nameof(VerPickPositionItems), typeof(List<string>), typeof(PickReferSettingControl),
				new PropertyMetadata(new List<string>
					{
						VER_TOP,
						VER_BOTH,
						VER_BOTTOM
					}));
		public static readonly DependencyProperty VerPickPointPosItemsProperty =
			DependencyProperty.Register(nameof(VerPickPointPosItems), typeof(List<string>), typeof(PickReferSettingControl),
				new PropertyMetadata(new List<string>
					{
						VER_TOP, VER_CLOSEST_LEVEL, VER_BOTTOM
					}));
		public static readonly DependencyProperty HorMepPickPosItemsProperty =
			DependencyProperty.Register(nameof(HorMepPickPosItems), typeof(List<string>), typeof(PickReferSettingControl),
				new PropertyMetadata(new List<string>
					{
						HOR_SAME_AS_ALIGN, HOR_MEP_TOP, HOR_MEP_CENTER, HOR_MEP_BOTTOM
					}));
		public static readonly DependencyProperty HorStruPickPosItemsProperty =
			DependencyProperty.Register(nameof(HorStruPickPosItems), typeof(List<string>), typeof(PickReferSettingControl),
				new PropertyMetadata(new List<string>
					{
						HOR_STR_TOP, HOR_STR_BOTTOM
					}));
		#endregion
		#region Ver and Hor

		/// <summary>
		/// Holds the checkboxes that GenPicker scans, in the order the constructor adds them.
		/// </summary>
		readonly List<CheckBox> allCheckBoxes = new List<CheckBox>();

		public PickReferSettingControl()
		{
			InitializeComponent();

			// Only these nine boxes are scanned by GenPicker, so a category box not added here
			// never affects the filter.
			AllCheckBoxes.Add(_CheckBoxDuct);
			AllCheckBoxes.Add(_CheckBoxPipe);
			AllCheckBoxes.Add(_CheckBoxCableTray);
			AllCheckBoxes.Add(_CheckBoxConduit);

			AllCheckBoxes.Add(_CheckBoxFraming);
			AllCheckBoxes.Add(_CheckBoxFloor);
			AllCheckBoxes.Add(_CheckBoxCeiling);
			AllCheckBoxes.Add(_CheckBoxWall);
			AllCheckBoxes.Add(_CheckBoxColumn);
		}
		public List<CheckBox> AllCheckBoxes => allCheckBoxes;

		public List<string> VerPickPositionItems
		{
			get => (List<string>)GetValue(VerPickPositionItemsProperty);
			set => SetValue(VerPickPositionItemsProperty, value);
		}
		public List<string> VerPickPointPosItems
		{
			get => (List<string>)GetValue(VerPickPointPosItemsProperty);
			set => SetValue(VerPickPointPosItemsProperty, value);
		}
		public List<string> HorMepPickPosItems
		{
			get => (List<string>)GetValue(HorMepPickPosItemsProperty);
			set => SetValue(HorMepPickPosItemsProperty, value);
		}
		public List<string> HorStruPickPosItems
		{
			get => (List<string>)GetValue(HorStruPickPosItemsProperty);
			set => SetValue(HorStruPickPosItemsProperty, value);
		}
		/// <summary>
		/// Registered under the name HorMepPickPosition, which bindings must use rather than the
		/// field's name. Like the other settings below, its changed callback copies the new value
		/// into Workspace.GuiConfig. WPF raises the callback only when the value actually changes,
		/// so assigning the current value writes nothing.
		/// </summary>
		public static readonly DependencyProperty MepPickPositionProperty =
			DependencyProperty.Register(nameof(HorMepPickPosition), typeof(string), typeof(PickReferSettingControl),
				new PropertyMetadata(HOR_SAME_AS_ALIGN, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepHorMepPickPos = (string)args.NewValue;
				}));
		public string HorMepPickPosition
		{
			get => (string)GetValue(MepPickPositionProperty);
			set => SetValue(MepPickPositionProperty, value);
		}

		public static readonly DependencyProperty StructuralPickPositionProperty =
			DependencyProperty.Register(nameof(HorStruPickPosition), typeof(string), typeof(PickReferSettingControl),
				new PropertyMetadata(HOR_STR_BOTTOM, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepHorStruPickPos = (string)args.NewValue;
				}));
		public string HorStruPickPosition
		{
			get => (string)GetValue(StructuralPickPositionProperty);
			set => SetValue(StructuralPickPositionProperty, value);
		}
		public static readonly DependencyProperty VerPickPositionProperty =
			DependencyProperty.Register(nameof(VerPickPosition), typeof(string), typeof(PickReferSettingControl),
				new PropertyMetadata(VER_BOTH, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepVerPickPos = (string)args.NewValue;
				}));
		public string VerPickPosition
		{
			get => (string)GetValue(VerPickPositionProperty);
			set => SetValue(VerPickPositionProperty, value);
		}
		public static readonly DependencyProperty VerPickPointPositionProperty =
			DependencyProperty.Register(nameof(VerPickPointPosition), typeof(string), typeof(PickReferSettingControl),
				new PropertyMetadata(VER_CLOSEST_LEVEL, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepVerPickPointPos = (string)args.NewValue;
				}));
		public string VerPickPointPosition
		{
			get => (string)GetValue(VerPickPointPositionProperty);
			set => SetValue(VerPickPointPositionProperty, value);
		}
		/// <summary>
		/// Backing field for PickMethod. PickMethod is not a dependency property, so its setter
		/// keeps the radio buttons in step by hand.
		/// </summary>
		string pickMethod;

		public string PickMethod
		{
			get => pickMethod;
			set
			{
				// Config is written only when the value differs, but a radio button is set on
				// every call. Checking a radio raises its Checked handler, which sets PickMethod
				// again with the same value; that second pass finds the radio already checked, so
				// no further event fires and the loop stops.
				if (!pickMethod.OrdinalEquals(value))
				{
					pickMethod = value;
					Workspace.GuiConfig.AlignMepPickMethod = value;
				}
				// Any value other than PICK_POINT_ON_ELEMENT selects the pick-object radio.
				if (value.OrdinalEquals(PICK_POINT_ON_ELEMENT))
				{
					_RadioButtonPickPointOnElement.IsChecked = true;
				}
				else
				{
					_RadioButtonPickObject.IsChecked = true;
				}
			}
		}
		/// <summary>
		/// Link picking defaults to off; GenPicker uses this value to choose between host and
		/// linked pickers and to set the filter's AllowLinkInstance.
		/// </summary>
		public static readonly DependencyProperty IfPickLinkProperty =
			DependencyProperty.Register(nameof(IfPickLink), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					var ifPickLink = (bool)args.NewValue;
					Workspace.GuiConfig.AlignMepIfPickLink = ifPickLink;
				}));
		public bool IfPickLink
		{
			get => (bool)GetValue(IfPickLinkProperty);
			set => SetValue(IfPickLinkProperty, value);
		}
		/// <summary>
		/// InitHorizontal and InitVertical always set IfVerti to the opposite of this.
		/// </summary>
		bool IfHoriOrVerti { get; set; }    //  true -> Horizontal
		bool IfVerti { get; set; }
		/// <summary>
		/// The four MEP categories and framing default to checked; floor, ceiling, wall, column and
		/// mass default to unchecked.
		/// </summary>
		public static readonly DependencyProperty DuctCheckedProperty =
			DependencyProperty.Register(nameof(DuctChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(true, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepDuctChecked = (bool)args.NewValue;
				}));
		public bool DuctChecked
		{
			get => (bool)GetValue(DuctCheckedProperty);
			set => SetValue(DuctCheckedProperty, value);
		}
		public static readonly DependencyProperty PipeCheckedProperty =
			DependencyProperty.Register(nameof(PipeChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(true, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepPipeChecked = (bool)args.NewValue;
				}));
		public bool PipeChecked
		{
			get => (bool)GetValue(PipeCheckedProperty);
			set => SetValue(PipeCheckedProperty, value);
		}
		public static readonly DependencyProperty CableTrayCheckedProperty =
			DependencyProperty.Register(nameof(CableTrayChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(true, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepCableTrayChecked = (bool)args.NewValue;
				}));
		public bool CableTrayChecked
		{
			get => (bool)GetValue(CableTrayCheckedProperty);
			set => SetValue(CableTrayCheckedProperty, value);
		}
		public static readonly DependencyProperty ConduitCheckedProperty =
			DependencyProperty.Register(nameof(ConduitChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(true, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepConduitChecked = (bool)args.NewValue;
				}));
		public bool ConduitChecked
		{
			get => (bool)GetValue(ConduitCheckedProperty);
			set => SetValue(ConduitCheckedProperty, value);
		}
		public static readonly DependencyProperty FramingCheckedProperty =
			DependencyProperty.Register(nameof(FramingChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(true, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepFramingChecked = (bool)args.NewValue;
				}));
		public bool FramingChecked
		{
			get => (bool)GetValue(FramingCheckedProperty);
			set => SetValue(FramingCheckedProperty, value);
		}
		public static readonly DependencyProperty FloorCheckedProperty =
			DependencyProperty.Register(nameof(FloorChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepFloorChecked = (bool)args.NewValue;
				}));
		public bool FloorChecked
		{
			get => (bool)GetValue(FloorCheckedProperty);
			set => SetValue(FloorCheckedProperty, value);
		}
		public static readonly DependencyProperty CeilingCheckedProperty =
			DependencyProperty.Register(nameof(CeilingChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepCeilingChecked = (bool)args.NewValue;
				}));
		public bool CeilingChecked
		{
			get => (bool)GetValue(CeilingCheckedProperty);
			set => SetValue(CeilingCheckedProperty, value);
		}
		public static readonly DependencyProperty WallCheckedProperty =
			DependencyProperty.Register(nameof(WallChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepWallChecked = (bool)args.NewValue;
				}));
		public bool WallChecked
		{
			get => (bool)GetValue(WallCheckedProperty);
			set => SetValue(WallCheckedProperty, value);
		}
		public static readonly DependencyProperty ColumnCheckedProperty =
			DependencyProperty.Register(nameof(ColumnChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepColumnChecked = (bool)args.NewValue;
				}));
		public bool ColumnChecked
		{
			get => (bool)GetValue(ColumnCheckedProperty);
			set => SetValue(ColumnCheckedProperty, value);
		}
		public static readonly DependencyProperty MassCheckedProperty =
			DependencyProperty.Register(nameof(MassChecked), typeof(bool), typeof(PickReferSettingControl),
				new PropertyMetadata(false, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					Workspace.GuiConfig.AlignMepMassChecked = (bool)args.NewValue;
				}));
		public bool MassChecked
		{
			get => (bool)GetValue(MassCheckedProperty);
			set => SetValue(MassCheckedProperty, value);
		}
		#endregion
		/// <summary>
		/// Restores every setting from Workspace.GuiConfig. Stored strings are matched against the
		/// known option constants, and anything unrecognized falls back to the property's default.
		/// For example, a stored HorMepPickPos with unknown text becomes HOR_SAME_AS_ALIGN, so the
		/// panel never shows a value missing from its option lists.
		/// </summary>
		void Init()
		{
			if (Workspace.GuiConfig.AlignMepPickMethod.OrdinalEquals(PICK_POINT_ON_ELEMENT))
			{
				PickMethod = PICK_POINT_ON_ELEMENT;
			}
			else
			{
				PickMethod = PICK_OBJECT;
			}
			DuctChecked = Workspace.GuiConfig.AlignMepDuctChecked;
			PipeChecked = Workspace.GuiConfig.AlignMepPipeChecked;
			CableTrayChecked = Workspace.GuiConfig.AlignMepCableTrayChecked;
			ConduitChecked = Workspace.GuiConfig.AlignMepConduitChecked;
			FramingChecked = Workspace.GuiConfig.AlignMepFramingChecked;
			FloorChecked = Workspace.GuiConfig.AlignMepFloorChecked;
			CeilingChecked = Workspace.GuiConfig.AlignMepCeilingChecked;
			WallChecked = Workspace.GuiConfig.AlignMepWallChecked;
			ColumnChecked = Workspace.GuiConfig.AlignMepColumnChecked;
			MassChecked = Workspace.GuiConfig.AlignMepMassChecked;
			IfPickLink = Workspace.GuiConfig.AlignMepIfPickLink;
			if (Workspace.GuiConfig.AlignMepHorMepPickPos.OrdinalEquals(HOR_MEP_TOP))
			{
				HorMepPickPosition = HOR_MEP_TOP;
			}
			else if (Workspace.GuiConfig.AlignMepHorMepPickPos.OrdinalEquals(HOR_MEP_CENTER))
			{
				HorMepPickPosition = HOR_MEP_CENTER;
			}
			else if (Workspace.GuiConfig.AlignMepHorMepPickPos.OrdinalEquals(HOR_MEP_BOTTOM))
			{
				HorMepPickPosition = HOR_MEP_BOTTOM;
			}
			else
			{
				HorMepPickPosition = HOR_SAME_AS_ALIGN;
			}
			// Only HOR_STR_TOP is tested; every other stored value, including an empty one,
			// becomes HOR_STR_BOTTOM.
			if (Workspace.GuiConfig.AlignMepHorStruPickPos.OrdinalEquals(HOR_STR_TOP))
			{
				HorStruPickPosition = HOR_STR_TOP;
			}
			else
			{
				HorStruPickPosition = HOR_STR_BOTTOM;
			}

			if (Workspace.GuiConfig.AlignMepVerPickPos.OrdinalEquals(VER_TOP))
			{
				VerPickPosition = VER_TOP;
			}
			else if (Workspace.GuiConfig.AlignMepVerPickPos.OrdinalEquals(VER_BOTTOM))
			{
				VerPickPosition = VER_BOTTOM;
			}
			else
			{
				VerPickPosition = VER_BOTH;
			}

			// Point picking falls back to the closest-level option rather than to both ends, so
			// its default differs from VerPickPosition above.
			if (Workspace.GuiConfig.AlignMepVerPickPointPos.OrdinalEquals(VER_TOP))
			{
				VerPickPointPosition = VER_TOP;
			}
			else if (Workspace.GuiConfig.AlignMepVerPickPointPos.OrdinalEquals(VER_BOTTOM))
			{
				VerPickPointPosition = VER_BOTTOM;
			}
			else
			{
				VerPickPointPosition = VER_CLOSEST_LEVEL;
			}
		}

		/// <summary>
		/// Sets up horizontal mode: restores the settings, shows the two horizontal position
		/// panels, hides the vertical one, and lets any duct, pipe, cable tray or conduit pass the
		/// type tests.
		/// </summary>
		public void InitHorizontal()
		{
			Init();
			IfHoriOrVerti = true;
			IfVerti = false;
			_StackPanelHorMepPickPos.Visibility = Visibility.Visible;
			_StackPanelHorStructPickPos.Visibility = Visibility.Visible;
			_StackPanelVerPickPos.Visibility = Visibility.Collapsed;
			PRED_DUCT = delegate(Element item)
			{
				return item is Duct;
			};
			PRED_PIPE = delegate(Element item)
			{
				return item is Pipe;
			};
			PRED_CABLE_TRAY = delegate(Element item)
			{
				return item is CableTray;
			};
			PRED_CONDUIT = delegate (Element item)
			{
				return item is Conduit;
			};
		}
		/// <summary>
		/// Vertical mode shows only the vertical position panel and restricts the four MEP
		/// predicates to elements whose IsVertical returns true. A horizontal pipe is therefore
		/// rejected even when the pipe box is checked.
		/// </summary>
		public void InitVertical()
		{
			Init();
			IfHoriOrVerti = false;
			IfVerti = true;
			_StackPanelHorMepPickPos.Visibility = Visibility.Collapsed;
			_StackPanelHorStructPickPos.Visibility = Visibility.Collapsed;
			_StackPanelVerPickPos.Visibility = Visibility.Visible;
			PRED_DUCT = delegate (Element item)
			{
				var duct = item as Duct;
				return duct != null && duct.IsVertical();
			};
			PRED_PIPE = delegate (Element item)
			{
				var pipe = item as Pipe;
				return pipe != null && pipe.IsVertical();
			};
			PRED_CABLE_TRAY = delegate (Element item)
			{
				var cableTray = item as CableTray;
				return cableTray != null && cableTray.IsVertical();
			};
			PRED_CONDUIT = delegate (Element item)
			{
				var conduit = item as Conduit;
				return conduit != null && conduit.IsVertical();
			};
		}
		/// <summary>
		/// Builds the picker for the current settings. Each checked box's label selects a
		/// predicate, and these are chained with Or, so an element passes if any checked category
		/// accepts it. For example, with Duct and Framing checked, predAll accepts a Duct or
		/// anything PRED_FRAMING accepts. PRED_* are read here, so the result reflects whichever of
		/// InitHorizontal or InitVertical ran last.
		/// </summary>
		public RevitCommon.ElemPickerBase GenPicker()
		{
			Predicate<Element> predAll = null;
			foreach (var item in AllCheckBoxes)
			{
				if (item.IsChecked == true)
				{
					// Content is compared as text, so renaming a checkbox label without changing
					// the matching constant drops that category from the filter.
					var contentString = item.Content.ToString();
					if (contentString.OrdinalEquals(DUCT))
					{
						predAll = predAll.Or(PRED_DUCT);
					}
					else if (contentString.OrdinalEquals(PIPE))
					{
						predAll = predAll.Or(PRED_PIPE);
					}
					else if (contentString.OrdinalEquals(CABLE_TRAY))
					{
						predAll = predAll.Or(PRED_CABLE_TRAY);
					}
					else if (contentString.OrdinalEquals(CONDUIT))
					{
						predAll = predAll.Or(PRED_CONDUIT);
					}
					else if (contentString.OrdinalEquals(STRU_FRAMING))
					{
						predAll = predAll.Or(PRED_FRAMING);
					}
					else if (contentString.OrdinalEquals(FLOOR))
					{
						predAll = predAll.Or(PRED_FLOOR);
					}
					else if (contentString.OrdinalEquals(CEILING))
					{
						predAll = predAll.Or(PRED_CEILING);
					}
					else if (contentString.OrdinalEquals(WALL))
					{
						predAll = predAll.Or(PRED_WALL);
					}
					else if (contentString.OrdinalEquals(COLUMN))
					{
						predAll = predAll.Or(PRED_COLUMN);
					}
				}
			}
			// This filter object is assigned to every picker kind at the end, so the link and
			// point pickers carry it alongside their own ElemPredicates.
			var predFilter = new SelectionFilter { AllowLinkInstance = IfPickLink };
			predFilter.Predicates.Add(predAll);

			RevitCommon.ElemPickerBase picker = null;

			// Pick-object mode picks whole elements: in linked documents through LinkElemPicker,
			// and in the host through SinglePicker restricted to ObjectType.Element.
			if (PickMethod.OrdinalEquals(PICK_OBJECT))
			{
				if (IfPickLink)
				{
					picker = new RevitCommon.LinkElemPicker(Workspace.UiDoc);
					((LinkElemPicker)picker).ElemPredicates.Add(predAll);
				}
				else
				{
					picker = new RevitCommon.SinglePicker(Workspace.UiDoc)
					{
						Filter = predFilter,
						PickObjType = ObjectType.Element,
					};
				}
			}
			else if (PickMethod.OrdinalEquals(PICK_POINT_ON_ELEMENT))
			{
				// Point mode passes IfPickLink to the picker's AllowLink and gives it the same
				// combined predicate.
				picker = new RevitCommon.PointOnElementPicker(Workspace.UiDoc)
				{
					AllowLink = IfPickLink,
				};
				((PointOnElementPicker)picker).ElemPredicates.Add(predAll);
			}

			picker.Filter = predFilter;
			// Tag lets the returned picker refer back to this panel.
			picker.Tag = this;
			return picker;
		}
		#region EventHandler

		/// <summary>
		/// Treats NewValue as the visibility flag. Showing the panel starts the keyboard hook and
		/// re-reads the pick method from whichever radio is checked; hiding it stops the hook, so
		/// shortcuts act only while the panel is shown.
		/// </summary>
		void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)  //  可见
			{
				SubscribeHook();
				if (this._RadioButtonPickObject.IsChecked == true)
				{
					PickMethod = PICK_OBJECT;
				}
				else
				{
					PickMethod = PICK_POINT_ON_ELEMENT;
				}
			}
			else  //隐藏
			{
				UnsubscribeHook();
			}
		}
		void _RadioButtonPickObject_Checked(object sender, RoutedEventArgs e)
		{
			PickMethod = PICK_OBJECT;
		}
		void _RadioButtonPickPointOnElement_Checked(object sender, RoutedEventArgs e)
		{
			PickMethod = PICK_POINT_ON_ELEMENT;
		}
		[Obsolete]
		void RadioButtonRange_Checked(object sender, RoutedEventArgs e)
		{
			IfPickLink = false;
			PickingTracker.ContinuePicking();
		}
		[Obsolete]
		void RadioButtonLink_Checked(object sender, RoutedEventArgs e)
		{
			IfPickLink = true;
			PickingTracker.ContinuePicking();
		}
		/// <summary>
		/// Only the four MEP category boxes call PickingTracker.ContinuePicking from this file.
		/// </summary>
		void CheckBoxDuct_Checked(object sender, RoutedEventArgs e)
		{
			PickingTracker.ContinuePicking();
		}
		void CheckBoxPipe_Checked(object sender, RoutedEventArgs e)
		{
			PickingTracker.ContinuePicking();
		}
		void CheckBoxCableTray_Checked(object sender, RoutedEventArgs e)
		{
			PickingTracker.ContinuePicking();
		}
		void CheckBoxConduit_Checked(object sender, RoutedEventArgs e)
		{
			PickingTracker.ContinuePicking();
		}
		void CheckBoxFloor_Checked(object sender, RoutedEventArgs e)
		{ }
		/// <summary>
		/// Unloading also releases the hook, so the hook does not outlive the control even if no
		/// visibility change is raised.
		/// </summary>
		void OnUnload(object sender, RoutedEventArgs args)
		 => UnsubscribeHook();

        #endregion
        #region KeyboardHook

        /// <summary>
        /// Most recent key pressed, as seen by the hook. Hook_KeyUp acts only when the released key
        /// equals it, and setting it to None suppresses the shortcut for that press.
        /// </summary>
        protected Keys LastKeyDown { get; private set; } = Keys.None;

        protected MouseButtons LastButtonDown { get; private set; } = MouseButtons.None;

        /// <summary>
        /// Current application-level hook from the MouseKeyHook library, or null when not
        /// subscribed.
        /// </summary>
        Gma.System.MouseKeyHook.IKeyboardMouseEvents hook = null;

        /// <summary>
        /// Subscribes the hook.
        /// </summary>
        protected void SubscribeHook()
        {
            // Disposing any earlier hook first keeps a single live subscription; the -= before
            // each += likewise prevents a handler from being attached twice.
            UnsubscribeHook();

            hook = Gma.System.MouseKeyHook.Hook.AppEvents();
            hook.KeyDown -= Hook_KeyDown;
            hook.KeyDown += Hook_KeyDown;
            hook.KeyUp -= Hook_KeyUp;
            hook.KeyUp += Hook_KeyUp;
        }

        /// <summary>
        /// Unsubscribes the hook.
        /// </summary>
        protected void UnsubscribeHook()
        {
            if (hook != null)
            {
                hook.KeyUp -= Hook_KeyUp;
                hook.KeyDown -= Hook_KeyDown;
                // Disposes the hook; the field is then set to null, so repeated calls here and the
                // next SubscribeHook never touch a disposed object.
                hook.Dispose();
            }

            hook = null;
        }

        /// <summary>
        /// Called when [hook key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected virtual void Hook_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier flags, so Alt+F4 is compared as Keys.F4 | Keys.Alt, and a
            // shifted letter does not equal the plain letter.
            var key = e.KeyData;
            var ele = System.Windows.Input.Keyboard.FocusedElement;

			// fix the bug that F4 may make trouble
			if (key == (Keys.F4 | Keys.Alt))
			{
				// Alt+F4 is consumed and leaves no pending key, so its release triggers no
				// shortcut.
				LastKeyDown = Keys.None;
				e.Handled = true;
				return;
			}
			// fix the bug that pressing Enter in TextBox may lead to key up action
			if ((key == Keys.Return || key == Keys.Escape)
				&& ele != null && ele.IsEnabled
				&& ele is System.Windows.Controls.TextBox)
			{
				// Enter or Escape typed into an enabled TextBox clears the pending key, so
				// releasing it does not fire a shortcut.
				LastKeyDown = Keys.None;
			}
			else
			{
				LastKeyDown = e.KeyData;
			}

			// 如果按下Escape键
			if (key == Keys.Escape)
			{
				// Escape is left unhandled so it reaches other handlers; every other key is marked
				// handled and stops here.
				e.Handled = false;
				return;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Called when [hook key up].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		protected virtual void Hook_KeyUp(object sender, KeyEventArgs e)
		{
			// A key-up counts only if it matches the last key-down, so a key pressed elsewhere and
			// released here does nothing.
			if (e.KeyData == LastKeyDown)
			{
				if (!e.Handled)
				{
					if (e.KeyData == Keys.Alt)
					{
						e.Handled = true;
					}
				}
				// Example: pressing and releasing T sets the MEP position to HOR_MEP_TOP and both
				// vertical positions to VER_TOP at once, and each change fires its callback and
				// saves to config. D and F go through the radio buttons, so PickMethod follows via
				// their Checked handlers.
				if (e.KeyData == Keys.D)
				{
					_RadioButtonPickObject.IsChecked = true;
				}
				else if (e.KeyData == Keys.F)
				{
					_RadioButtonPickPointOnElement.IsChecked = true;
				}
				else if (e.KeyData == Keys.M)
				{
					HorMepPickPosition = HOR_SAME_AS_ALIGN;
				}
				else if (e.KeyData == Keys.T)
				{
					HorMepPickPosition = HOR_MEP_TOP;
					VerPickPosition = VER_TOP;
					VerPickPointPosition = VER_TOP;
				}
				else if (e.KeyData == Keys.G)
				{
					HorMepPickPosition = HOR_MEP_CENTER;
					VerPickPosition = VER_BOTH;
					VerPickPointPosition = VER_CLOSEST_LEVEL;

				}
				else if (e.KeyData == Keys.B)
				{
					HorMepPickPosition = HOR_MEP_BOTTOM;
					VerPickPosition = VER_BOTTOM;
					VerPickPointPosition = VER_BOTTOM;
				}
				else if (e.KeyData == Keys.W)
				{
					HorStruPickPosition= HOR_STR_TOP;
				}
				else if (e.KeyData == Keys.S)
				{
					HorStruPickPosition = HOR_STR_BOTTOM;
				}
				else if (e.KeyData == Keys.L)
				{
					// L toggles link picking; GenPicker reads the new value the next time it runs.
					IfPickLink = !IfPickLink;
				}
			}
			// 如果按下Escape键
			if (e.KeyData == Keys.Escape)
			{
				// Escape passes through on release just as on press; all other releases are
				// consumed.
				e.Handled = false;
				return;
			}
			e.Handled = true;
		}

        #endregion
    }
}
