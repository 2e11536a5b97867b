/*
 * Base class for the two-curve tap connections. It holds the main and branch ids and the branch
 * connection direction that the derived classes read, and it provides Test90TapSize. That helper
 * finds how much of the branch a perpendicular takeoff takes up. It places a takeoff on copies of
 * the two curves laid along the X and Y axes, inside a SubTransaction that is always rolled back,
 * so the document is left as it was. If placing the takeoff throws, it falls back to a size worked
 * out from the two cross-sections.
 */
namespace Connection
{
    using System;
    using Autodesk.Revit.DB;
    using JetBrains.Annotations;
    using RevitCommon;

    /// <summary>TapTwo的基类</summary>
    public abstract class TapTwoBase : ConnectionBase
    {
        /// <summary>获取或受保护的集合设置 主管的 <see cref="T:Autodesk.Revit.DB.ElementId"/></summary>
        public ElementId MasterId { get; protected set; }

        /// <summary>获取或受保护的集合设置 支管的 <see cref="T:Autodesk.Revit.DB.ElementId"/></summary>
        public ElementId SlaveId { get; protected set; }

        /// <summary>获取或受保护的集合设置 支管连接面的朝向</summary>
        public XYZ SlaveConnZ { get; protected set; }

        /// <summary>测试当前<see cref="TapTilt"/>接头所需要尺寸</summary>
        /// <remarks>
        /// 模型被删除，不影响
        /// </remarks>
        /// <param name="masElem"></param>
        /// <param name="slaElem"></param>
        /// <param name="proj"></param>
        /// <returns>接头所需要的大小</returns>
        protected static double Test90TapSize([NotNull] MEPCurve masElem, [NotNull] MEPCurve slaElem, XYZ proj)
        {
            // All assertions run before any edit, so a pair that is not a valid, distinct,
            // unpinned, orthogonal pair from the same document fails before a SubTransaction is
            // opened.
            var masSlaArr = new[] { masElem, slaElem };
            masSlaArr.AssertRegularMeps();
            masSlaArr.AssertSameDocument();
            masSlaArr.AssertDifferentElement();
            masSlaArr.AssertConsitentType();
            masSlaArr.AssertUnpinned();
            masElem.AssertOrthogonal(slaElem);

            // Only ducts and pipes are measured. Parallel pairs and other curve types end in
            // InvalidOperationException.
            if (masElem is Autodesk.Revit.DB.Mechanical.Duct || masElem is Autodesk.Revit.DB.Plumbing.Pipe)
            {
                if (!masElem.IsCenterParallelTo(slaElem))
                {
                    proj.AssertNotZeroVector(nameof(proj));
                    var dx = 0d;

                    using (var trans = new SubTransaction(masElem.Document))
                    {
                        trans.Start();
                        var doc = masElem.Document;

                        try
                        {
                            // 放置主线
                            var unVert = Line.CreateBound(
                                XYZ.Zero - ((XYZ.BasisX * ConnectionBase.LONG_LENGTH) / 2),
                                XYZ.Zero + (XYZ.BasisX * ConnectionBase.LONG_LENGTH));
                            // The main copy runs along X from -LONG_LENGTH/2 to +LONG_LENGTH, and
                            // the branch copy runs along Y from the origin. This puts the branch's
                            // -Y end on the main's centreline, with length to spare on both sides.
                            var unLhorz = Line.CreateBound(XYZ.Zero, XYZ.BasisY * ConnectionBase.LONG_LENGTH);
                            var mas = masElem.CopyMepCurve(unVert);
                            var sla = slaElem.CopyMepCurve(unLhorz);
                            var merSlaBot2 = sla.GetConnectorByVector(-XYZ.BasisY, ConnectorType.End);

                            // 求得支线中心到主线上点的距离
                            doc.Create.NewTakeoffFitting(merSlaBot2, mas);
                            // Regeneration updates the connector geometry, so the distance read
                            // next belongs to the branch end after the takeoff has been placed;
                            // that distance is returned as the size.
                            doc.Regenerate();
                            dx = merSlaBot2.Origin.DistanceTo(mas.GetLine());
                        }
                        catch (Exception)
                        {
                            // If the takeoff cannot be placed, the size is estimated from the
                            // cross-sections instead: half the main's section measured along
                            // inMas, plus the branch's full section measured along inSla.
                            var perpendicular = masElem.GetDirectionVector().CrossProduct(slaElem.GetDirectionVector()).Normalize();
                            var inMas = perpendicular.CrossProduct(masElem.GetDirectionVector());
                            var inSla = perpendicular.CrossProduct(slaElem.GetDirectionVector());
                            var masSectionA = masElem.GetSectionSize(perpendicular, inMas, SizeType.Outside);
                            var masSectionB = slaElem.GetSectionSize(perpendicular, inSla, SizeType.Outside);

                            // For example, 0.8 measured on the main and 0.5 on the branch give dx
                            // = 0.4 + 0.5 = 0.9.
                            dx = (masSectionA.First.Second / 2d) + masSectionB.First.Second;
                        }
                        finally
                        {
                            // Rolled back in both outcomes, so the copies and any takeoff never
                            // remain in the document; only dx survives.
                            trans.RollBack();
                        }
                    }

                    return dx;
                }
                else { throw new InvalidOperationException("接头连接不支持平行的管线"); }
            }
            else { throw new InvalidOperationException("接头连接只支持风管和管道"); }
        }
    }
}
