/*
 * Rotates an MEP accessory family instance about the axis of one of its end connectors, so that
 * the connector's BasisY reaches a target angle measured from a reference direction. The
 * constructor checks the connector and keeps the owner's id and the connector's origin and BasisZ.
 * With these, Execute can find the instance and the matching connector again if the cached objects
 * are no longer valid, and then rotates it inside a SubTransaction. GetRotateAxis chooses the
 * rotation axis and the reference ("cardan") axes from how the connector's Z lines up with the
 * world axes. CalcAngle measures the current angle using those same axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MepAdjustment {
    /// <summary>
    /// 支架旋转的实现
    /// </summary>
    public sealed class AccessoryRotation {
        readonly Document m_doc;
        /// <summary>
        /// 旋转的是族实体
        /// </summary>
        public FamilyInstance AccessoryElem { get; private set; }
        /// <summary>
        /// Only the id is kept so that Execute can look the instance up again once the cached
        /// FamilyInstance is no longer valid.
        /// </summary>
        readonly ElementId m_AccessoryElemId;
        /// <summary>
        /// 调整的连接件
        /// </summary>
        public Connector RotateConnector { get; private set; }
        /// <summary>
        /// 链接件的原点
        /// </summary>
        readonly XYZ m_connOrigin;
        /// <summary>
        /// 链接件所有在的坐标系的Z轴
        /// </summary>
        readonly XYZ m_connBasisZ;
        /// <summary>
        /// 目标旋转角度(顺时针)
        /// </summary>
        public double TargetAngle { get; set; }
        /// <summary>
        /// 是否是顺时针调整
        /// </summary>
        public bool IfClockwise { get; set; }

        /// <summary>
        /// 配件旋转的构造函数
        /// </summary>
        /// <param name="conn">需要调整的元件连接件</param>
        /// <param name="targetAngle">调整后的角度, 是相对于初始状态的相差角度</param>
        public AccessoryRotation(Connector conn, double targetAngle, bool ifClockwise = false) {
            conn.AssertValidConnector("conn");
            conn.Owner.AssertNotNull("Owner");
            if (!conn.Owner.IsMepAccessory()) {
                // Any owner that IsMepAccessory rejects throws here, so only accessories are ever
                // rotated.
                throw ExceptionHelper.ArgumentOutOfRange("BuildInCategory", conn.Owner.GetBuiltInCategory().ToString());
            }
            TargetAngle = AngleUtils.ToCircular1(targetAngle);
            m_doc = conn.Owner.Document;
            m_AccessoryElemId = conn.Owner.Id;
            AccessoryElem = GetAccessoryFromConnElem(m_doc, m_AccessoryElemId);
            // Origin and BasisZ are copied now so the connector can be matched again by geometry
            // after the document changes.
            m_connOrigin = conn.Origin;
            m_connBasisZ = conn.BasisZ();
            // The connector is read back from the fetched instance rather than using conn.
            // GetConnFromFiByXyz throws when nothing matches, so the value here is never null.
            RotateConnector = GetConnFromFiByXyz(AccessoryElem, m_connOrigin, m_connBasisZ)!;
            IfClockwise = ifClockwise;
        }

        /// <summary>
        /// 更新 支架族的实体
        /// 计算出支架调整要使用的旋转轴
        /// 计算出支架实体上与调整件匹配的连接件
        /// </summary>
        public void Execute() {
            if (AccessoryElem == null || !AccessoryElem.IsValidObject) {
                AccessoryElem = GetAccessoryFromConnElem(m_doc, m_AccessoryElemId);
            }
            if (RotateConnector == null || !RotateConnector.IsValidObject) {
                RotateConnector = GetConnFromFiByXyz(AccessoryElem, m_connOrigin, m_connBasisZ)!;
            }
            // The axes come from the BasisZ stored at construction, not from the current
            // connector.
            var rotateAxisPrimary = GetRotateAxis(m_connBasisZ, out var cardanAxis, out var cardanZeroDir);

            // The target is the zero direction rotated about -cardanAxis, with the angle negated
            // when clockwise. For example, with cardanAxis -Z, zero direction +Y and TargetAngle
            // π/2 counterclockwise, the turn is about +Z and +Y becomes -X.
            var vecTarget = Transform.CreateRotation(-cardanAxis, IfClockwise ? -TargetAngle : +TargetAngle).OfVector(cardanZeroDir);
            var vecTargetCardan = vecTarget.GetCardanVector(cardanAxis, rotateAxisPrimary, 0.0001745329251994328);

            // The angle is measured about the rotation axis itself, which is the connector's BasisZ
            // or its reverse, so that the element turns the way it is measured.
            var rotateAngle = RotateConnector.BasisY().AngleOnPlaneTo(vecTargetCardan, rotateAxisPrimary);
            // An almost-zero angle returns early, so no SubTransaction is opened.
            if (rotateAngle.AlmostEquals(0d, Constants.Epsilon)) // 角度足够小，不做旋转
            {
                return;
            }
            // A SubTransaction needs a Transaction already open on the document, so callers must
            // provide one.
            using (var sub = new SubTransaction(m_doc)) {
                sub.Start();
                // The unbound axis passes through the stored connector origin, so that point stays
                // fixed while the element turns.
                ElementTransformUtils.RotateElement(m_doc, AccessoryElem.Id, Line.CreateUnbound(m_connOrigin, rotateAxisPrimary), rotateAngle);
                sub.Commit();
            }
        }

    /// <summary>
    /// 获取配件实体
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="elemId">连接件从属的Element</param>
    /// <returns></returns>
    /// <exception cref="NotHaveElementException"></exception>
    static FamilyInstance GetAccessoryFromConnElem(Document doc, ElementId elemId) {
            // The lookup throws NotHaveElementException when the id resolves to nothing and a
            // wrong-type error when the element is not a FamilyInstance.
            var elem = doc.GetElement(elemId);
            if (elem != null) {
                if (elem is FamilyInstance fi) {
                    return fi;
                }
                throw ExceptionHelper.ArgumentWrongType("elem", elem.GetType().Name, typeof(FamilyInstance));
            }
            throw new NotHaveElementException();
        }

        static Connector? GetConnFromFiByXyz(FamilyInstance fi, XYZ origin, XYZ basisZ) {
            origin.AssertNotNull(nameof(origin));
            basisZ.AssertNotZeroVector(nameof(basisZ));
            fi.AssertNotNullAndValid(nameof(fi));
            // Only End connectors are considered: the origin must match within 1e-6 and BasisZ
            // must point the same way within the angle tolerance. The first match wins.
            var conn = fi.GetConnectors(ConnectorType.End)
                .Where(x => x.Origin.IsAlmostEqualTo(origin, 1e-6))
                .Where(x => x.BasisZ().IsSameDirectionAs(basisZ, Constants.AngleTolerance))
                .FirstOrDefault();
            if (conn == null) throw new Exception("没有找到连接件");
            return conn;
        }

        /// <summary>
        /// 获取计算旋转效果和角度要使用的旋转轴和 卡丹的向量
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="cardanAxis"></param>
        /// <param name="cardanZeroDir"></param>
        /// <returns></returns>
        public static XYZ GetRotateAxis(Connector conn, out XYZ cardanAxis,
            out XYZ cardanZeroDir)
        {
            // 获取所在局部坐标系的 Z轴
            conn.AssertValidConnector("conn");
            var connZ = conn.BasisZ();
            return GetRotateAxis(connZ, out cardanAxis, out cardanZeroDir);
        }

        /// <summary>
        /// 判断是哪种管件类型，单或者双联的话卡丹轴是默认 负Z轴；否则是隐藏约束的轴Y轴
        /// 旋转方向基准轴：世界X、Y或者连接件的Z方向（以下称作旋转卡丹轴）原Z轴到目标轴的角度,单双三通的情况仅限P3.0
        /// <br/>Z轴朝着X轴(开口矩形横向放置)向300度正方向旋转，根据卡丹效果，元件上仅 -X或者-Z 平行旋转卡丹轴
        /// <br/>Z轴朝着Y轴(开口矩形纵向放置)向300度时，根据卡丹效果，元件上仅 -Y或者-Z 平行旋转另一个轴
        /// </summary>
        /// <param name="connZ">管件的椭圆面的Z方向</param>
        /// <param name="cardanAxis">卡丹轴</param>
        /// <param name="cardanZeroDir">卡丹轴为0时的方向</param>
        /// <returns>元件旋转的轴</returns>
        static XYZ GetRotateAxis(XYZ connZ, out XYZ cardanAxis,
            out XYZ cardanZeroDir) {
            connZ.AssertNotZeroVector("connZ");
            // A connector Z within 45° of the vertical takes the first branch. Otherwise X and Y
            // closeness decide.
            var angleWithNegZ = connZ.AngleTo(XYZ.BasisZ).ToAcute0();
            // 45度
            var degree45 = Math.PI / 4;
            // Vertical case: the axis is flipped so its Z component is not negative. For example,
            // connZ (0,0,-1) returns (0,0,1).
            if (angleWithNegZ.LessThan(degree45)) {
                cardanAxis = -XYZ.BasisZ;
                cardanZeroDir = XYZ.BasisY;
                var yHandleByRotateDir = connZ.Z.GreaterOrEqual(0);
                if (!yHandleByRotateDir) { // 旋转方向与Z正方向相反
                    return -connZ;
                }
                return connZ;
            }
            var angleWithPosY = connZ.AngleTo(XYZ.BasisY).ToAcute0();
            var angleWithPosX = connZ.AngleTo(XYZ.BasisX).ToAcute0();
            cardanZeroDir = XYZ.BasisZ; // 三通的卡丹轴为0时是Z
            // Y wins only when strictly closer than X, so an exact tie falls through to the X
            // branch. Here the returned axis has a non-positive Y, so connZ (0,1,0) returns
            // (0,-1,0).
            if (angleWithPosY.LessThan(angleWithPosX)) { // 此时为纵向得到元件, 旋转轴是Y
                cardanAxis = XYZ.BasisY;
                var xHandleByRotateDir = connZ.Y.LessOrEqual(0);
                if (!xHandleByRotateDir) {
                    return -connZ;
                }
                return connZ;
            }
            // 此时为横向得到元件, 旋转轴是X
            cardanAxis = -XYZ.BasisX;
            // X case: the axis is flipped so its X component is not negative. For example, connZ
            // (-1,0,0) returns (1,0,0).
            var zHandleByRotateDir = connZ.X.GreaterOrEqual(0);
            if (!zHandleByRotateDir) {
                return -connZ;
            }
            return connZ;
        }

        /// <summary>
        /// 计算角度
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="tran"></param>
        /// <param name="ifClockwise"></param>
        /// <returns></returns>
        public static double CalcAngle(Connector conn, Transform? tran = null, bool ifClockwise = false)
        {
            conn.AssertValidConnector("conn");
            var rotateAxis = GetRotateAxis(conn, out var cardanAxis, out var cardanZeroDir);
            var basisY = conn.BasisY();
            // With a transform, all four vectors are moved into that space before the angle is
            // measured.
            if (tran != null)
            {
                // All four vectors are moved together so the angle is measured consistently in the
                // transformed space.
                rotateAxis = tran.OfVector(rotateAxis);
                cardanAxis = tran.OfVector(cardanAxis);
                cardanZeroDir = tran.OfVector(cardanZeroDir);
                basisY = tran.OfVector(basisY);
            }
            var vecTo = basisY.GetCardanVector(rotateAxis, cardanAxis, 0.0001745329251994328);
            var calcAngle = cardanZeroDir.AngleOnPlaneTo2(vecTo, -cardanAxis);
            // Clockwise negates the result, the same sign convention Execute uses when it builds
            // its target vector.
            return ifClockwise ? -calcAngle : calcAngle;
        }

        /// <summary>
        /// 对有多余效果的连接件进行排序
        /// </summary>
        /// <param name="conns"></param>
        /// <returns></returns>
        public static IEnumerable<Connector> OrderConnectors(IEnumerable<Connector> conns) {
            // A null or empty input is rejected before any ordering.
            conns.AssertNotNullOrEmpty("conns");
            // Invalid connectors and connectors whose domain is undefined or electrical are
            // dropped. The remaining ones are ranked by: connected first; owner domain matching
            // the connector's domain; lower Shape value; having another connector in the input
            // that faces the opposite way; smaller angle between BasisZ and its chosen rotation
            // axis; higher roughness; then lower owner id, with invalid owners last. The
            // opposite-facing check scans the full input, including the connectors filtered out
            // above.
            return
            conns
                 .Where(x => x.IsValidObject) // 1.
                                          // Because everything is visible, weed out the confusing non-MEP disconnected connectors.
                 .Where(x => x.Domain != Domain.DomainUndefined && x.Domain != Domain.DomainElectrical) // 2.
                 .OrderByDescending(x => x.IsConnected ? 1 : 0) // 3.
                 .ThenByDescending(x => x.Owner.GetNaiveDomain() == x.GetNaiveDomain() ? 1 : 0)
                 .ThenBy(x => (int)x.Shape)
                 .ThenByDescending(connector => conns.Where(x => !x.IsSameAs(connector)).Any(x => x.BasisZ().IsOppositeDirection(connector.BasisZ(), Constants.AngleTolerance)) ? 1 : 0)
                 .ThenBy((Connector x) => x.BasisZ().AngleTo(GetRotateAxis(x.BasisZ(), out var _, out _)))
                 .ThenByDescending(x => x.GetSelfRoughness())
                 .ThenBy(x => x.Owner?.IsValidObject == true ? x.Owner.Id.IntegerValue : int.MaxValue)
                ;
        }
    }



    /// <summary>
    /// 配件旋转工具的扩展方法
    /// </summary>
    public static class RotateAccessaryUtils {
    }
}
