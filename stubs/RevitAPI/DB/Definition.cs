// Stand-in for the host's Autodesk.Revit.DB.Definition (RevitAPI): the name and kind of a parameter.
namespace Autodesk.Revit.DB
{
    public abstract class Definition : APIObject
    {
        internal Definition(string name, ParameterType parameterType)
        {
            Name = name;
            ParameterType = parameterType;
        }

        public string Name { get; internal set; }

        public ParameterType ParameterType { get; }
    }
}
