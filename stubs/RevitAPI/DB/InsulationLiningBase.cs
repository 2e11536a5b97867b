// Stand-in for the host's Autodesk.Revit.DB.InsulationLiningBase (RevitAPI): the insulation or lining of a
// pipe, duct or fitting; it lies along its host and has a thickness.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class InsulationLiningBase : MEPCurve
    {
        private double thickness;

        internal InsulationLiningBase()
        {
        }

        public ElementId HostElementId { get; private set; } = ElementId.InvalidElementId;

        public double Thickness
        {
            get => thickness;
            set
            {
                if (!IsValidThickness(value))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(value));
                }
                var old = thickness;
                RecordUndo(this, () => thickness = old);
                thickness = value;
                Touch();
            }
        }

        // Lies where its host lies.
        public override Location Location => Document?.GetElement(HostElementId)?.Location;

        internal virtual bool IsLining => false;

        // Moves only with its host.
        internal override void ApplyTransform(Transform transform)
        {
        }

        public static bool IsValidThickness(double thickness) => thickness > 0 && thickness < 1000;

        public static ICollection<ElementId> GetInsulationIds(Document document, ElementId hostElementId) => GetIds(document, hostElementId, false);

        public static ICollection<ElementId> GetLiningIds(Document document, ElementId hostElementId) => GetIds(document, hostElementId, true);

        private static ICollection<ElementId> GetIds(Document document, ElementId hostElementId, bool lining) =>
            document.Elements.OfType<InsulationLiningBase>().Where(e => e.IsLining == lining && e.HostElementId == hostElementId).Select(e => e.Id).ToList();

        /// <summary>Hosts a new insulation or lining on an element and adds it to the document.</summary>
        internal static T Create<T>(T item, Document document, ElementId hostId, ElementId typeId, double thickness, BuiltInCategory category)
            where T : InsulationLiningBase
        {
            var host = document.GetElement(hostId);
            if (host == null || !(host is MEPCurve || host is FamilyInstance) || host is InsulationLiningBase)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element cannot host insulation or lining.");
            }
            if (!IsValidThickness(thickness))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(thickness));
            }
            item.HostElementId = hostId;
            item.thickness = thickness;
            item.ChangeTypeId(typeId);
            document.AddElement(item);
            item.Category = document.GetCategory(category);
            item.LevelId = host.LevelId;
            AddHostParameters(host);
            return item;
        }

        /// <summary>The parameters by which a host tells of its insulation and lining.</summary>
        internal static void AddHostParameters(Element host)
        {
            if (host.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS) != null)
            {
                return;
            }
            InsulationLiningBase First(bool lining) =>
                host.Document?.Elements.OfType<InsulationLiningBase>().FirstOrDefault(e => e.IsLining == lining && e.HostElementId == host.Id);
            host.AddParameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, StorageType.Double, () => First(false)?.Thickness, null);
            host.AddParameter(BuiltInParameter.RBS_REFERENCE_LINING_THICKNESS, StorageType.Double, () => First(true)?.Thickness, null);
            host.AddParameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE, StorageType.String, () => TypeName(First(false)), null);
            host.AddParameter(BuiltInParameter.RBS_INSTANCE_INSULATION_TYPE, StorageType.String, () => TypeName(First(false)), null);
            host.AddParameter(BuiltInParameter.RBS_CURVE_INSULATION_THICKNESS_PARAM, StorageType.Double, () => First(false)?.Thickness, null);
        }

        private static string TypeName(Element e) => e == null ? null : e.Document.GetElement(e.GetTypeId())?.Name;
    }
}
