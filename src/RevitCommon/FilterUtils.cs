/*
 * Finds, deletes and imports selection filters and parameter filters in a Revit document. Each
 * lookup collects every element of the filter class and takes the first whose name passes
 * OrdinalEquals against the requested name. The delete methods reuse those lookups and report
 * false when nothing matches. Both import overloads hand a filter model, passed in or read from an
 * XML path, to FilterIO.CreateFilterFromModel.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon {
    public static class FilterUtils {
		public static IList<Element> GetElements( Document doc, string selectionFilterName ) {
			doc.AssertNotNull( "doc" );
			selectionFilterName.AssertNotNullOrEmpty( "selectionFilterName" );
			SelectionFilterElement filter = GetSelectionFilter( doc, selectionFilterName );
			// GetSelectionFilter returns null for an unknown name, so this assert is what reacts
			// to a missing filter, before GetElementIds is reached.
			filter.AssertNotNull( "filter" );
			ICollection<ElementId> elemIdSet = filter.GetElementIds();
			return doc.GetElements( elemIdSet );
		}
		/// <summary>
		/// Get all SelectionFilters within project
		/// </summary>
		public static IList<SelectionFilterElement> GetAllSelectionFilters( Document doc ) {
			doc.AssertNotNullAndValid( "doc" );
			return new FilteredElementCollector( doc ).OfClass( typeof( SelectionFilterElement ) )
				.Cast<SelectionFilterElement>().ToList();
		}

		/// <summary>
		/// Get the specific selection filters
		/// </summary>
		public static SelectionFilterElement GetSelectionFilter( Document doc, string name ) {
			doc.AssertNotNull( "doc" );
			name.AssertNotNullOrEmpty( "name" );
			// FirstOrDefault gives null when no element matches; if several share a matching name,
			// the first in collector order is returned.
			return new FilteredElementCollector( doc ).OfClass( typeof( SelectionFilterElement ) )
				.FirstOrDefault( a => a.Name.OrdinalEquals( name, true ) ) as SelectionFilterElement;
		}

		/// <summary>
		/// Delete the specific selection filter by name
		/// </summary>
		/// <returns>false if not found</returns>
		public static bool DeleteSelectionFilter( Document doc, string name ) {
			doc.AssertNotNull( "doc" );
			name.AssertNotNullOrEmpty( "name" );

			var filter = GetSelectionFilter( doc, name );
			if ( filter == null ) {
				return false;
			}

			// Deleting changes the document, so the caller must already have a Revit transaction
			// open.
			doc.Delete( filter.Id );
			return true;
		}

		public static IList<ParameterFilterElement> GetAllParameterFilters( Document doc ) {
			doc.AssertNotNull( "doc" );

			return new FilteredElementCollector( doc ).OfClass( typeof( ParameterFilterElement ) )
				.Cast<ParameterFilterElement>().ToList();
		}
		public static ParameterFilterElement GetParameterFilter( Document doc, string name ) {
			doc.AssertNotNull( "doc" );
			name.AssertNotNullOrEmpty( "name" );

			return new FilteredElementCollector( doc ).OfClass( typeof( ParameterFilterElement ) )
				.FirstOrDefault( a => a.Name.OrdinalEquals( name, true ) ) as ParameterFilterElement;
		}

		public static bool DeleteParameterFilter( Document doc, string name ) {
			doc.AssertNotNull( "doc" );
			name.AssertNotNullOrEmpty( "name" );
			var filter = GetParameterFilter( doc, name );
			if ( filter == null ) {
				return false;
			}

			doc.Delete( filter.Id );
			return true;
		}

		public static ParameterFilterElement ImportParameterFilter( Document doc, ParameterFilterElementModel filterModel ) {
			doc.AssertNotNull( "doc" );
			filterModel.AssertNotNull( "filterModel" );

			var filter = FilterIO.CreateFilterFromModel( filterModel, doc );
			return filter;
		}

		public static ParameterFilterElement ImportParameterFilter( Document doc, string path ) {
			doc.AssertNotNull( "doc" );
			path.AssertNotNullOrEmpty( "path" );
			var filterModel = FilterIO.ReadFilterModelXml( path );
			// An unreadable or empty file makes this overload return null without creating a
			// filter, unlike the model overload, which always goes on to creation.
			if ( filterModel == null ) {
				return null;
			}

			var filter = FilterIO.CreateFilterFromModel( filterModel, doc );
			return filter;
		}
	}
}
