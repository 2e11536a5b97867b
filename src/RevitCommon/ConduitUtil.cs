/*
 * Reads a conduit's diameter of a chosen kind from its built-in parameters, and sets its nominal
 * diameter inside a sub-transaction that reports failure as false rather than as an exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using Common;

namespace RevitCommon
{
    public static class ConduitUtil
    {
        public static double GetDiameter(Conduit elem, SizeType st)
        {
            // Insulation falls through to the outer diameter, and Nominal reads the conduit's own
            // Diameter property. Any SizeType value not listed here throws
            // NotImplementedException.
            switch (st)
            {
                case SizeType.Insulation:
                case SizeType.Outside:
                    return GetOutsideDiameter(elem);
                case SizeType.Nominal:
                    return elem.Diameter;
                case SizeType.Inside:
                    return GetInsideDiameter(elem);
                default:
                    throw new NotImplementedException();
            }
        }

        internal static double GetOutsideDiameter(Conduit elem)
        {
            // The value comes back in Revit internal length units, as AsDouble returns it.
            using (var p = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM))
            {
                return p.AsDouble();
            }
        }

        internal static double GetInsideDiameter(Conduit elem)
        {
            using (var p = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_INNER_DIAM_PARAM))
            {
                return p.AsDouble();
            }
        }

        /// <summary>
        /// 修改公称𬭎
        /// </summary>
        public static bool SetNominalDiameter(Conduit elem, double d)
        {
            // Zero, negative and near-zero sizes throw before the document is touched.
            if (!d.GreaterThan(0, Constants.Epsilon))
            {
                throw new ArgumentOutOfRangeException(nameof(d));
            }
            // A SubTransaction needs a transaction already open on the document, so the caller
            // must have started one.
            using (SubTransaction st = new SubTransaction(elem.Document))
            {
                try
                {
                    using (var p = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM))
                    {
                        st.Start();
                        p.Set(d);
                        st.Commit();
                        return true;
                    }
                }
                catch
                {
                    // Any exception while writing the parameter undoes the change, and the caller
                    // sees only false.
                    st.RollBack();
                    return false;
                }
            }
        }
    }
}
