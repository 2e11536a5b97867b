namespace RevitCommon
{
	/// <summary>
	/// Thin extension facade: every member forwards unchanged to MepCurveRelationUtils, so
	/// behaviour and tolerances are defined there, not here.
	/// </summary>
	[System.Obsolete("迁移")]
	public static class MepCurveRelationExtensions
	{
		/// <summary>
		/// Check if all MEPCurves are coplanar.
		/// </summary>
		/// <param name="elems"> MEPCurve sequence </param>
		/// <param name="outerTolerance"> outer tolerance for connector sizes.
		/// default 0 is recommended, outerTolerance=x means a x offsets on each size,
		/// therefore 2x offsets hapan on each side</param>
		/// <param name="st"> Which size, outside, center or inside </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool AreCoplanar(this System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.MEPCurve> elems, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			// Callers reach the static helper through extension syntax; arguments and defaults
			// pass through as given.
			return MepCurveRelationUtils.AreCoplanar(elems, outerTolerance, st);
		}

		/// <summary>
		/// x, y are collinear
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCollinearTo(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsCollinearTo(x, y, outerTolerance, st);
		}

		/// <summary>
		/// x, y are coplanar and parallel
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCoplanarParallelTo(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ nml, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsCoplanarParallelTo(x, y, out nml, outerTolerance, st);
		}

		/// <summary>
		/// x, y are coplanar, and cross, others
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCoplanarUnparallelTo(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ nml, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			// Forwards to IsCoplanarUnparallel, whose name lacks the trailing To of this wrapper.
			return MepCurveRelationUtils.IsCoplanarUnparallel(x, y, out nml, outerTolerance, st);
		}

		/// <summary>
		/// x, y are coplanar, and perpendicular
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCoplanarPerpendicularTo(this Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ nml, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsCoplanarPerpendicularTo(x, y, out nml, outerTolerance, st);
		}

		/// <summary>
		/// True when the two curves do not lie in one plane; forwards to IsSpatialUncoplanarTo,
		/// whose name differs from this wrapper's.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsUncoplanarTo(this Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsSpatialUncoplanarTo(x, y, outerTolerance, st);
		}

		/// <summary>
		/// two curves in a L shape, and they are in the same plane
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsLCoplanar(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ normal, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsLCoplanar(x, y, out normal, outerTolerance, st);
		}

		/// <summary>
		/// two curves in a L shape
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsL(this Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, SizeType st = RevitCommon.SizeType.Outside)
		{
			// Unlike IsLCoplanar, this overload takes no tolerance and returns no normal.
			return MepCurveRelationUtils.IsL(x, y, st);
		}

		/// <summary>
		/// two curves in a T shape, and they are in the same plane
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsTCoplanar(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ normal, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsTCoplanar(x, y, out normal, outerTolerance, st);
		}

		/// <summary>
		/// two curves in a T shape
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsT(this Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, SizeType st = RevitCommon.SizeType.Outside)
		{
			// Unlike IsTCoplanar, this overload takes no tolerance and returns no normal.
			return MepCurveRelationUtils.IsT(x, y, st);
		}

		/// <summary>
		/// two curves in a cross shape, and they are in the same plane
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCrossedBy(Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, out Autodesk.Revit.DB.XYZ normal, double outerTolerance = 0d, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
		{
			return MepCurveRelationUtils.IsCrossedBy(x, y, out normal, outerTolerance, st);
		}

		/// <summary>
		/// two curves in a cross shape
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Obsolete("迁移")]
		public static bool IsCross(this Autodesk.Revit.DB.MEPCurve x, Autodesk.Revit.DB.MEPCurve y, SizeType st = RevitCommon.SizeType.Outside)
		{
			// Unlike IsCrossedBy, this overload takes no tolerance and returns no normal.
			return MepCurveRelationUtils.IsCross(x, y, st);
		}
	}
}
