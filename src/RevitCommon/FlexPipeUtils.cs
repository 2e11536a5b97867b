/*
 * Reads and writes flexible-pipe sizes through Revit built-in parameters, and finds the insulation
 * element attached to a pipe. GetDiameter and GetDiameterForOpening choose a size by SizeType.
 * They build it from the parameter readers GetOutsideDiameter, GetInsideDiameter and
 * GetInsulationThickness, while the nominal size comes from the Diameter property. All values are
 * the internal-unit doubles returned by AsDouble. SetNominalDiameter changes the document, so it
 * must run inside an open transaction.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using Common;

namespace RevitCommon {
    public static class FlexPipeUtils {

        /// <summary>
        /// 获取管的保温对象
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <returns></returns>
        public static PipeInsulation GetInsulation(this FlexPipe flexPipe) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            var doc = flexPipe.Document;
            var ids = InsulationLiningBase.GetInsulationIds(doc, flexPipe.Id);
            // Only the first insulation id is used, and FirstOrDefault yields null when the pipe
            // has none, so an uninsulated pipe returns null here.
            var id = ids.FirstOrDefault();
            if(id == null)
                return null;

            // The as-cast also returns null if the found element is not a PipeInsulation.
            return doc.GetElement(id) as PipeInsulation;
        }

        /// <summary>
        /// 获取柔性管的公称直径、内直径、外直径或含保温层的外径。
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <param name="sizeType"></param>
        /// <returns></returns>
        public static double GetDiameter(FlexPipe flexPipe, SizeType sizeType) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            switch(sizeType) {
                case SizeType.Insulation:
                    // Insulation is added on both sides: an outside diameter of 0.1 with a
                    // thickness of 0.01 gives 0.1 + 0.02 = 0.12. An uninsulated pipe reads a
                    // thickness of 0 and yields the outside diameter.
                    return flexPipe.GetOutsideDiameter() + flexPipe.GetInsulationThickness() * 2;

                case SizeType.Outside:
                    return flexPipe.GetOutsideDiameter();

                case SizeType.Nominal:
                    return flexPipe.Diameter;

                case SizeType.Inside:
                    return flexPipe.GetInsideDiameter();

                default:
                    // Any SizeType value other than these four throws, in this method and in
                    // GetDiameterForOpening.
                    throw new NotImplementedException();
            }
        }

        public static double GetDiameterForOpening(FlexPipe flexPipe, SizeType sizeType) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            switch(sizeType) {
                case SizeType.Insulation:
                    // Unlike GetDiameter, the insulated opening size starts from the nominal
                    // Diameter, not the outside diameter: a nominal 0.1 with a thickness of 0.02
                    // gives 0.14.
                    return flexPipe.Diameter + flexPipe.GetInsulationThickness() * 2;

                case SizeType.Outside:
                    return flexPipe.GetOutsideDiameter();

                case SizeType.Nominal:
                    return flexPipe.Diameter;

                case SizeType.Inside:
                    return flexPipe.GetInsideDiameter();

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 获取柔性管的外径
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <returns></returns>
        static public double GetOutsideDiameter(this FlexPipe flexPipe) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            var pm = flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
            return pm.AsDouble();
        }
        /// <summary>
        /// 获取柔性管的内径
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <returns></returns>
        static public double GetInsideDiameter(this FlexPipe flexPipe) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            var pm = flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
            return pm.AsDouble();
        }

        /// <summary>
        /// 设置柔性管的公称直径
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <param name="diameter"></param>
        static public void SetNominalDiameter(this FlexPipe flexPipe, double diameter) {
            flexPipe.AssertNotNull(nameof(flexPipe));
            // The value is checked before the parameter is touched, so an invalid diameter leaves
            // the document unchanged.
            if(!diameter.IsPositive())
                throw ExceptionHelper.ArgumentOutOfRange(nameof(diameter), diameter);

            var pm = flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            // Setting a parameter modifies the Revit document and needs an active transaction
            // started by the caller.
            pm.Set(diameter);
        }

        /// <summary>
        /// 获取柔性管的保温层厚度，如果绝热层类型为空，则返回 <c> 0 </c>
        /// </summary>
        /// <param name="flexPipe"></param>
        /// <returns></returns>
        public static double GetInsulationThickness(this FlexPipe flexPipe) {
            flexPipe.AssertNotNull(nameof(flexPipe));

            var pm = flexPipe.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);
            // The null-conditional plus ?? turns a missing parameter into 0, so the insulated
            // sizes fall back to the bare pipe diameters.
            return pm?.AsDouble() ?? 0;
        }
    }

}
