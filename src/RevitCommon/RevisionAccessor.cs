/*
 * Reads and writes the built-in revision parameters of one element through named properties. Each
 * property looks up its BuiltInParameter anew on every access, reads it with AsString or
 * AsInteger, and writes it with Set.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;
namespace RevitCommon
{
	public class RevisionAccessor
	{
		/// <summary>
		/// Taken as is from the constructor. Every property goes through it.
		/// </summary>
		private Element element;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Parameter GetParameter(BuiltInParameter builtIn)
		{
			// get_Parameter returns null when the element lacks that parameter, and the property
			// then throws NullReferenceException on AsString, AsInteger or Set.
			return element.get_Parameter(builtIn);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RevisionAccessor(Element element)
		{
			this.element = element;
		}
		public string Date
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_DATE).AsString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Set modifies the document, which Revit permits only inside an open transaction.
				// The bool result of Set is not returned, so a rejected value is not reported to
				// the caller.
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_DATE).Set(value);
			}
		}
		public string IssuedTo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED_TO).AsString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED_TO).Set(value);
			}
		}
		public string Number
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_NUM).AsString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_NUM).Set(value);
			}
		}
		public int Issued
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Issued, Numbering and Sequence are integer parameters. They are read with
				// AsInteger and written through the int overload of Set.
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED).AsInteger();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED).Set(value);
			}
		}
		public int Numbering
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_ENUMERATION).AsInteger();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_ENUMERATION).Set(value);
			}
		}
		public int Sequence
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_SEQUENCE_NUM).AsInteger();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_SEQUENCE_NUM).Set(value);
			}
		}
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_DESCRIPTION).AsString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_DESCRIPTION).Set(value);
			}
		}
		public string IssuedBy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED_BY).AsString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GetParameter(BuiltInParameter.PROJECT_REVISION_REVISION_ISSUED_BY).Set(value);
			}
		}
	}
}
