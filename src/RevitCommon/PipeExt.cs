/*
 * Pipe helpers. Insulation lookups for pipes and pipe fittings are delegated to Mep.PipeUtil. The
 * preferred junction type and the default tee, tap and elbow symbols are read straight from the
 * pipe's PipeType.
 */
namespace RevitCommon
{
	public static class PipeExt
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Plumbing.PipeInsulation GetPipeInsulation(this Autodesk.Revit.DB.Plumbing.Pipe pipe)
		{
			return Mep.PipeUtil.GetPipeInsulation(pipe);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Plumbing.PipeInsulation GetPipeInsulation(this Autodesk.Revit.DB.FamilyInstance fitting)
		{
			// Fitting overload: the same lookup for a FamilyInstance rather than a Pipe.
			return Mep.PipeUtil.GetPipeInsulation(fitting);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.ObsoleteAttribute]
		public static
			Autodesk.Revit.DB.PreferredJunctionType
			GetPreferredJunctionType(this Autodesk.Revit.DB.Plumbing.Pipe pipe)
		{
			var pipeType = pipe.PipeType;
			// The junction preference is stored per pipe type in its routing preference manager,
			// not on the pipe instance. All pipes of one type therefore report the same value.
			var mgr = pipeType.RoutingPreferenceManager;
			return mgr.PreferredJunctionType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.FamilySymbol GetDefaultTee(this Autodesk.Revit.DB.Plumbing.Pipe pipe)
		{
			// The default fittings come from the pipe's type. Pipes sharing a PipeType get the
			// same tee, tap and elbow symbols.
			return pipe.PipeType.Tee;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.FamilySymbol GetDefaultTap(this Autodesk.Revit.DB.Plumbing.Pipe pipe)
		{
			return pipe.PipeType.Tap;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.FamilySymbol GetDefaultElbow(this Autodesk.Revit.DB.Plumbing.Pipe pipe)
		{
			return pipe.PipeType.Elbow;
		}
	}
}
