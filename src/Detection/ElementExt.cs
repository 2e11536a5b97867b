/*
 * Builds collision shapes (colliders) for MEP elements and classifies elements for opening
 * detection. The main GetCollider checks the element's runtime type: a duct by its section shape,
 * then a pipe, a cable tray or a conduit. It sizes the shape from outside, nominal or insulation
 * dimensions, widened by the expansion on every side. Duct and pipe insulation elements are
 * replaced by their host and rebuilt with insulation sizes. The shorter GetCollider overloads fill
 * in a zero expansion or turn insulation off and pass through to it, while GetRegularCollider,
 * GetSolidsCollider and GetLineCollider build a rectangular box, a solids shape or a centre-line
 * shape instead.
 */
namespace Detection
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using Common;
    using RevitCommon;

    public static class ElementExt
    {
        /// <summary>
        /// 是否是孔洞宿主（如墙、板等）
        /// </summary>
        public static bool IsOpeningHost(Element elem)
        {
            return OpeningUtil.IsHost(elem);
        }

        /// <summary>
        /// 是否是开孔的管线
        /// </summary>
        public static bool IsOpeningPipe(Element elem)
        {
            return OpeningUtil.IsPipe(elem);
        }

        /// <summary>
        /// 是否是孔洞元素（宿主或管线）
        /// </summary>
        public static bool IsOpeningElement(Element elem)
        {
            // True when either test holds; the host test runs first, so the pipe test is reached
            // only for non-hosts.
            return elem.IsOpeningHost() || elem.IsOpeningPipe();
        }

        public static ICollider GetCollider(Element elem)
        {
            return elem.GetCollider(0);
        }

        public static ICollider GetCollider(Element elem, bool insulation)
        {
            return elem.GetCollider(0, insulation);
        }

        public static ICollider GetCollider(Element elem, double expand)
        {
            return elem.GetCollider(expand, false);
        }

        public static ICollider GetCollider(Element elem, double expand, bool insulation)
        {
            // Stays null for element types not handled below and for duct shapes other than the
            // three listed, so callers must handle a null result.
            ICollider collider = null;

            var duct = elem as Duct;
            if (duct != null)
            {
                var shape = duct.GetSectionShape();
                var line = duct.GetLine();
                switch (shape)
                {
                    case DuctShape.Rectangular:
                        var width = duct.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                        // The expansion is added on both sides of the section, so a duct 0.5 wide
                        // with expand 0.1 becomes 0.7 wide; height grows the same way.
                        width += expand * 2;
                        var height = duct.GetHeight(
                            insulation ? SizeType.Insulation : SizeType.Outside);
                        height += expand * 2;
                        // The duct's own right direction orients the rectangular section about the
                        // centre line.
                        var sectionDir = duct.GetSelfDirection(RevitOrient.Right);
                        collider = new RectObbCollider(line, width, height, sectionDir);
                        break;
                    case DuctShape.Round:
                        var dia = duct.GetDiameter(
                            insulation ? SizeType.Insulation : SizeType.Outside);
                        dia += expand * 2;
                        collider = new RoundObbCollider(line, dia);
                        break;
                    case DuctShape.Oval:
                        width = duct.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                        width += expand * 2;
                        height = duct.GetHeight(insulation ? SizeType.Insulation : SizeType.Outside);
                        height += expand * 2;
                        sectionDir = duct.GetSelfDirection(RevitOrient.Right);
                        collider = new OvalObbCollider(line, width, height, sectionDir);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                var pipe = elem as Pipe;
                if (pipe != null)
                {
                    var line = pipe.GetLine();
                    // Without insulation, pipes are sized by nominal diameter rather than the
                    // outside size used for ducts and cable trays; conduits below do the same.
                    var dia = pipe.GetDiameter(insulation ? SizeType.Insulation : SizeType.Nominal);
                    dia += expand * 2;
                    collider = new RoundObbCollider(line, dia);
                }
                else
                {
                    var cableTray = elem as CableTray;
                    if (cableTray != null)
                    {
                        var line = cableTray.GetLine();
                        var width = cableTray.GetWidth(insulation ? SizeType.Insulation : SizeType.Outside);
                        width += expand * 2;
                        var height = cableTray.GetHeight(
                            insulation ? SizeType.Insulation : SizeType.Outside);
                        height += expand * 2;
                        var sectionDir = cableTray.GetSelfDirection(RevitOrient.Right);
                        collider = new RectObbCollider(line, width, height, sectionDir);
                    }
                    else
                    {
                        var conduit = elem as Conduit;
                        if (conduit != null)
                        {
                            var line = conduit.GetLine();
                            var dia = conduit.GetDiameter(insulation ? SizeType.Insulation : SizeType.Nominal);
                            dia += expand * 2;
                            collider = new RoundObbCollider(line, dia);
                        }
                        else
                        {
                            var ductInsulation = elem as DuctInsulation;
                            if (ductInsulation != null)
                            {
                                // The insulation element is replaced by its host, rebuilt with
                                // insulation sizes; returning here skips the Expand and Insulation
                                // settings below, because the recursive call already applies them
                                // to the host's collider.
                                var host = ductInsulation.Document.GetElement(ductInsulation.HostElementId);
                                return host.GetCollider(expand, true);
                            }

                            var pipeInsulation = elem as PipeInsulation;
                            if (pipeInsulation != null)
                            {
                                var host = pipeInsulation.Document.GetElement(pipeInsulation.HostElementId);
                                return host.GetCollider(expand, true);
                            }
                        }
                    }
                }
            }

            if (collider != null)
            {
                collider.Expand = expand;
                // The collider is flagged as insulated only if the element really has insulation,
                // even though the size queries above used SizeType.Insulation whenever insulation
                // was requested.
                collider.Insulation = insulation && elem.GetInsulation() != null;
            }

            return collider;
        }

        /// <summary>
        /// Regular MEP curves always get a rectangular box, whatever their real section, built from
        /// the section's regular width and height grown by twice the expansion. The section's X
        /// axis is derived from the line direction rather than the element's own orientation.
        /// Insulation elements defer to their host with insulation sizes, and anything else gives
        /// null.
        /// </summary>
        public static ICollider GetRegularCollider(Element elem, double expand, bool insulation)
        {
            if (elem.IsRegularMep())
            {
                var mepCurve = elem as MEPCurve;
                var funcSection = mepCurve.GetSection(insulation ? SizeType.Insulation : SizeType.Nominal);
                var width = funcSection.GetRegularWidth();
                width += expand * 2;
                var height = funcSection.GetRegularHeight();
                height += expand * 2;
                var line = mepCurve.GetLine();
                var sectionDir = line.Direction.GetSectionBasisX();
                return new RectObbCollider(line, width, height, sectionDir);
            }

            var ductInsulation = elem as DuctInsulation;
            if (ductInsulation != null)
            {
                var host = ductInsulation.Document.GetElement(ductInsulation.HostElementId);
                return host.GetRegularCollider(expand, true);
            }

            var pipeInsulation = elem as PipeInsulation;
            if (pipeInsulation != null)
            {
                var host = pipeInsulation.Document.GetElement(pipeInsulation.HostElementId);
                return host.GetRegularCollider(expand, true);
            }

            return null;
        }

        public static ICollider GetSolidsCollider(this Element elem)
        {
            var solids = elem.GetSolids();
            // Null when the element has no solids, so no collider wraps empty geometry.
            if (solids == null || solids.IsEmpty())
            {
                return null;
            }

            return new SolidsCollider(solids);
        }

        public static ICollider GetLineCollider(Element elem)
        {
            // Only elements that pass the opening-pipe test and have a centre line get a line
            // collider; everything else gives null.
            if (!elem.IsOpeningPipe())
            {
                return null;
            }

            var line = elem.GetLine();
            if (line == null)
            {
                return null;
            }

            return new LineCollider(line);
        }
    }
}
