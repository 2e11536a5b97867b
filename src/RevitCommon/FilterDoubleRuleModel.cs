using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RevitCommon {
	/// <summary>
	/// Each leaf type writes its own value after the base fields, so the key names must not repeat
	/// those used by the base classes.
	/// </summary>
	[Serializable]
	public class FilterDoubleRuleModel : FilterNumericValueRuleModel, ISerializable {
		public FilterDoubleRuleModel() {
		}

		/// <summary>
		/// The value is stored as a raw double and not converted on save or load, so its units are
		/// kept exactly as they were set.
		/// </summary>
		public double RuleValue { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			info.AddValue( "RuleValue", RuleValue );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterDoubleRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			// GetDouble fails if the key is missing, so files written before this field existed
			// cannot be read back.
			RuleValue = info.GetDouble( "RuleValue" );
		}
	}

	/// <summary>
	/// Stores the element id as a plain int, so the saved rule is only meaningful against the same
	/// document's ids.
	/// </summary>
	[Serializable]
	public class FilterElementIdRuleModel : FilterNumericValueRuleModel, ISerializable {
		public FilterElementIdRuleModel() {
		}

		// stores the integer value that the parameter will be compared against
		public int RuleValue { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			info.AddValue( "RuleValue", RuleValue );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterElementIdRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			// Reads with GetInt32 to mirror the int written in GetObjectData; changing either
			// side's type breaks loading.
			RuleValue = info.GetInt32( "RuleValue" );
		}
	}

	/// <summary>
	/// Keeps its value as an int like the element id rule; the serialized layout is the same as the
	/// integer rule.
	/// </summary>
	[Serializable]
	public class FilterGlobalParameterAssociationRuleModel : FilterNumericValueRuleModel, ISerializable {
		public FilterGlobalParameterAssociationRuleModel() {
		}

		// stores the integer value that the parameter will be compared against
		public int RuleValue { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			info.AddValue( "RuleValue", RuleValue );
		}
		// The special constructor must be used by the formatter when deserializing
		protected FilterGlobalParameterAssociationRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			RuleValue = info.GetInt32( "RuleValue" );
		}
	}

	/// <summary>
	/// The XML form and the formatter form both use the key RuleValue, matching the sibling rule
	/// types.
	/// </summary>
	[Serializable]
	public class FilterIntegerRuleModel : FilterNumericValueRuleModel, ISerializable {
		public FilterIntegerRuleModel() {
		}

		// stores the integer value that the parameter will be compared against
		public int RuleValue { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			info.AddValue( "RuleValue", RuleValue );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterIntegerRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			RuleValue = info.GetInt32( "RuleValue" );
		}
	}
}
