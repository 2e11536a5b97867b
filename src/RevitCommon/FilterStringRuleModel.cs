using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RevitCommon {
	/// <summary>
	/// The evaluator and the comparison text are stored together; on reload the enum is restored
	/// from its integer value.
	/// </summary>
	[Serializable]
	public class FilterStringRuleModel : FilterValueRuleModel, ISerializable {
		public FilterStringRuleModel() {
		}

		// how to evaluate the two values
		public StringEvaluator Evaluator { get; set; }

		// stores the Value that the parameter will be compares against
		public string RuleString { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			// setting the enum
			info.AddValue( "Evaluator", Evaluator );

			info.AddValue( "RuleString", RuleString );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterStringRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			// A renamed or renumbered StringEvaluator member would silently map saved rules to a
			// different comparison.
			Evaluator = (StringEvaluator)info.GetInt32( "Evaluator" );
			RuleString = info.GetString( "RuleString" );
		}
	}
}
