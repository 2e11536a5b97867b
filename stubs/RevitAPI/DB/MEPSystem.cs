// Stand-in for the host's Autodesk.Revit.DB.MEPSystem (RevitAPI): a system element that MEP curves belong to;
// its type (GetTypeId) is the system type the curves were given.
namespace Autodesk.Revit.DB
{
    public class MEPSystem : Element
    {
        internal MEPSystem()
        {
        }

        /// <summary>The system of a system type in a document; made on first use (one system a system type).</summary>
        internal static MEPSystem Of(Document document, ElementId systemTypeId)
        {
            if (systemTypeId == null || systemTypeId == ElementId.InvalidElementId || !(document.GetElement(systemTypeId) is MEPSystemType type))
            {
                return null;
            }
            foreach (var e in document.Elements)
            {
                if (e is MEPSystem s && s.GetTypeId() == systemTypeId)
                {
                    return s;
                }
            }
            var system = new MEPSystem();
            system.ChangeTypeId(systemTypeId);
            system.Name = type.Name;
            document.AddElement(system);
            return system;
        }
    }
}
