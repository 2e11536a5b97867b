/*
 * Revit external command that keeps a single modeless saddle-bend dimension window. When no window
 * exists or the previous one is no longer loaded, it creates one, marks it expandable, records the
 * command type, places it relative to the active view and shows it. An existing loaded window is
 * left as is, and the command still returns Succeeded.
 */
using System;
using System.Windows;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using AppContext.Protector;
using Common;
using RevitCommon;
using UiCommon;

using MainUi.GuiCommon;

namespace MainUi.OffsetSaddleBend
{
	[AuthAttribute(AuthType.Registered)]
	[TransactionAttribute(TransactionMode.Manual)]
	public sealed class SaddleBendDimensionCmd : UniqueTransactionCmd
	{

		#region WindowEntry

		private static SaddleBendDimensionWindow _windowEntry;
		public static SaddleBendDimensionWindow WindowEntry
		{
			get { return _windowEntry; }
			private set { _windowEntry = value; }
		}

		#endregion


		protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elements)
		{
			try
			{
				if (WindowEntry == null || !WindowEntry.IsLoaded)
				{
					WindowEntry = MvvmLightUtil.NewWpfElementEntry<SaddleBendDimensionWindow>();
					WindowEntry.Expandable = true;
					WindowEntry.CommandType = GetType();
					var uiView = Aid.UiDoc.GetActiveUIView();
					WindowEntry.SetStartLocation(uiView);
					WindowEntry.Show();
				}

				return Result.Succeeded;
			}
			catch (Exception ex)
			{
				// Any exception is turned into a message in msg with Result.Failed instead of
				// propagating out of the command.
				msg = "发生异常： " + ex.Message;
				return Result.Failed;
			}
		}
	}
}
