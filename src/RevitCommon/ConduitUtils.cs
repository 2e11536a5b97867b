/*
 * Reads a conduit's diameter for a requested size type and changes its nominal diameter inside a
 * sub-transaction. The two getters differ only for Insulation: GetDiameter treats it as the
 * outside diameter, while GetDiameterForOpening treats it as the nominal diameter. Outside and
 * inside values come from built-in parameters, and nominal comes from Conduit.Diameter.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    [PublicAPI]
    public static class ConduitUtils
    {
        public static double GetDiameter(Conduit elem, SizeType st)
        {
            switch(st)
            {
                // Insulation shares the outside-diameter branch here.
                case SizeType.Insulation:
                case SizeType.Outside:
                    return GetOutsideDiameter(elem);

                case SizeType.Nominal:
                    return elem.Diameter;

                case SizeType.Inside:
                    return GetInsideDiameter(elem);

                default:
                    // Any SizeType value without a case lands here and throws.
                    throw new NotImplementedException();
            }
        }

        public static double GetDiameterForOpening(Conduit elem, SizeType st)
        {
            switch(st)
            {
                case SizeType.Outside:
                    return GetOutsideDiameter(elem);

                // Unlike GetDiameter, this method maps Insulation to the nominal diameter.
                case SizeType.Insulation:
                case SizeType.Nominal:
                    return elem.Diameter;

                case SizeType.Inside:
                    return GetInsideDiameter(elem);

                default:
                    throw new NotImplementedException();
            }
        }

        public static double GetOutsideDiameter(Conduit elem)
        {
            Parameter par = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM);
            return par.AsDouble();
        }

        public static double GetInsideDiameter(Conduit elem)
        {
            Parameter par = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_INNER_DIAM_PARAM);
            return par.AsDouble();
        }

        public static bool SetNominalDiameter(Conduit elem, double d)
        {
            // A value of zero or below, per GreaterThan with the Constants.Epsilon tolerance,
            // throws before the document is touched.
            if(!d.GreaterThan(0d, Constants.Epsilon))
            {
                throw new ArgumentOutOfRangeException(nameof(d));
            }

            Document doc = elem.Document;

            // Revit requires a SubTransaction to run inside a transaction that is already open on
            // the document.
            using(var t = new SubTransaction(doc))
            {
                try
                {
                    Parameter par = elem.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);

                    t.Start();

                    par.Set(d);

                    t.Commit();

                    return true;
                }
                catch
                {
                    t.RollBack();

                    return false;
                }
            }
        }
    }
}
