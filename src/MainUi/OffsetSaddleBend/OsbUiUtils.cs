/*
 * Builds saddle-bend and single-offset objects for a set of MEP curves around obstacle elements,
 * choosing a net-distance or a length strategy from the dimension info. Both entry points first
 * validate the curves, the side orientation and that distance and height are not negative, then
 * fold the angle with ToAcute2 before delegating. GenSaddleBends regroups the curves into
 * connected routes and hands those to route-level helpers. GenOffsets first gets an end direction
 * from the user, by a point pick on a highlighted curve or, for a curve vertical in the view,
 * through a dialog, and passes it to the offset helpers.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using Common;

using MepConnection;

using RevitCommon;

namespace MainUi.OffsetSaddleBend
{

	internal static class OsbUiUtils
	{

		#region Constant Fields

		/// <summary>
		/// Message texts for when no obstacle lies in the offset or bend direction and for when the
		/// curve is too short.
		/// </summary>
		internal const string NO_OBSTACLE = "偏移/翻弯方向上没有障碍物";
		internal const string LENGTH_TOO_SHORT = "管线不够长";

		#endregion


		/// <summary>
		/// Returns one combined list of saddle bends over all routes; a DimMode other than
		/// NetDistance or Length adds nothing, so the result is an empty list rather than an error.
		/// </summary>
		internal static List<IOffsetSaddleBend> GenSaddleBends(List<MEPCurve> mainElems, List<ElemWrap> obstWraps, OsbDimensionInfo dimInfo, double distance, double height, double angle, RevitOrient uiSideOrient, SizeType sizeType, View view)
		{
			mainElems.AssertNotNullOrEmpty("mainElems");
			obstWraps.AssertNotNullOrEmpty("obstWraps");

			mainElems.AssertSameDocument();
			mainElems.AssertRegularMeps();
			mainElems.AssertDifferentElement();
			mainElems.AssertUnpinned();
			uiSideOrient.AssertSideOrient();

			// The sign checks use Constants.Epsilon, so a value just below zero, within that
			// tolerance, is accepted like zero.
			if (distance.IsNegative(Constants.Epsilon))
				throw ExceptionHelper.ArgumentNegative("distance", distance.ToString());
			if (height.IsNegative(Constants.Epsilon))
				throw ExceptionHelper.ArgumentNegative("height", height.ToString());

			angle = angle.ToAcute2();

			var saddleBendList = new List<IOffsetSaddleBend>();

			// The route helpers work on grouped routes rather than single curves; BfsRegroup
			// builds them with AllowTurnAround disabled.
			List<MepNetworkRoute> groupedMainMepsList = new MepRouteFinder { AllowTurnAround = false }.BfsRegroup(mainElems, false);

			if (dimInfo.DimMode == MepConnection.DimensionMode.NetDistance)
				saddleBendList.AddRange(RouteNetDistSBUtils.GenNetDistSaddleBends(groupedMainMepsList, obstWraps, distance, height, angle, dimInfo.NetDistMode, uiSideOrient, sizeType));
			else if (dimInfo.DimMode == MepConnection.DimensionMode.Length)
				saddleBendList.AddRange(RouteLengthSBUtils.GenLengthSaddleBends(groupedMainMepsList, obstWraps, distance, height, angle, uiSideOrient, sizeType));

			return saddleBendList;
		}

		internal static List<SingleOffset> GenOffsets(List<MEPCurve> mainElems, List<ElemWrap> obstWraps, OsbDimensionInfo dimInfo, double distance, double height, double angle, RevitOrient uiSideOrient, SizeType sizeType, View view, UiCommon.NaiveVmBase vm)
		{
			mainElems.AssertSameDocument();
			mainElems.AssertRegularMeps();
			mainElems.AssertDifferentElement();
			mainElems.AssertUnpinned();
			uiSideOrient.AssertSideOrient();

			if (distance.IsNegative(Constants.Epsilon))
				throw ExceptionHelper.ArgumentNegative("distance", distance.ToString());
			if (height.IsNegative(Constants.Epsilon))
				throw ExceptionHelper.ArgumentNegative("height", height.ToString());

			angle = angle.ToAcute2();

			XYZ endDirection = null;

			// One representative curve, chosen by GetMostParalCount from the curves and size type,
			// is the one the user picks on and whose direction becomes the end direction.
			var mEp = OsbUtils.GetMostParalCount(mainElems, sizeType);

			var filter = new SelectionFilter();
			filter.Predicates.Add(e => e.Id == mEp.Id);

			Reference refer = null;
			Document doc = mEp.Document;

			if (!mEp.IsVertical(view))
			{
				using (var ts = new SubTransaction(doc))
				{
					// A copy of the element's existing overrides is kept so the finally block can
					// restore it whether the pick succeeds or is cancelled.
					var originalSettings = new OverrideGraphicSettings(view.GetElementOverrides(mEp.Id));
					var newSettings = new OverrideGraphicSettings(originalSettings);

					try
					{
						// The red projection colour is committed and the view refreshed before the
						// pick, so the curve is highlighted while the user clicks.
						ts.Start();
						newSettings.SetProjectionLineColor(new Color(200, 0, 0));
						view.SetElementOverrides(mEp.Id, newSettings);
						Workspace.Doc.Regenerate();
						Workspace.UiDoc.RefreshActiveView();
						ts.Commit();
						doc.Regenerate();

						// IsPickingRefer is true only for the duration of the pick; the finally
						// block clears it.
						vm.IsPickingRefer = true;

						refer = Workspace.UiDoc.Selection.PickObject(ObjectType.PointOnElement, filter, "拾取偏移“终点方向”");
					}
					catch (Autodesk.Revit.Exceptions.OperationCanceledException)
					{
						// Escape during the pick throws OperationCanceledException; no offsets are
						// returned, and the finally block still runs and restores the overrides.
						return new List<SingleOffset>();
					}
					finally
					{
						ts.Start();
						view.SetElementOverrides(mEp.Id, originalSettings);
						ts.Commit();
						vm.IsPickingRefer = false;
					}

					var referLine = mEp.GetLine();
					var projPoint = refer.GlobalPoint.UnboundProject(referLine);
					var startPos = referLine.GetEndPoint(0);
					var endPos = referLine.GetEndPoint(1);

					// Example: on a curve from (0,0,0) to (10,0,0), a pick projecting to x=2 is
					// nearer the start, so the end direction is -Direction; a pick at x=8 gives
					// +Direction. The projection is unbounded, so picks beyond either end still
					// classify.
					if (projPoint.DistanceTo(startPos).LessThan(projPoint.DistanceTo(endPos), Constants.Epsilon))
						endDirection = -referLine.Direction;
					else
						endDirection = referLine.Direction;
				}
			}
			else
			{
				var orientDialog = new ProcessOrientDialog { HasCloseButton = false };
				var result = orientDialog.ShowDialog();
				// ShowDialog returns a nullable bool: true keeps the curve's direction vector and
				// false reverses it. Any other result leaves endDirection null.
				if (result == true)
					endDirection = mEp.GetDirectionVector();
				else if (result == false)
					endDirection = -mEp.GetDirectionVector();
			}

			var offsetList = new List<SingleOffset>();
			if (dimInfo.DimMode == MepConnection.DimensionMode.NetDistance)
				offsetList.AddRange(SingleOffsetUtils.GenNetDistOffsets(mainElems, obstWraps, distance, height, angle, dimInfo.NetDistMode, uiSideOrient, endDirection, sizeType));
			else if (dimInfo.DimMode == MepConnection.DimensionMode.Length)
				offsetList.AddRange(SingleOffsetUtils.GenLengthOffsets(mainElems, obstWraps, distance, height, angle, uiSideOrient, endDirection, sizeType));

			return offsetList;
		}

	}
}
