/*
 * Keeps static lookup tables, read once from an XML openings file, that link Revit categories to
 * an opening pipe type and each type to its list of opening families. The static constructor runs
 * Load, which passes the Duct, Pipe, CableTray and Conduit root elements in turn to
 * LoadOpeningType. For each type, LoadOpeningType adds the child family elements to familyMap and
 * the listed categories to bicMap. The public lookups only read these tables, except that
 * GetFamilies can add an empty list and GetSymbolNames fills a per-family-name cache of symbol
 * names read from the family file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using AppContext;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
	public static class OpeningConfig
	{
		/// <summary>
		/// Map of BuiltInCategory to OpeningPipeType
		/// </summary>
		private static readonly IDictionary<BuiltInCategory, OpeningPipeType> bicMap =
			new Dictionary<BuiltInCategory, OpeningPipeType>();
		
		/// <summary>
		/// Lists are created on demand by GetFamilies. Each list keeps the document order of its
		/// family elements, which decides which family GetFamily matches first.
		/// </summary>
		private static readonly SortedDictionary<OpeningPipeType, IList<OpeningFamily>> familyMap =
			new SortedDictionary<OpeningPipeType, IList<OpeningFamily>>();
		
		/// <summary>
		/// Map for cache symbol names of family (per Family name)
		/// </summary>
		private static readonly IDictionary<string, IList<string>> familyNameCache =
			new Dictionary<string, IList<string>>();

		/// <summary>
		/// Load runs before any member of the class is first used, so a missing or malformed
		/// openings file shows up as a type initialization exception at that first use.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		static OpeningConfig()
		{
			Load();
		}

		/// <summary>
		/// These are the categories listed under any type, both pipe and fitting categories.
		/// </summary>
		public static ICollection<BuiltInCategory> PipeAndFittingCategories
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get => bicMap.Keys;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static IList<OpeningFamily> GetFamilies( OpeningPipeType type )
		{
			// An unknown type gets an empty list that is stored in the map, so the caller receives
			// a live list. LoadOpeningType relies on this when it adds to the result.
			if( !familyMap.TryGetValue( type, out var list ) )
			{
				list = new List<OpeningFamily>();
				familyMap.Add( type, list );
			}

			return list;
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static OpeningFamily GetFamily( OpeningPipeType type, string familyName )
		{
			var list = GetFamilies( type );
			// The name match ignores case. When more than one family has the name, the first one
			// in list order wins, and null is returned when none matches.
			return list.FirstOrDefault( x => x.FamilyName.Equals( familyName, StringComparison.OrdinalIgnoreCase ) );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static OpeningFamily GetFamily( IEnumerable<OpeningPipeType> types, string familyName )
		{
			// Types are tried in the order they are enumerated, so an earlier type wins. Empty
			// input gives null.
			foreach( var type in types )
			{
				var family = GetFamily( type, familyName );
				if( family != null )
					return family;
			}

			return null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static IList<string> GetSymbolNames( OpeningFamily openingFamily )
		{
			openingFamily.AssertNotNull( nameof(openingFamily) );

			var familyName = openingFamily.FamilyName;
			// The cache key is the family name, not the path. The first lookup for a name
			// therefore decides the list that later calls with that name receive, including an
			// empty list when the file was missing at that time.
			if( familyNameCache.TryGetValue( familyName, out var list ) )
				return list;
			
			var symbolNames = new List<string>();
			var fullPath = openingFamily.GetFullPath();
			if( File.Exists( fullPath ) )
			{
				// A null result leaves the cached list empty.
				var arr = Workspace.App.GetSymbolNames( fullPath );
				if( arr != null )
					symbolNames.AddRange( arr );
			}

			familyNameCache.Add( familyName, symbolNames );
			return symbolNames;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static OpeningPipeType GetOpeningPipeType( BuiltInCategory bic )
		{
			// Categories that are not in the openings file map to None.
			if( !bicMap.TryGetValue( bic, out var type ) )
				type = OpeningPipeType.None;
			return type;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static ISet<OpeningPipeType> GetOpeningPipeTypes( ICollection<BuiltInCategory> bics )
		{
			// The sorted set drops duplicate types, but unknown categories add None to the result.
			var set = new SortedSet<OpeningPipeType>();
			foreach( var bic in bics )
			{
				var type = GetOpeningPipeType( bic );
				set.Add( type );
			}

			return set;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static ISet<BuiltInCategory> GetFittingBuiltInCategories( OpeningPipeType openingPipeType )
		{
			var set = new HashSet<BuiltInCategory>();
			foreach( var pair in bicMap )
			{
				// This gives the type's fitting categories. For example, if Pipe lists
				// OST_PipeCurves;OST_PipeFitting and only OST_PipeCurves is in
				// OpeningUtil.PipeCategories, the result is {OST_PipeFitting}.
				if( pair.Value == openingPipeType && !OpeningUtil.PipeCategories.Contains( pair.Key ) )
					set.Add( pair.Key );
			}

			return set;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private static OpeningFamily LoadFamily( XElement fElement )
		{
			if( fElement == null )
				return null;

			var openingFamily = new OpeningFamily();
			openingFamily.FamilyName = fElement.Attribute( "FamilyName" )?.Value;
			openingFamily.DefaultSymbol = fElement.Attribute( "DefaultSymbol" )?.Value;
			openingFamily.Path = fElement.Attribute( "Path" )?.Value;
			// IsRound and IsCasing are required. bool.Parse throws when an attribute is missing or
			// its text is anything other than true or false, ignoring case.
			var round = fElement.Attribute( "IsRound" )?.Value;
			var casing = fElement.Attribute( "IsCasing" )?.Value;
			openingFamily.IsRound = bool.Parse( round );
			openingFamily.IsCasing = bool.Parse( casing );
			return openingFamily;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private static void LoadOpeningType( XElement typeElement, OpeningPipeType type )
		{
			typeElement.AssertNotNull( nameof(typeElement) );

			// Every child element is read as a family, whatever its element name.
			foreach( var fElement in typeElement.Elements() )
			{
				var family = LoadFamily( fElement );
				if( family != null )
				{
					var families = GetFamilies( type );
					families.Add( family );
				}
			}

			var attribute = typeElement.Attribute( "Categories" );
			// The Categories attribute must be present. Empty entries are dropped, so "A;;B;"
			// yields A and B.
			var strCats = attribute.Value.Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
			foreach( var strCat in strCats )
			{
				// Names are matched ignoring case. Names that are not BuiltInCategory members are
				// skipped without notice.
				if( Enum.TryParse( strCat, true, out BuiltInCategory cat ) )
				{
					// Dictionary.Add throws if a category is already mapped, so a category listed
					// twice, even under the same type, fails the whole load.
					bicMap.Add( cat, type );
				}
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static void Load()
		{
			var path = AppPathUtils.GetDefaultOpeningsFile();
			var doc = XDocument.Load( path );
			var root = doc.Root;
			// All four elements must exist, because LoadOpeningType asserts that its element is
			// not null.
			var duct = root.Element( "Duct" );
			LoadOpeningType( duct, OpeningPipeType.Duct ); //Duct
			var pipe = root.Element( "Pipe" );
			LoadOpeningType( pipe, OpeningPipeType.Pipe ); //Pipe
			var cableTray = root.Element( "CableTray" );
			LoadOpeningType( cableTray, OpeningPipeType.CableTray ); //CableTray
			var conduit = root.Element( "Conduit" );
			LoadOpeningType( conduit, OpeningPipeType.Conduit ); //Conduit
		}
	}
}
