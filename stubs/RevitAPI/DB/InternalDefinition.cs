// Stand-in for the host's Autodesk.Revit.DB.InternalDefinition (RevitAPI): a built-in parameter's definition.
namespace Autodesk.Revit.DB
{
    public class InternalDefinition : Definition
    {
        internal InternalDefinition(BuiltInParameter parameterId, ParameterType parameterType = ParameterType.Invalid)
            : base(parameterId.ToString(), parameterType)
        {
            BuiltInParameter = parameterId;
        }

        internal InternalDefinition(string name, ParameterType parameterType)
            : base(name, parameterType)
        {
            BuiltInParameter = BuiltInParameter.INVALID;
        }

        public BuiltInParameter BuiltInParameter { get; }

        public override bool Equals(object obj)
        {
            if (obj is InternalDefinition other)
            {
                return BuiltInParameter == BuiltInParameter.INVALID
                    ? other.BuiltInParameter == BuiltInParameter.INVALID && other.Name == Name
                    : other.BuiltInParameter == BuiltInParameter;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return BuiltInParameter == BuiltInParameter.INVALID ? (Name ?? string.Empty).GetHashCode() : (int)BuiltInParameter;
        }
    }
}
