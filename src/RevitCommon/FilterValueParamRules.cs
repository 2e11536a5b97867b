using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RevitCommon {
	/// <summary>
	/// The XmlInclude list must name every concrete subclass reached through this type, or XML
	/// serialization rejects it.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(FilterNumericValueRuleModel))]
	[XmlInclude(typeof(FilterStringRuleModel))]
	public abstract class FilterValueRuleModel : FilterRuleModel, ISerializable {
		/// <summary>
		/// Kept for XML serialization, which needs a parameterless constructor.
		/// </summary>
		protected FilterValueRuleModel() {
		}

		// will stored the parameter identifier of the parameter to be evaluated (as in ElementId.IntegerValue if builtin parameter)
		public int RuleParameter { get; set; }
		
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			// The key names written here must match the ones read in the deserializing
			// constructor; renaming one breaks files saved earlier.
			info.AddValue( "RuleParameter", RuleParameter );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterValueRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			RuleParameter = info.GetInt32( "RuleParameter" );
		}
	}

	/// <summary>
	/// Names the parameter by text rather than by id, so the rule can be rebuilt in another
	/// document.
	/// </summary>
	[Serializable]
	public class SharedParameterApplicableRuleModel : FilterRuleModel, ISerializable {
		public SharedParameterApplicableRuleModel() {
		}

		public string ParameterName { get; set; }
		
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );
			info.AddValue( "ParameterName", ParameterName );
		}

		// The special constructor must be used by the formatter when deserializing
		protected SharedParameterApplicableRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			ParameterName = info.GetString( "ParameterName" );
		}
	}

}
