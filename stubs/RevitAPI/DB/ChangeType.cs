// Stand-in for the host's Autodesk.Revit.DB.ChangeType (RevitAPI): the kind of change that triggers an updater.
namespace Autodesk.Revit.DB
{
    public class ChangeType
    {
        internal enum Kind
        {
            Any,
            ElementAddition,
            ElementDeletion,
        }

        internal ChangeType(Kind kind)
        {
            ChangeKind = kind;
        }

        internal Kind ChangeKind { get; }
    }
}
