/*
 * Builds a cross-section for a straight MEP curve. The curve's section shape selects a round, oval
 * or rectangular section sized by the given SizeType. The section is then placed and oriented from
 * the curve's line. The two short overloads only fix the opening flag.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;

namespace RevitCommon {
  public static class MepCurveSectionUtils {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ISection GetSection(MEPCurve mepCurve, SizeType sizeType, bool isForOpening) {
      // A curve whose location is not a line is rejected, because the center and normal are both
      // taken from that line.
      if (mepCurve.IsLocationLine() == false) {
        throw new ArgumentException("构件不是常规直线类构件。");
      }

      var line = mepCurve.GetLine();
      var sectionShape = mepCurve.GetSectionShape();
      ISection section;

      switch (sectionShape) {
        case DuctShape.Round:
          // The opening flag only changes how the round diameter is read. Oval and rectangular
          // sizes do not use it.
          var d = isForOpening
            ? mepCurve.GetDiameterForOpening(sizeType)
            : mepCurve.GetDiameter(sizeType);
          
          section = new RoundSection(d);
          break;

        case DuctShape.Oval:
          var ow = mepCurve.GetWidth(sizeType);
          var oh = mepCurve.GetHeight(sizeType);
          section = new OvalSection(ow, oh);
          break;

        case DuctShape.Rectangular:
          var rw = mepCurve.GetWidth(sizeType);
          var rh = mepCurve.GetHeight(sizeType);
          section = new RectSection(rw, rh);
          break;

        default:
          throw new InvalidOperationException();
      }

      // Orientation is set after the switch so that every shape gets it the same way: top from the
      // curve, center at the line's Origin, and normal along the line direction.
      section.TopDirection = mepCurve.GetSelfDirection(RevitOrient.Top);
      section.Center = line.Origin;
      section.NormalDirection = line.Direction;

      return section;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ISection GetSection(MEPCurve mepCurve, SizeType sizeType) {
      return GetSection(mepCurve, sizeType, false);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ISection GetSectionForOpening(MEPCurve mepCurve, SizeType sizeType) {
      return GetSection(mepCurve, sizeType, true);
    }
  }
}
