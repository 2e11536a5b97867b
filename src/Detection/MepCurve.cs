/*
 * Maps MEP curve elements to the opening pipe categories and lookup table types used by detection,
 * by testing the element's runtime Revit type; GetTableType builds on GetOpeningPipeType.
 */
namespace Detection
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using RevitCommon;

    public static class MepCurve
    {
        /// <summary>
        /// Ducts of every section map to Duct; GetOpeningSpecies tells round ducts apart.
        /// </summary>
        public static OpeningPipeType GetOpeningPipeType(this MEPCurve elem)
        {
            // Checked in order; a curve that is none of the four types maps to None.
            if (elem is Duct)
            {
                return OpeningPipeType.Duct;
            }

            if (elem is Pipe)
            {
                return OpeningPipeType.Pipe;
            }

            if (elem is CableTray)
            {
                return OpeningPipeType.CableTray;
            }
            
            if (elem is Conduit)
            {
                return OpeningPipeType.Conduit;
            }

            return OpeningPipeType.None;
        }

        public static LookupTableType GetTableType(this MEPCurve elem, bool isCasing)
        {
            // Only pipes and conduits have lookup tables, and only when isCasing is set; ducts,
            // cable trays and all other curves always get None.
            switch (elem.GetOpeningPipeType())
            {
                case OpeningPipeType.Pipe:
                    return isCasing ? LookupTableType.Pipe : LookupTableType.None;

                case OpeningPipeType.Conduit:
                    return isCasing ? LookupTableType.Conduit : LookupTableType.None;

                default:
                    return LookupTableType.None;
            }
        }
    }
}
