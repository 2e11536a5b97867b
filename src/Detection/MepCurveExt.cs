/*
 * Classifies a Revit element into an OpeningSpecies by its runtime type. Ducts are split into
 * round or rectangular, while pipes, cable trays and conduits map directly. Family instances are
 * mapped through the category-based pipe type from OpeningConfig. Anything else, including null,
 * falls through to None.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using RevitCommon;

namespace Detection
{
    public static class MepCurveExt
    {
        #region Public methods

        /// <summary>
        /// 判断元素是机电哪类构件
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static OpeningSpecies GetOpeningSpecies(this Element elem)
        {
            switch (elem)
            {
                case Duct duct:
                    {
                        if (duct.IsRound())
                        {
                            return OpeningSpecies.RoundDuct;
                        }

                        return OpeningSpecies.RectDuct;
                    }
                case Pipe _:
                    {
                        return OpeningSpecies.Pipe;
                    }
                case CableTray _:
                    {
                        return OpeningSpecies.CableTray;
                    }
                case Conduit _:
                    {
                        return OpeningSpecies.Conduit;
                    }
                // No round check is made for family instances, so the Duct pipe type becomes
                // RectDuct. Any other pipe type breaks out of the switch and returns None.
                case FamilyInstance fi:
                    {
                        var fiCatgory = fi.GetBuiltInCategory();
                        var type = OpeningConfig.GetOpeningPipeType(fiCatgory);
                        switch (type)
                        {
                            case OpeningPipeType.Pipe: return OpeningSpecies.Pipe;
                            case OpeningPipeType.Conduit: return OpeningSpecies.Conduit;
                            case OpeningPipeType.CableTray: return OpeningSpecies.CableTray;
                            case OpeningPipeType.Duct: return OpeningSpecies.RectDuct;
                        }
                        break;
                    }
            }

            // Reached by null, by unmatched element types, and by family instances whose category
            // maps to none of the four pipe types.
            return OpeningSpecies.None;
        }

        #endregion
    }
}
