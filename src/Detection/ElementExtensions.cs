/*
 * Builds collision shapes for Revit elements used by detection, and tests through OpeningUtil
 * whether an element takes part in openings. The GetCollider overloads all funnel into the
 * (expand, insulation) form. That form reads an element's section sizes, grows each by expand on
 * both sides, and wraps them in a rectangular, round or oval box collider along the element's
 * line. Insulation elements are resolved to their host and rebuilt with insulation sizes.
 * GetRegularCollider gives a rectangular box for regular MEP curves, GetSolidCollider wraps the
 * union solid, and GetLineCollider gives the line of opening pipes; each stores the element wrap
 * on the collider.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common.Collections;
using RevitCommon;

namespace Detection
{
    public static class ElementExtensions
    {
        /// <summary>
        /// 判断元素是否是开洞主体
        /// </summary>
        public static bool IsOpeningHost(this Element elem)
        {
            return OpeningUtil.IsHost(elem);
        }

        /// <summary>
        /// 判断元素是否是管道类型开洞构件
        /// </summary>
        public static bool IsOpeningPipe(this Element elem)
        {
            return OpeningUtil.IsPipe(elem);
        }

        /// <summary>
        /// 判断元素是否是开洞构件
        /// </summary>
        public static bool IsOpeningElement(this Element elem)
        {
            // Hosts are checked first; an element counts as an opening element if either test
            // passes.
            return IsOpeningHost(elem) || IsOpeningPipe(elem);
        }

        public static ICollider GetCollider(this Element elem)
        {
            // This means no growth and no insulation sizes, since it reaches the (expand,
            // insulation) form with insulation false.
            return elem.GetCollider(expand: 0);
        }

        public static ICollider GetCollider(this Element elem, bool insulation)
        {
            return elem.GetCollider(expand: 0, insulation: insulation);
        }

        public static ICollider GetCollider(this Element elem, double expand)
        {
            return elem.GetCollider(expand, false);
        } 
        
        /// <summary>
        /// expand is a margin added to each side, so a duct 0.5 wide with expand 0.1 gives a
        /// collider 0.7 wide; height and diameter grow the same way.
        /// </summary>
        public static ICollider GetCollider(this Element elem, double expand, bool insulation)
        {
            ICollider result = null;
            switch (elem)
            {
                case Duct duct:
                {
                    DuctShape ductShape = duct.GetSectionShape();
                    Line line = duct.GetLine();

                    switch (ductShape)
                    {
                        case DuctShape.Rectangular:
                            // With insulation the size includes the insulation layer; otherwise
                            // the outside size of the duct is used.
                            double width = duct.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                            width += expand * 2;
                            double height = duct.GetHeight(insulation ? SizeType.Insulation : SizeType.Outside);
                            height += expand * 2;
                            // The duct's right direction orients the width of the box across the
                            // section.
                            XYZ selfDir = duct.GetSelfDirection(RevitOrient.Right);
                            result = new RectObbCollider(line, width, height, selfDir);
                            break;
                        case DuctShape.Round:
                            double diameter = duct.GetDiameter(insulation ? SizeType.Insulation : SizeType.Outside);
                            diameter += expand * 2;
                            result = new RoundObbCollider(line, diameter);
                            break;
                        case DuctShape.Oval:
                            width = duct.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                            width += expand * 2;
                            height = duct.GetHeight(insulation ? SizeType.Insulation : SizeType.Outside);
                            height += expand * 2;
                            selfDir = duct.GetSelfDirection(RevitOrient.Right);
                            result = new OvalObbCollider(line, width, height, selfDir);
                            break;
                    }
                    break;
                }

                case Pipe pipe:
                {
                    Line line = pipe.GetLine();
                    // When insulation is off, pipes and conduits use the inside diameter, not the
                    // outside one.
                    double diameter = pipe.GetDiameter(insulation ? SizeType.Insulation : SizeType.Inside);
                    diameter += expand * 2;
                    result = new RoundObbCollider(line, diameter);
                    break;
                }

                case CableTray cableTray:
                {
                    Line line = cableTray.GetLine();
                    double width = cableTray.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                    width += expand * 2;
                    double height = cableTray.GetHeight(insulation ? SizeType.Insulation : SizeType.Outside);
                    height += expand * 2;
                    XYZ selfDir = cableTray.GetSelfDirection(RevitOrient.Right);
                    result = new RectObbCollider(line, width, height, selfDir);
                    break;
                }

                case Conduit conduit:
                {
                    Line line = conduit.GetLine();
                    double diameter = conduit.GetDiameter(insulation ? SizeType.Insulation : SizeType.Inside);
                    diameter += expand * 2;
                    result = new RoundObbCollider(line, diameter);
                    break;
                }

                case DuctInsulation ductInsulation:
                {
                    // Insulation returns the host's collider at once, rebuilt with insulation
                    // sizes, so the shared setup below is applied to the host and not to the
                    // insulation element.
                    Element hostElem = ductInsulation.Document.GetElement(ductInsulation.HostElementId);
                    return hostElem.GetCollider(expand, insulation: true);
                }
                case PipeInsulation pipeInsulation:
                {
                    Element hostElem = pipeInsulation.Document.GetElement(pipeInsulation.HostElementId);
                    return hostElem.GetCollider(expand, insulation: true);
                }
            }

            // A null result, from an unmatched element or duct shape, is returned as is, with no
            // properties set.
            if (result != null)
            {
                result.Expand = expand;
                // The flag is true only when insulation sizes were asked for and the element
                // actually has insulation; asking for them on a bare pipe gives false.
                result.Insulation = insulation && elem.GetInsulation() != null;
                result.ElemWrap = (ElemWrap)elem;
            }

            return result;
        }

        public static ICollider GetRegularCollider(this Element elem, double expand, bool insulation)
        {
            // For a regular MEP curve the section's regular width and height are used. The box is
            // oriented by a basis derived from the line direction, not by the element's own right
            // direction.
            if (elem.IsRegularMep())
            {
                var mepCurve = elem as MEPCurve;
                ISection section = mepCurve.GetSection(insulation ? SizeType.Insulation : SizeType.Inside);

                double width = section.GetRegularWidth();
                width += expand * 2;
                double height = section.GetRegularHeight();
                height += expand * 2;

                Line line = mepCurve.GetLine();
                var basisX = line.Direction.GetSectionBasisX();
                // Only ElemWrap is set here; Expand and Insulation keep whatever values the
                // collider starts with.
                return new RectObbCollider(line, width, height, basisX) {ElemWrap = (ElemWrap)elem};
            }

            switch (elem)
            {
                case DuctInsulation ductInsulation:
                {
                    Element hostElem = ductInsulation.Document.GetElement(ductInsulation.HostElementId);
                    // Insulation is resolved through its host and rebuilt with insulation sizes.
                    return hostElem.GetRegularCollider(expand, insulation: true);
                }
                case PipeInsulation pipeInsulation:
                {
                    Element hostElem = pipeInsulation.Document.GetElement(pipeInsulation.HostElementId);
                    return hostElem.GetRegularCollider(expand, insulation: true);
                }
            }

            // Any other element gives null.
            return null;
        }

        public static SolidCollider GetSolidCollider(this Element elem)
        {
            Solid solid = elem.GetUnionSolid();

            // An invalid union solid gives null instead of a collider.
            if (!solid.IsValid())
            {
                return null;
            }

            var solidCollider = new SolidCollider(solid);
            solidCollider.ElemWrap = (ElemWrap)elem;

            return solidCollider;
        }

        public static LineCollider GetLineCollider(this Element elem)
        {
            // Only opening pipes that have a line get a line collider; all other elements give
            // null.
            if (!elem.IsOpeningPipe())
            {
                return null;
            }

            Line line = elem.GetLine();
            if (line == null) return null;

            var lineCollider = new LineCollider(line);
            lineCollider.ElemWrap = (ElemWrap)elem;

            return lineCollider;
        }
    }
}
