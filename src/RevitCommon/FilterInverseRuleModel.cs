using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace RevitCommon {
	/// <summary>
	/// Wraps another rule and stores it whole, so nesting depth follows the inner rule.
	/// </summary>
	[Serializable]
	public class FilterInverseRuleModel : FilterRuleModel, ISerializable {

		public FilterInverseRuleModel() {
		}

		/// <summary>
		/// Null is serialized as it stands and comes back as null, so consumers must allow a
		/// missing inner rule.
		/// </summary>
		public FilterRuleModel InnerRuleModel { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );
			// this parameter is castable to its type

			info.AddValue( "InnerRuleModel", InnerRuleModel );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterInverseRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			// this parameter is castable to its type
			InnerRuleModel = (FilterRuleModel)info.GetValue( "InnerRuleModel", typeof( FilterRuleModel ) );
		}
	}
}
