using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RevitCommon {
	/// <summary>
	/// New numeric rule types must be added here as well as created, or XML round trips fail for
	/// them.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(FilterDoubleRuleModel))]
	[XmlInclude(typeof(FilterIntegerRuleModel))]
	[XmlInclude(typeof(FilterElementIdRuleModel))]
	[XmlInclude(typeof(FilterGlobalParameterAssociationRuleModel))]
	public abstract class FilterNumericValueRuleModel : FilterValueRuleModel, ISerializable {
		protected FilterNumericValueRuleModel() {
		}

		// how to evaluate the two values (greater, less, equal or a sub combination)
		public NumericEvaluator Evaluator { get; set; }

		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
			// set the class type value
			base.GetObjectData( info, context );

			// setting the enum
			info.AddValue( "Evaluator", Evaluator );
		}

		// The special constructor must be used by the formatter when deserializing
		protected FilterNumericValueRuleModel( SerializationInfo info, StreamingContext context ) : base( info, context ) {
			// The enum is read back as an Int32, so its underlying values must stay stable for
			// files saved earlier to load.
			Evaluator = (NumericEvaluator)info.GetInt32( "Evaluator" );
		}
	}


}
