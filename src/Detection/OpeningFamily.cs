/*
 * Describes one opening family entry read from the openings file: family name, default symbol,
 * round and casing flags, and a file path that may be relative to the application's opening
 * folder. GetFullPath resolves that path, and GetFamilySymbol passes the resolved path to a
 * document extension to get the symbol. Equality and hashing both use only the resolved full path,
 * ignoring letter case. Two entries with different names that point to the same file are therefore
 * equal.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using AppContext;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
	/// <summary>
	/// Opening family information.
	/// </summary>
	public class OpeningFamily : IEquatable<OpeningFamily>
	{
		private string familyName;
		private string defaultSymbol;
		private bool isRound;
		private bool isCasing;
		private string path;

		[MethodImpl( MethodImplOptions.NoInlining )]
		public OpeningFamily() : this( null, null, null )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public OpeningFamily( string familyName, string defaultSymbol, string path )
		{
			FamilyName = familyName;
			DefaultSymbol = defaultSymbol;
			Path = path;
		}

		public string FamilyName
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => familyName;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => familyName = value;
		}

		public string DefaultSymbol
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => defaultSymbol;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => defaultSymbol = value;
		}

		public bool IsRound
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => isRound;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => isRound = value;
		}

		public bool IsCasing
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => isCasing;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => isCasing = value;
		}

		public string Path
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => path;
			
			[MethodImpl( MethodImplOptions.NoInlining )]
			set => path = value;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public string GetFullPath()
		{
			// A null Path gives a null full path, and GetHashCode then returns 0.
			if( Path == null )
				return null;

			// Rooted paths are used unchanged. A relative path such as Sub\Round.rfa is combined
			// with the folder from AppPathUtils.GetOpeningDir.
			if( System.IO.Path.IsPathRooted( Path ) )
				return Path;

			var defaultDir = AppPathUtils.GetOpeningDir();
			return System.IO.Path.Combine( defaultDir, Path );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public FamilySymbol GetFamilySymbol( Document doc, string symbolName )
		{
			var fullPath = GetFullPath();
			return doc.GetOrLoadAllSymbol( fullPath, symbolName );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public bool Equals( OpeningFamily other )
		{
			if( other == null )
				return false;

			if( ReferenceEquals( this, other ) )
				return true;

			// The exact runtime types must match, so an instance of a derived class never equals a
			// plain OpeningFamily.
			if( GetType() != other.GetType() )
				return false;

			return StringExt.OrdinalEquals( GetFullPath(), other.GetFullPath(), true );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public override bool Equals( object obj )
		{
			if( obj == null )
				return false;

			if( ReferenceEquals( this, obj ) )
				return true;

			if( GetType() != obj.GetType() )
				return false;

			return Equals( obj as OpeningFamily );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public override int GetHashCode()
		{
			// Lower-casing the path keeps the hash the same for paths that differ only in letter
			// case, in line with the case-ignoring comparison in Equals.
			return GetFullPath()?.ToLower().GetHashCode() ?? 0;
		}
	}
}
