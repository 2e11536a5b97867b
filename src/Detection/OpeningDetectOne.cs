/*
 * Decides whether an opening should be cut in a wall, floor, roof, ceiling, structural framing or
 * column element for a given MEP curve, and computes the opening's position, orientation and size.
 * Check is the entry point: it clears the previous result, applies outline and collider filters,
 * then sends the host to a straight-wall, arc-wall, stacked-wall or solid-based routine. That
 * routine fills OpeningData, and AdjustOpenSize then snaps its sizes to a lookup table or a step
 * size. The IsUpdatingCheck flag switches the geometry source to original solids and takes casing
 * and shape from UpdatingOpening instead of the rule record's family. Casing and roundness
 * answers, and this element's collider, are cached per instance after their first computation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UiCommon;
using RevitCommon;
using Common;
using Wintellect.PowerCollections;
namespace Detection
{
    internal sealed class OpeningDetectOne : DetectOneBase
    {
        #region 属性

        /// <summary>
        /// Host element that receives the opening; starts as the wrapped element and is replaced by
        /// the matching member wall when a stacked wall is checked.
        /// </summary>
        public Element OpeningHost { get; set; }
        /// <summary>
        /// When true, Check skips the solid collider test, wall and floor geometry come from
        /// GetOriginalSolids, and IsCasing/IsRound read UpdatingOpening, which must then be
        /// non-null.
        /// </summary>
        public bool IsUpdatingCheck { get; set; }
        /// <summary>
        /// Existing opening being re-evaluated; only read when IsUpdatingCheck is true.
        /// </summary>
        public OpeningBody UpdatingOpening { get; set; }
        /// <summary>
        /// Result of the last Check; reset to null at the start of each call and rebuilt by the
        /// host-specific check routine.
        /// </summary>
        public OpeningData OpeningData { get; private set; }

        #endregion

        /// <summary>
        /// Creates a detector with no rule record; SetRuleRecord returns early because both the
        /// current and the new record are null.
        /// </summary>
        public OpeningDetectOne(ElemWrap elem, IDetect detect)
            : this(elem, detect, null)
        {
        }
        /// <summary>
        /// Rejects elements that are not opening hosts before any rule record is attached.
        /// </summary>
        public OpeningDetectOne(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord)
            : base(elem, detect)
        {
            if (!elem.Elem.IsOpeningHost()) { throw new ArgumentException("构件匹配规则条目。"); }
            OpeningHost = elem.Elem;
            SetRuleRecord(ruleRecord);
        }

        /// <summary>
        /// Accepts only an OpeningRuleRecord whose Kind1 matches this element; anything else throws
        /// instead of being ignored.
        /// </summary>
        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Only the case where both old and new records are null is a no-op; a null record
            // replacing an existing one falls through to the type check.
            if (RuleRecord == null && ruleRecord == null) { return; }
            if (ruleRecord is OpeningRuleRecord == false)
            {
                throw ExceptionHelper.ArgumentWrongType("ruleRecord", ruleRecord, typeof(OpeningRuleRecord));
            }
            if (!ruleRecord.Kind1.IsMatch(Elem)) { throw new ArgumentException("规则条目与构件不匹配。"); }
            RuleRecord = ruleRecord;
        }

        #region 私有方法

        #region CheckPipe

        /// <summary>
        /// Lazily computed casing and round-shape flags; once set, later calls return them whatever
        /// pipe is passed.
        /// </summary>
        private bool? _isCasing;
        private bool? _isRound;

        /// <summary>
        /// 检查
        /// 当函数返回false时，无法确定是否有碰撞体，或者确定没有碰撞体。
        /// </summary>
        /// <param name="other">替身构件</param>
        public override bool Check(ElemWrap other)
        {
            // Cleared first so a detector reused across pipes never exposes data from a previous
            // pipe.
            this.OpeningData = null;

            #region 对正在编辑的临时孔洞，检测时排除原有的孔洞

            // For a temporary opening rule, a pipe that already has an opening in this host in the
            // document cache is treated as no hit, so the existing opening is excluded.
            if (Detect != null)
            {
                var rule = Detect.Rule;
                if (rule is OpeningRule openingRule && openingRule.IsTemp)
                {
                    var openingCache = OpeningManager.GetCache(Detect.DocGuid);
                    var findedOpening = openingCache.FindByHostAndPipe(Elem, other);
                    if (findedOpening != null)
                    {
                        return false;
                    }
                }
            }
            #endregion

            #region 检测孔洞专用的前置基础条件，例如相似元素、构件包围盒检测

            // Cheap rejections run before geometry work: the same element, non-overlapping
            // outlines, or a target that is not an MEPCurve.
            if (other.Id == Elem.Id) { return false; }
            if (!FilterByOutline(other)) { return false; }
            if (!(other.Elem is MEPCurve targetPipe)) { return false; }

            #endregion

            #region 按碰撞体类型检测

            // Stacked walls and update checks bypass the collider test; for stacked walls the
            // per-member geometry checks below decide instead.
            var isStacked = (BuiltInCategory)Elem.Category.Id.IntegerValue == BuiltInCategory.OST_StackedWalls;
            if (isStacked == false && IsUpdatingCheck == false)
            {
                // The host's solid collider is tested against the pipe's line collider; a null
                // collider or an undetermined (null) result both count as no collision.
                var casingCollider = GetThisCollider();
                if (casingCollider == null) { return false; }
                var pipeCollider = other.Elem.GetLineCollider();
                if (pipeCollider == null) { return false; }

                var checkResult = casingCollider.Check(pipeCollider);
                if (checkResult.HasValue == false) { return false; }
                if (checkResult.Value == false) { return false; }
            }
            #endregion

            #region 检测、计算开洞数据

            // Each branch must set OpeningData on success, because AdjustOpenSize and the LevelId
            // assignment below dereference it.
            var thisElem = Elem.Elem;
            if (thisElem is Wall wall)
            {
                if (!CheckWall(wall, targetPipe)) { return false; }
            }
            else if (IsOpenFloorType(thisElem))
            {
                if (!CheckOpenFloorHost(thisElem, targetPipe)) { return false; }
            }
            else
            {
                // Hosts that are neither walls nor floor-like types raise an error instead of
                // returning false.
                throw new NotSupportedException("不支持该构件类型生成孔洞。");
            }

            #endregion

            #region 输出开洞尺寸

            // Sizes are snapped only after the geometric routine has produced raw sizes.
            AdjustOpenSize(targetPipe);

            // The opening takes the level of the detected element, even when OpeningHost was
            // switched to a stacked-wall member.
            OpeningData.LevelId = Elem.LevelId;

            return true;

            #endregion
        }

        /// <summary>
        /// Picks the size snapping rule: round casings for pipes and conduits use a lookup table,
        /// and every other case rounds width, height and diameter up to the configured step for the
        /// pipe's species.
        /// </summary>
        private void AdjustOpenSize(MEPCurve targetPipe)
        {
            var openingPipeType = targetPipe.GetOpeningPipeType();
            var stepSize = SizeStepConfig.GetStepSize(targetPipe.GetOpeningSpecies());

            switch (openingPipeType)
            {
                case OpeningPipeType.Pipe:
                case OpeningPipeType.Conduit:
                {
                    // A casing on a pipe or conduit must be round; a non-round casing family is
                    // logged and raised as an error.
                    if (IsCasing(targetPipe))
                    {
                        if (IsRound(targetPipe) == false)
                        {
                            var ex = new InvalidOperationException("管道或线管的套管族不是圆形。");
                            Logger.Error(ex, ex.Message);
                            throw ex;
                        }
                        // The table is looked up with the casing table type and the raw diameter,
                        // and the returned value replaces diameter, width and height alike, so the
                        // opening becomes a square envelope of the casing size.
                        var tableType = targetPipe.GetTableType(isCasing: true);
                        var table = LookupTableManager.GetTable(tableType);
                        var radiusStep = table.Lookup(tableType, OpeningData.Diameter);
                        OpeningData.Diameter = radiusStep;
                        OpeningData.Width = radiusStep;
                        OpeningData.Height = radiusStep;
                    }
                    else
                    {
                        // Non-casing pipes and conduits fall back to the same step rounding as
                        // ducts and other types.
                        OpenSizeRoundTo(stepSize);
                    }
                    break;
                }
                default:
                    OpenSizeRoundTo(stepSize);
                    break;
            }
        }

        /// <summary>
        /// The step is given in display units (millimetres by default) and converted to Revit's
        /// internal decimal feet before each of the three sizes is passed through GetCeiling; for
        /// example a 50 mm step becomes about 0.164 ft.
        /// </summary>
        private void OpenSizeRoundTo(double stepSize, DisplayUnitType displayUnitType = DisplayUnitType.DUT_MILLIMETERS)
        {
            var stepInternalValue = UnitUtils.Convert(stepSize, displayUnitType, DisplayUnitType.DUT_DECIMAL_FEET);
            OpeningData.Width = OpeningData.Width.GetCeiling(stepInternalValue);
            OpeningData.Height = OpeningData.Height.GetCeiling(stepInternalValue);
            OpeningData.Diameter = OpeningData.Diameter.GetCeiling(stepInternalValue);
        }

        /// <summary>
        /// Dispatches walls by shape: stacked walls are searched member by member, straight
        /// location curves use the planar-face check, arcs use the cylindrical check, and any other
        /// curve throws.
        /// </summary>
        public bool CheckWall(Wall wall, MEPCurve pipe)
        {
            var category = wall.GetBuiltInCategory();
            if (category == BuiltInCategory.OST_StackedWalls)
            {
                if (!CheckStackedWall(wall, pipe)) { return false; }
            }
            else
            {
                Curve curve = wall.GetCurve();
                switch (curve)
                {
                    case Line _:
                        if (!CheckCommonWall(wall, pipe)) { return false; }
                        break;
                    case Arc _:
                        if (!CheckArcWall(wall, pipe)) { return false; }
                        break;
                    default:
                        throw new NotSupportedException("不支持该类型的墙生成孔洞。");
                }
            }
            return true;
        }

        /// <summary>
        /// Recurses into CheckWall for each member wall in the order returned and stops at the
        /// first member the pipe passes through.
        /// </summary>
        public bool CheckStackedWall(Wall wall, MEPCurve pipe)
        {
            var category = (BuiltInCategory)wall.Category.Id.IntegerValue;
            var children = wall.GetStackedWallMemberIds();
            foreach (var cid in children)
            {
                if (wall.Document.GetElement(cid) is Wall cw)
                {
                    if (CheckWall(cw, pipe))
                    {
                        // The matching member becomes the opening host, and OpeningData holds the
                        // data computed for that member.
                        OpeningHost = cw;
                        return true;
                    }
                }
            }
            return false;
        }

        #region 开洞检测相关辅助方法

        /// <summary>
        /// These element kinds are handled by the generic solid-based check in CheckOpenFloorHost.
        /// </summary>
        private bool IsOpenFloorType(Element elem)
        {
            return elem.IsFloor() || elem.IsRoof() || elem.IsCeiling() || elem.IsStructuralFraming() || elem.IsColumn();
        }

        /// <summary>
        /// Computes the opening for a straight wall from where the pipe's line enters and leaves
        /// the wall's first solid.
        /// </summary>
        private bool CheckCommonWall(Wall wall, MEPCurve pipe)
        {
            var wallSolids = GetWallSolids(wall);
            var wallSolid = wallSolids?.FirstOrDefault();
            if (wallSolid == null) { return false; }

            // Exactly two hits are required, one for each wall face; zero, one or more hits reject
            // the pipe.
            var checkResult = wallSolid.Intersect(pipe.GetLine());
            if (checkResult.Count != 2) { return false; }

            var face0 = checkResult[0].Second;
            var face1 = checkResult[1].Second;
            // Both hit faces must be planar, mutually parallel and parallel to the wall
            // orientation, which accepts only the two main wall faces.
            if (face0.GetType() != face1.GetType()) { return false; }
            if (face0 is PlanarFace planarFace0 == false) { return false; }
            if (face1 is PlanarFace planarFace1 == false) { return false; }
            if (planarFace0.FaceNormal.IsParallelTo(planarFace1.FaceNormal) == false) { return false; }
            if (planarFace0.FaceNormal.IsParallelTo(wall.Orientation) == false) { return false; }

            var intersectP0 = checkResult[0].First;
            var intersectP1 = checkResult[1].First;
            // The opening is centred halfway between the entry and exit points, inside the wall
            // thickness.
            var midPoint = Util.MiddlePointOfTwo(intersectP0, intersectP1);

            var wallLine = wall.GetLine();
            var sectionSize = GetPipeSectionSize(pipe, wallLine.Direction, XYZ.BasisZ);

            // A pipe crossing at a slant hits the two faces at different places; these offsets
            // along the wall direction and vertically widen the opening so the pipe fits through
            // the full thickness.
            var offsetX = intersectP0.DistanceOnVector(intersectP1, wallLine.Direction);
            var offsetZ = intersectP0.DistanceOnVector(intersectP1, XYZ.BasisZ);

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Position = midPoint;
            OpeningData.TopDirection = XYZ.BasisZ;
            OpeningData.Direction = wall.Orientation;
            OpeningData.Length = wall.Width;
            // For example, a 0.5 ft wide section whose hits are 0.1 ft apart along the wall gives
            // a width of 0.6 ft.
            OpeningData.Width = sectionSize.First + offsetX;
            OpeningData.Height = sectionSize.Second + offsetZ;
            // Diameter is the larger of the two sizes so a round opening covers the whole
            // rectangle.
            OpeningData.Diameter = Math.Max(OpeningData.Width, OpeningData.Height);

            return true;
        }

        /// <summary>
        /// 构造一个与弧形墙的中轴线共柱面的2个柱面空间，第一个在里面（半径小），第二个在外（半径大）。
        /// </summary>
        private Pair<CylindricalFace, CylindricalFace> GetWallCylinderSolids(Wall wall)
        {
            // Both entries stay null if the wall has no arc or no solid, which CheckArcWall
            // rejects through IsAnyNull.
            var p = new Pair<CylindricalFace, CylindricalFace>();
            var arc = wall.GetArc();
            if (arc == null) { return p; }

            var solids = GetWallSolids(wall);
            var solid = solids?.FirstOrDefault();
            if (solid == null) { return p; }

            var list = new List<CylindricalFace>();
            var solidFaces = solid.Faces;
            foreach (Face sf in solidFaces)
            {
                // Only cylindrical faces with a vertical axis are kept, which leaves the curved
                // inner and outer wall faces and drops other faces.
                if (sf is CylindricalFace cylinderFace && cylinderFace.Axis.IsVertical())
                {
                    list.Add(cylinderFace);
                }
            }
            // The first two collected faces are used; their order from the solid is arbitrary,
            // hence the radius comparison below.
            p.First = list[0];
            p.Second = list[1];

            // The radius is read at parameter zero and its length is taken as the scalar
            // radius of the cylinder.
            var radius0 = list[0].get_Radius(0).GetLength();
            var radius1 = list[1].get_Radius(0).GetLength();
            // Swaps so that First is always the smaller-radius (inner) face and Second the outer
            // face.
            if (radius0.Compare(radius1) > 0)
            {
                var temp = p.First;
                p.First = p.Second;
                p.Second = temp;
            }
            return p;
        }

        /// <summary>
        /// Computes the opening for an arc wall: the pipe must cross the wall's centre cylinder and
        /// hit the inner and outer faces exactly once each.
        /// </summary>
        private bool CheckArcWall(Wall wall, MEPCurve pipe)
        {
            // The cylinder is built at Z = 0 on the arc's centre with the arc's radius, so it is
            // infinite vertically and any pipe height can be intersected.
            var wallArc = ((Curve)wall.GetArc()).Clone() as Arc;
            var wallCenter = new XYZ(wallArc.Center.X, wallArc.Center.Y, 0);
            var wallFrame = new Frame(wallCenter, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            var wallCylinder = CylindricalSurface.Create(wallFrame, wallArc.Radius);
            var pipeLine = pipe.GetLine();

            // Intersections of the pipe line with the centre cylinder become candidate opening
            // positions.
            var lineCircleRelation = wallCylinder.Intersect(pipeLine, 0, out IList<XYZ> intersections);

            if (intersections.IsEmpty()) { return false; }
            // A tangent pipe only grazes the cylinder and does not pass through the wall, so it is
            // rejected.
            if (lineCircleRelation == LineCircleRelation.Tangent) { return false; }

            var wallCylinders = GetWallCylinderSolids(wall);
            if (wallCylinders.IsAnyNull()) { return false; }

            // sPoint is the hit on the inner face and ePoint the hit on the outer face; both
            // intersections must overlap with exactly one point.
            var retType = wallCylinders.First.Intersect(pipeLine, out IntersectionResultArray results1);
            if (retType != SetComparisonResult.Overlap) { return false; }
            if (results1.Size != 1) { return false; }
            var sPoint = results1[0].XYZPoint;

            retType = wallCylinders.Second.Intersect(pipeLine, out IntersectionResultArray results2);
            if (retType != SetComparisonResult.Overlap) { return false; }
            if (results2.Size != 1) { return false; }
            var ePoint = results2[0].XYZPoint;

            var crossLine = Line.CreateBound(sPoint, ePoint);
            XYZ wallPointInWorkPlane = null;
            // Of the possibly two centre-cylinder hits, only the one lying on the segment between
            // the inner and outer hits is inside this wall, and it becomes the opening position.
            foreach (var i in intersections)
            {
                var dist = crossLine.Distance(i);
                if (dist.IsAlmostZero())
                {
                    wallPointInWorkPlane = i;
                    break;
                }
            }
            if (wallPointInWorkPlane == null) { return false; }

            // The radial direction is measured at the position's height so it stays horizontal.
            var arcCenterInWorkPlane = new XYZ(wallArc.Center.X, wallArc.Center.Y, wallPointInWorkPlane.Z);
            var dirWallArcCenter2Intersection = (wallPointInWorkPlane - arcCenterInWorkPlane).Normalize();
            // Crossing the radial direction with Z gives the tangent of the arc at that point,
            // used as the opening's width direction.
            var dirCrossWallArc = dirWallArcCenter2Intersection.CrossProduct(XYZ.BasisZ);

            var sectionSize = GetPipeSectionSize(pipe, dirCrossWallArc, XYZ.BasisZ);

            // As for straight walls, the offset between inner and outer hits along the tangent and
            // vertically enlarges the opening for a slanted pipe.
            var offsetX = sPoint.DistanceOnVector(ePoint, dirCrossWallArc);
            var offsetZ = sPoint.DistanceOnVector(ePoint, XYZ.BasisZ);

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Direction = dirWallArcCenter2Intersection;
            OpeningData.TopDirection = XYZ.BasisZ;
            OpeningData.Width = sectionSize.First + offsetX;
            OpeningData.Height = sectionSize.Second + offsetZ;
            OpeningData.Diameter = Math.Max(OpeningData.Width, OpeningData.Height);
            OpeningData.Position = wallPointInWorkPlane;
            OpeningData.Length = wall.Width;
            var radius0 = wallCylinders.First.get_Radius(0).GetLength();
            // The inner face radius is stored so the opening can follow the wall's curvature.
            OpeningData.InnerFaceRadius = radius0;

            return true;
        }

        /// <summary>
        /// Solid-based check used for stacked members and floor-like hosts: the pipe line must
        /// enter and leave the solid through two parallel planar faces.
        /// </summary>
        private bool CheckStackedWall(Solid wallSolid, MEPCurve pipe)
        {
            var pipeLine = pipe.GetLine();

            var checkResult = wallSolid.Intersect(pipeLine);
            if (checkResult.Count != 2) { return false; }

            var face0 = checkResult[0].Second;
            var face1 = checkResult[1].Second;
            if (face0.GetType() != face1.GetType()) { return false; }
            if (face0 is PlanarFace planarFace0 == false) { return false; }
            if (face1 is PlanarFace planarFace1 == false) { return false; }
            if (planarFace0.FaceNormal.IsParallelTo(planarFace1.FaceNormal) == false) { return false; }

            // The angle between the pipe and the first face later scales the extra length added
            // for the pipe's section.
            var angleTo = pipeLine.AngleTo(planarFace0);

            XYZ inPos, outPos;
            // Entry is the lower of the two hit points and exit the higher, so Direction points
            // upward along the pipe through the host.
            if (checkResult[0].First.Z < checkResult[1].First.Z)
            {
                inPos = checkResult[0].First;
                outPos = checkResult[1].First;
            }
            else
            {
                inPos = checkResult[1].First;
                outPos = checkResult[0].First;
            }

            var middlePoint = Util.MiddlePointOfTwo(inPos, outPos);

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Position = middlePoint;
            // Direction is the raw vector from entry to exit, so its length equals the distance
            // through the host.
            OpeningData.Direction = outPos - inPos;
            if (pipe.IsRound())
            {
                OpeningData.Diameter = pipe.GetDiameter(RuleInsulation() ? SizeType.Insulation : SizeType.Nominal);
                OpeningData.Width = OpeningData.Diameter;
                OpeningData.Height = OpeningData.Diameter;
            }
            else
            {
                OpeningData.Width = pipe.GetWidth(RuleInsulation() ? SizeType.Insulation : SizeType.Nominal);
                OpeningData.Height = pipe.GetHeight(RuleInsulation() ? SizeType.Insulation : SizeType.Nominal);
                OpeningData.Diameter = Math.Max(OpeningData.Width, OpeningData.Height);
            }

            // When the pipe is not perpendicular to the faces, the section size measured in the
            // plane tilted by the pipe is added to the length so the slanted opening covers the
            // pipe's full cross-section.
            var outPoint = 0d;
            if (planarFace0.FaceNormal.IsParallelTo(pipeLine.Direction) == false)
            {
                var dir = planarFace0.FaceNormal.CrossProduct(pipeLine.Direction);
                if (dir.GetLength() < 0.0025602645572916664) { return false; }
                var dirW = dir.CrossProduct(planarFace0.FaceNormal);
                if (dirW.GetLength() < 0.0025602645572916664) { return false; }
                var pair = GetPipeSectionSize(pipe, dir, dirW);
                outPoint = pair.Second;
            }

            // Length is the distance through the host plus the section extension times the cosine
            // of the pipe-to-face angle, then rounded up.
            OpeningData.Length = inPos.DistanceTo(outPos) + outPoint * Math.Cos(angleTo);
            OpeningData.Length = RoundUpToMillimeter(OpeningData.Length);

            // The opening turns with the pipe: its top follows the pipe's own top direction.
            OpeningData.TopDirection = pipe.GetSelfDirection(RevitOrient.Top);

            return true;
        }

        /// <summary>
        /// Rounds the length up to the next multiple of the constant step using GetCeiling.
        /// </summary>
        private static double RoundUpToMillimeter(double length)
        {
            return length.GetCeiling(0.0032808398950131233);
        }

        /// <summary>
        /// Tries each valid solid of the host in turn and stops at the first that the pipe passes
        /// through cleanly.
        /// </summary>
        private bool CheckOpenFloorHost(Element elem, MEPCurve pipe)
        {
            var solids = GetOpenFloorHostSolids(elem);

            foreach (var solid in solids)
            {
                if (solid.IsValid() && CheckStackedWall(solid, pipe))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses which size the section is measured with: casings on pipes or conduits use
        /// nominal size, other pipes and conduits use outside size or insulation size, and other
        /// types use nominal or insulation size.
        /// </summary>
        private Pair<double, double> GetPipeSectionSize(MEPCurve pipe, XYZ widthDirection, XYZ heightDirection)
        {
            var openingPipeType = pipe.GetOpeningPipeType();
            if (openingPipeType == OpeningPipeType.Pipe || openingPipeType == OpeningPipeType.Conduit)
            {
                if (IsCasing(pipe))
                {
                    return ToWidthHeight(pipe.GetSectionSize(widthDirection, heightDirection, SizeType.Nominal));
                }
                // The rule's insulation setting decides whether insulation thickness is included
                // in the opening.
                return ToWidthHeight(pipe.GetSectionSize(widthDirection, heightDirection, RuleInsulation() ? SizeType.Insulation : SizeType.Outside));
            }
            return ToWidthHeight(pipe.GetSectionSize(widthDirection, heightDirection, RuleInsulation() ? SizeType.Insulation : SizeType.Nominal));
        }

        /// <summary>
        /// Width (along the first direction) and height (along the second) of a section size.
        /// </summary>
        private static Pair<double, double> ToWidthHeight(Tuple<double, double, double, double, double> size)
        {
            // Item1 is the size along the width direction and Item3 the size along the height
            // direction; the other tuple items are not used.
            return new Pair<double, double>(size.Item1, size.Item3);
        }

        #endregion

        #region 分解构件相关辅助方法

        /// <summary>
        /// Update checks measure against the original solids; normal checks use the current solids.
        /// </summary>
        private IList<Solid> GetWallSolids(Wall wall)
        {
            if (IsUpdatingCheck)
            {
                return wall.GetOriginalSolids();
            }
            return wall.GetSolids();
        }

        private IList<Solid> GetOpenFloorHostSolids(Element elem)
        {
            if (IsUpdatingCheck)
            {
                return elem.GetOriginalSolids();
            }
            return elem.GetSolids();
        }

        #endregion

        #endregion

        /// <summary>
        /// The casing flag comes from the opening being updated, or otherwise from the configured
        /// family for the pipe type and the rule record's family name.
        /// </summary>
        private bool IsCasing(MEPCurve pipe)
        {
            // After the first call the cached value is returned without looking at the pipe
            // argument.
            if (_isCasing.HasValue) { return _isCasing.Value; }
            var openingPipeType = pipe.GetOpeningPipeType();
            if (IsUpdatingCheck)
            {
                UpdatingOpening.AssertNotNull("UpdatingOpening");
                _isCasing = UpdatingOpening.IsCasing();
            }
            else
            {
                var openingRuleRecord = RuleRecord as OpeningRuleRecord;
                var family = OpeningConfig.GetFamily(openingPipeType, openingRuleRecord.FamilyName);
                _isCasing = family.IsCasing;
            }
            return _isCasing.Value;
        }

        /// <summary>
        /// Same source and caching as IsCasing, but reads whether the opening family is round.
        /// </summary>
        private bool IsRound(MEPCurve pipe)
        {
            if (_isRound.HasValue) { return _isRound.Value; }
            var openingPipeType = pipe.GetOpeningPipeType();
            if (IsUpdatingCheck)
            {
                UpdatingOpening.AssertNotNull("UpdatingOpening");
                _isRound = UpdatingOpening.IsRound();
            }
            else
            {
                var openingRuleRecord = RuleRecord as OpeningRuleRecord;
                var family = OpeningConfig.GetFamily(openingPipeType, openingRuleRecord.FamilyName);
                _isRound = family.IsRound;
            }
            return _isRound.Value;
        }

        #endregion

        #region 按规则检测

        /// <summary>
        /// 按规则检测。
        /// </summary>
        /// <param name="elem">替身构件</param>
        protected override bool FilterByRule(ElemWrap elem)
        {
            // Without a rule record, any element that is an opening pipe passes; otherwise the
            // base rule filter decides.
            if (RuleRecord == null)
            {
                return elem.Elem.IsOpeningPipe();
            }
            return base.FilterByRule(elem);
        }
        #endregion

        #region 碰撞体

        /// <summary>
        /// Narrows candidates to elements whose geometry intersects the entity element.
        /// </summary>
        protected override Autodesk.Revit.DB.ElementFilter GetBaseFilter()
        {
            return new Autodesk.Revit.DB.ElementIntersectsElementFilter(EntityElem.Elem);
        }
        /// <summary>
        /// Requires both this element's outline and the other element's outline; their intersection
        /// is tested with zero tolerance.
        /// </summary>
        protected override bool FilterByOutline(ElemWrap other)
        {
            var filter = GetThisOutline();
            if (filter == null) { return false; }
            return other.GetOutline() is Autodesk.Revit.DB.Outline box && filter.Intersects(box, 0);
        }
        protected override ICollider GetThisCollider()
        {
            // The collider is resolved once per instance and stored through thisColliderGetter,
            // even if it is null.
            if (Getter.HasValue(thisColliderGetter) == false)
            {
                ICollider collider = null;
                // Without a shared cache the solids collider is built directly; with one it is
                // looked up by collider info and added on a miss, so detectors for the same
                // element can reuse it.
                if (ColliderCache == null)
                {
                    collider = Elem.Elem.GetSolidsCollider();
                }
                else
                {
                    var colliderInfo = GetThisColliderInfo();
                    if (colliderInfo.ColliderType != ColliderType.None)
                    {
                        if (ColliderCache.TryGetCollider(colliderInfo, out collider) == false)
                        {
                            collider = Elem.Elem.GetSolidsCollider();
                            ColliderCache.AddCollider(colliderInfo, collider);
                        }
                    }
                }
                Getter.SetValue(ref thisColliderGetter, collider);
            }
            return thisColliderGetter.Value;
        }

        /// <summary>
        /// The collider info is always marked as solid-based, so cache lookups key on the solid
        /// collider type.
        /// </summary>
        protected override ColliderInfo GetThisColliderInfo()
        {
            var thisColliderInfo = base.GetThisColliderInfo();
            thisColliderInfo.ColliderType = ColliderType.Solid;
            return thisColliderInfo;
        }
        #endregion

        /// <summary>
        /// New detectors share this one's Detect object but take their own element and rule record.
        /// </summary>
        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new OpeningDetectOne((ElemWrap)elem, Detect, record);
        }
    }
}
