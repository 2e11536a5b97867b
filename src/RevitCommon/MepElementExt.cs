/*
 * Extension methods over Revit elements for insulation, duct lining, connectability and adjacent
 * connectors. Almost every method forwards to RevitCommon.MepElementUtil or Mep.DuctUtil.
 * CanConnect is the only one with its own logic: it compares the two elements' documents, ids,
 * kinds and fitting categories.
 */
namespace RevitCommon
{
	public static class MepElementExt
	{
		/// <summary>
		/// 是否有保温层
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanInsulation(this Autodesk.Revit.DB.Element e)
		{
			return RevitCommon.MepElementUtil.CanInsulation(e);
		}

		/// <summary>
		/// 获取保温层
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.InsulationLiningBase GetInsulation(this Autodesk.Revit.DB.Element elem)
		{
			return RevitCommon.MepElementUtil.GetInsulation(elem);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanDuctInsulation(this Autodesk.Revit.DB.Element e)
		{
			return RevitCommon.MepElementUtil.CanDuctInsulation(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanPipeInsulation(this Autodesk.Revit.DB.Element e)
		{
			return RevitCommon.MepElementUtil.CanPipeInsulation(e);
		}

		/// <summary>
		/// lining, 静力衬层
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanLining(this Autodesk.Revit.DB.Element e)
		{
			// The general-sounding lining check is answered by the duct-specific lining test.
			return RevitCommon.MepElementUtil.CanDuctLining(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void CopyInsulation(this Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.Element refer)
		{
			RevitCommon.MepElementUtil.CopyInsulation(e, refer);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void CopyLining(this Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.Element refer)
		{
			// Lining copy goes through the duct helper in Mep.DuctUtil, not through MepElementUtil
			// like the insulation copy above.
			Mep.DuctUtil.CopyDuctLining(e, refer);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void CopyInsulationLining(this Autodesk.Revit.DB.FamilyInstance fitting, Autodesk.Revit.DB.Element refer, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Element> exclude, out System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.FamilyInstance> allFittings)
		{
			// This overload takes the elements to exclude as Element objects. The next overload
			// takes ElementId values. Both fill allFittings through the same helper name.
			RevitCommon.MepElementUtil.CopyInsulationLining(fitting, refer, exclude, out allFittings);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void CopyInsulationLining(
			this Autodesk.Revit.DB.FamilyInstance fitting,
			Autodesk.Revit.DB.Element refer,
			System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.ElementId> exclude,
			out System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.FamilyInstance> allFittings)
		{
			RevitCommon.MepElementUtil.CopyInsulationLining(fitting, refer, exclude, out allFittings);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RemoveInsulation(this Autodesk.Revit.DB.Element e)
		{
			RevitCommon.MepElementUtil.RemoveInsulation(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RemoveLining(this Autodesk.Revit.DB.Element e)
		{
			RevitCommon.MepElementUtil.RemoveLining(e);
		}

		/// <summary>
		/// 是否可以连接
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanConnect(this Autodesk.Revit.DB.Element e1, Autodesk.Revit.DB.Element e2)
		{
			e1.AssertValidElement(nameof(e1));
			e2.AssertValidElement(nameof(e2));
			// Elements from different documents are rejected only when neither document is linked.
			// If either side sits in a linked document, the check goes on to the kind tests below.
			if (!e1.InSameDocument(e2)
			    && !e1.Document.IsLinked
			    && !e2.Document.IsLinked)
			{
				return false;
			}

			// An element is never connectable to itself.
			if (e1.SameId(e2))
			{
				return false;
			}

			Autodesk.Revit.DB.Element mep = null, other = null;
			var mepA = e1.IsRegularMep();
			var mepB = e2.IsRegularMep();
			// Two regular MEP curves connect only when their runtime types match. For example,
			// Duct with Duct gives true, and Duct with Pipe gives false.
			if (mepA & mepB)
			{
				return e1.GetType() == e2.GetType();
			}

			// Exactly one side is a regular MEP curve. The other side must then be the fitting
			// category that matches that curve's kind.
			if (mepA ^ mepB)
			{
				mep = mepA ? e1 : e2;
				other = mepA ? e2 : e1;

				if (mep is Autodesk.Revit.DB.Mechanical.Duct)
				{
					return other.GetBuiltInCategory() == Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting;
				}

				if (mep is Autodesk.Revit.DB.Plumbing.Pipe)
				{
					return other.GetBuiltInCategory() == Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting;
				}

				if (mep is Autodesk.Revit.DB.Electrical.CableTray)
				{
					return other.GetBuiltInCategory() == Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting;
				}

				// Any regular MEP curve that is not a duct, pipe or cable tray falls through to
				// here and is paired with conduit fittings.
				return other.GetBuiltInCategory() == Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting;
			}

			// Reached when neither element is a regular MEP curve, such as two fittings. Such
			// pairs always give false.
			return false;
		}

		/// <summary>
		/// 获取能够连接上的一侧
		/// ra:elemB; rb:elemB's connIn; rc:elemA's connSelf
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Collections.Generic.IList<
			System.Tuple<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector>
		> GetAdjacent(this Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.ConnectorType connectorType = Autodesk.Revit.DB.ConnectorType.Physical)
		{
			return RevitCommon.MepElementUtil.GetAdjacent(elem, connectorType);
		}

		/// <summary>
		/// 获取能够连接上的一侧
		/// ra:elemB; rb:elemB's connIn; rc:elemA's connSelf
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Tuple<
			Autodesk.Revit.DB.Element,
			Autodesk.Revit.DB.Connector,
			Autodesk.Revit.DB.Connector
		> GetAdjacentAt(this Autodesk.Revit.DB.Element elem,
		                Autodesk.Revit.DB.XYZ point, double tolerance = Common.Constants.Epsilon, Autodesk.Revit.DB.ConnectorType connectorType = Autodesk.Revit.DB.ConnectorType.Physical)
		{
			// The match tolerance defaults to Common.Constants.Epsilon. The connector kind
			// defaults to Physical, as in GetAdjacent above.
			return RevitCommon.MepElementUtil.GetAdjacentAt(elem, point, tolerance, connectorType);
		}
	}
}
