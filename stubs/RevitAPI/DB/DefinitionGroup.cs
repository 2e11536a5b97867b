// Stand-in for the host's Autodesk.Revit.DB.DefinitionGroup (RevitAPI): a group of a shared parameter file.
namespace Autodesk.Revit.DB
{
    public class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file, this);
        }

        public string Name { get; }

        public Definitions Definitions { get; }
    }
}
