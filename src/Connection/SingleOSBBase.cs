/*
 * Shared base for the single offset and saddle-bend operations on a straight MEP curve. The
 * constructor validates the curve, the start point, the side vector, the offset and the angle. It
 * then stores the element, its front direction, a bend vector derived from the side vector, the
 * offset distance and a folded angle, which subclasses read in Execute. RectifyOffsetElem moves a
 * parallel segment so that a shared end point lands on an offset point. The obsolete CreateElbow
 * joins two curves with an elbow fitting inside a sub-transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using Common;
using static Common.ExceptionHelper;
using static Common.ArgumentHelperExtensions;
using RevitCommon;
using static RevitCommon.ElementExt;

using InvalidOpException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Connection
{
    public abstract class SingleOSBBase
    {
        public MEPCurve MainElem { get; protected set; }

        public double CenterOffset { get; protected set; }

        public double AngleRad { get; protected set; }

        /// <summary>
        /// Sideways direction of the offset, produced from the caller's side vector by
        /// GetBendVector.
        /// </summary>
        protected XYZ BendVector { get; set; }

        /// <summary>
        /// Front direction of MainElem, read once in the constructor; offset points are measured
        /// along it.
        /// </summary>
        protected XYZ ElemSelfFront { get; set; }

        public abstract void Execute();

        public SingleOSBBase(MEPCurve elem, XYZ start, double sideOffset, double angle, XYZ sideVec)
        {
            // 检查参数正确性
            elem.AssertRegularMep();
            start.AssertNotNull(nameof(start));
            using (var elemLine = elem.GetLine())
            {
                // start must lie on the element's bounded centre line, not just on its extension.
                if (!elemLine.BoundContains(start, false))
                {
                    throw new PointNotInCurveExcepion();
                }
            }

            sideVec.AssertNotZeroVector(nameof(sideVec));

            this.MainElem = elem;
            this.ElemSelfFront = this.MainElem.GetSelfDirection(RevitOrient.Front);
            // A side vector along the curve's own front gives no sideways direction, so it is
            // rejected.
            if (sideVec.IsParallelTo(this.ElemSelfFront))
            {
                throw new ParallelException();
            }

            if (!sideOffset.IsPositive())
            {
                // Zero and negative offsets are rejected here, so the Math.Abs below leaves the
                // value unchanged.
                throw ArgumentOutOfRange(nameof(sideOffset), sideOffset);
            }

            // Only near-zero angles are rejected; multiples of π pass this check and ToAcute2
            // later turns them into π/2.
            if (angle.IsAlmostZero())
            {
                throw ArgumentOutOfRange(nameof(angle), angle);
            }

            this.BendVector = GetBendVector(sideVec);
            this.CenterOffset = Math.Abs(sideOffset);

            // The angle is folded into (0, π/2]; e.g. 2.5 rad becomes about 0.64 rad, and π
            // becomes π/2.
            this.AngleRad = AngleUtils.ToAcute2(angle);
        }

        protected XYZ GetBendVector(XYZ oriSideVec)
        {
            // Round and non-round curves use different helpers to turn the raw side vector into a
            // bend direction.
            if (this.MainElem.IsRound())
            {
                return this.MainElem.GetRoundSideVector(oriSideVec);
            }
            else
            {
                return this.MainElem.GetSideVector(oriSideVec);
            }
        }

        [Obsolete]
        protected static FamilyInstance CreateElbow(MEPCurve elem1, MEPCurve elem2, XYZ p)
        {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));

            // Both curves must have the same CLR type, so a duct paired with a pipe is refused.
            if (elem1.GetType() != elem2.GetType())
            {
                throw new InvalidOperationException($"管线图元CLR对象的类型不一致");
            }

            var elem1_line = elem1.GetLine();
            var elem2_line = elem2.GetLine();

            // p may lie on either centre line's extension, since the elbow sits where the two
            // lines meet.
            if (!elem1_line.UnboundContains(p) || !elem2_line.UnboundContains(p))
            {
                throw new InvalidOperationException("传入点不在管线的中心线（或延长线）上");
            }

            // Find connectors by input vector as the binding directions
            // The created element is returned for roll back tasks
            // Directions does not have any reference with the element itself
            // Use p as start point to get exact connector by unified orientation
            Connector connector1 = elem1.GetConnectorByVector(p - elem1.MiddlePoint());
            Connector connector2 = elem2.GetConnectorByVector(p - elem2.MiddlePoint());

            // using subtrans to indicate changes are controlled in place
            using (var subTrans = new SubTransaction(elem1.Document))
            {
                subTrans.Start();
                try
                {
                    FamilyInstance fitting = elem1.Document.Create.NewElbowFitting(connector1, connector2);

                    // copy fitting insulation
                    fitting.CopyInsulation(elem1);
                    // Insulation is copied for every curve type, lining only when elem1 is a duct
                    // or a pipe.
                    if (elem1 is Duct || elem1 is Pipe)
                    {
                        fitting.CopyLining(elem1);
                    }

                    // Regeneration runs before Commit, so the new fitting's geometry is updated
                    // inside the sub-transaction.
                    elem1.Document.Regenerate();

                    subTrans.Commit();
                    return fitting;
                }
                catch (InvalidOpException ex) when (ex.Message.Contains("Fitting cannot be") || ex.Message.Contains("failed to insert"))
                {
                    // Only Revit InvalidOperationExceptions whose message contains one of the two
                    // phrases are wrapped; all other exceptions propagate unchanged.
                    throw new FailedInsertMepFittingException(ex);
                }
            }
        }

        /// <summary>
        /// 延长或缩短管线elem，使之对齐refElem
        /// 如果和refElem无法对齐，则手动移动图元
        /// </summary>
        /// <param name="elem">作为对象的管件</param>
        /// <param name="refElem">参考管件</param>
        /// <param name="start">参考共有起始点</param>
        /// <param name="startOffset">作为对象的管段的应移动到的点</param>
        /// <returns>对象管件</returns>
        protected static MEPCurve RectifyOffsetElem(MEPCurve elem, MEPCurve refElem, XYZ start, XYZ startOffset)
        {
            // 参数检查
            if (!elem.IsCenterParallelTo(refElem))
            {
                // Both curves need parallel centre lines, and start must be an end point of both.
                throw new InvalidOperationException("Not parallel.");
            }

            var doc = refElem.Document;
            using (var refLine = refElem.GetLine())
            {
                using (var elemLine = elem.GetLine())
                {
                    if (!elemLine.IsEndPoint(start) || !refLine.IsEndPoint(start))
                    {
                        throw new InvalidOperationException("start is not end point.");
                    }

                    // 判断平移后的图元是否依然在参照图元的范围内
                    var refStPoint = refLine.UnboundProject(startOffset);
                    // refStPoint is startOffset projected onto the reference line, so disp is the
                    // part of the shift perpendicular to that line; e.g. with start at the origin
                    // on a line along X and startOffset (3,2,0), refStPoint is (3,0,0) and disp is
                    // (0,2,0).
                    var disp = startOffset - refStPoint;

                    // When refStPoint falls outside elem, elem is moved without shrinking so that
                    // start lands on startOffset.
                    if (elemLine.BoundContains(refStPoint))
                    {
                        // 缩短refStPoint点到start段，这保证了到start点没有会被一次Regeration激活的连接点
                        elem.Shrink(refStPoint - start);
                        // 移动图元
                        ElementTransformUtils.MoveElement(doc, elem.Id, disp);
                        // Regenerating after the move lets later geometry queries on elem see its
                        // new position.
                        doc.Regenerate();
                    }
                    else
                    {
                        // 无法对齐时手动移动图元
                        ElementTransformUtils.MoveElement(doc, elem.Id, startOffset - start);
                        doc.Regenerate();
                    }

                    // The same element instance is returned after being edited in place.
                    return elem;
                }
            }
        }
    }
}
