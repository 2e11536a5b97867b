// Stand-in for the host's Autodesk.Revit.Creation.ItemFactoryBase (RevitAPI): creates elements in a document.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public abstract class ItemFactoryBase
    {
        internal ItemFactoryBase(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        /// <summary>The document the factory creates in.</summary>
        internal Autodesk.Revit.DB.Document Document { get; }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            return ModelCurve.Draw(Document, geometryCurve, sketchPlane);
        }

        public ModelCurveArray NewModelCurveArray(CurveArray geometryCurveArray, SketchPlane sketchPlane)
        {
            if (geometryCurveArray == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(geometryCurveArray));
            }

            var result = new ModelCurveArray();
            foreach (Curve curve in geometryCurveArray)
            {
                result.Append(ModelCurve.Draw(Document, curve, sketchPlane));
            }

            return result;
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            return DetailCurve.Draw(Document, view, geometryCurve);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            return FamilyInstance.Place(Document, location, symbol, null, null, structuralType);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return FamilyInstance.Place(Document, location, symbol, null, level, structuralType);
        }
    }
}
