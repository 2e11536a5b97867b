/*
 * Decides whether one MEP element crossing a host (a wall or one of the solid-host kinds) needs an
 * opening, and on success leaves the opening's position, direction, length and section sizes in
 * OpeningData. Check resets per-call state, may return false when the opening cache already holds
 * a body for the pair, and runs CheckDetail. CheckDetail filters by id, outline and collider, then
 * sends MEP curves to line-wall, arc-wall, stacked-wall or solid geometry, and sends fittings to a
 * connector-pair path. Sizes include insulation when the rule asks and are rounded to configured
 * steps or lookup-table diameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using Common.Collections;
using RevitCommon;
using MainUi;
using Wintellect.PowerCollections;

namespace Detection
{
    /// <summary>
    /// 检测一条管道的孔洞。是否检测外覆程度
    /// </summary>
    internal sealed class DetectOneOpening : DetectOneBase
    {
        /// <summary>
        /// Length in feet added to both ends of the pipe line before it is intersected again. If a
        /// crossing on the real line matches the one on the extended line, the pipe really reaches
        /// that face. If it does not match, the pipe stops inside the host.
        /// </summary>
        public const double ExtendLength = 3.2808398950131235;

        public bool CompleteThrough { get; set; } = true;

        /// <summary>
        /// Starts without a rule record. SetRuleRecord returns early when no record is set yet, and
        /// FilterByRule then falls back to IsOpeningPipe.
        /// </summary>
        public DetectOneOpening(ElemWrap elem, IDetect detect)
            : this(elem, detect, null)
        {
        }

        /// <summary>
        /// Throws ArgumentException for elements that fail IsOpeningHost. OpeningHost starts as the
        /// element itself and is replaced only when CheckStackedWall finds a matching member wall.
        /// </summary>
        public DetectOneOpening(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord)
            : base(elem, detect)
        {
            if (!elem.Elem.IsOpeningHost())
                throw new ArgumentException("构件匹配规则条目。");
            OpeningHost = elem;
            SetRuleRecord(ruleRecord);
        }

        #region Property

        /// <summary>
        /// A null argument is accepted only while no record is set. Once a record exists, null
        /// fails the type test and throws. A record that is not an OpeningRuleRecord, or whose
        /// Kind1 does not match Elem, also throws, and the stored record is left unchanged.
        /// </summary>
        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            if (RuleRecord == null && ruleRecord == null)
                return;
            if (!(ruleRecord is OpeningRuleRecord))
                throw ExceptionHelper.ArgumentWrongType(nameof(ruleRecord), ruleRecord, typeof(OpeningRuleRecord));
            if (!ruleRecord.Kind1.IsMatch(Elem))
                throw new ArgumentException("规则条目与构件不匹配。");
            RuleRecord = ruleRecord;
        }

        /// <summary>
        /// 当Check方法，EntityElem就是偿试生成孔洞的Host
        /// </summary>
        public ElemWrap OpeningHost { get; set; }

        /// <summary>
        /// When true, geometry comes from GetUnionOriginalSolid, the collider pre-check in
        /// CheckDetail is skipped, and casing and round flags are read from UpdatingOpening. Check
        /// also skips the linked-host cache lookup.
        /// </summary>
        public bool IsUpdatingCheck { get; set; }

        /// <summary>
        /// Must be set whenever IsUpdatingCheck is true, because IsCasing and IsRoundPipe assert it
        /// before reading its flags.
        /// </summary>
        public OpeningBody UpdatingOpening { get; set; }

        /// <summary>
        /// Null right after ClearOpeningData. A new instance is created by whichever geometry
        /// routine accepts the crossing, and CheckDetail adds the level afterwards.
        /// </summary>
        public OpeningData OpeningData { get; private set; }

        /// <summary>
        /// When set, this value wins over both the rule record and the detect rule in IsOrthogonal.
        /// </summary>
        public bool? Orthogonal { get; set; }
        #endregion

        /// <summary>
        /// Builds the base collision filter. For a linked host, every solid from
        /// EntityElem.GetSolids becomes a solid-intersection filter and they are ORed, so an
        /// element passes if it meets any of them. A host in the same document uses a single
        /// element-intersection filter on the entity element.
        /// </summary>
        protected override ElementFilter GetBaseFilter()
        {
            if (Elem.IsLinked)
            {
                var solids = EntityElem.GetSolids(IsUpdatingCheck);
                var filterList = solids.Select(solid => (ElementFilter) new ElementIntersectsSolidFilter(solid)).ToList();
                return new LogicalOrFilter(filterList);
            }
            else
            {
                return new ElementIntersectsElementFilter(EntityElem.Elem);
            }
        }

        /// <summary>
        /// Cheap pre-test run before any solid work. A missing outline on either side rejects the
        /// candidate, and otherwise the two outlines are compared with zero tolerance.
        /// </summary>
        protected override bool FilterByOutline(ElemWrap other)
        {
            var thisOut = GetThisOutline();
            if (thisOut == null)
                return false;
            var otherOut = other.GetOutline(IsUpdatingCheck);
            if (otherOut == null)
                return false;
            return thisOut.Intersects(otherOut, 0d);
        }

        /// <summary>
        /// Builds the collider once per detector and keeps it in thisColliderGetter. With a shared
        /// ColliderCache, a collider stored under the same ColliderInfo is reused. On a miss, a new
        /// solid collider is built and stored for other detectors sharing the cache.
        /// </summary>
        protected override ICollider GetThisCollider()
        {
            if (!Getter.HasValue(thisColliderGetter))
            {
                ICollider col = null;
                if (ColliderCache == null)
                {
                    col = Elem.GetSolidCollider();
                }
                else
                {
                    var info = GetThisColliderInfo();
                    if (info.ColliderType != ColliderType.None && !ColliderCache.TryGetCollider(info, out col))
                    {
                        col = Elem.GetSolidCollider();
                        ColliderCache.AddCollider(info, col);
                    }
                }
                Getter.SetValue(ref thisColliderGetter, col);
            }
            return thisColliderGetter.Value;
        }

        /// <summary>
        /// Forces the solid collider type, so cache entries keyed by this info always hold solid
        /// colliders whatever the base info chose.
        /// </summary>
        protected override ColliderInfo GetThisColliderInfo()
        {
            var info = base.GetThisColliderInfo();
            info.ColliderType = ColliderType.Solid;
            return info;
        }

        /// <summary>
        /// Without a rule record, any element passing IsOpeningPipe is a candidate. With a record,
        /// the base rule matching decides.
        /// </summary>
        protected override bool FilterByRule(ElemWrap elem)
        {
            if (RuleRecord == null)
            {
                return elem.Elem.IsOpeningPipe();
            }
            else
            {
                return base.FilterByRule(elem);
            }
        }

        #region Check
        /// <summary>
        /// 在Check方法调用开始时清空值
        /// </summary>
        private void ClearOpeningData()
        {
            // These are cleared together. _isRound and _isCasing are memoized per candidate, so
            // keeping them would carry one pipe's family flags over to the next candidate.
            OpeningData = null;
            _isRound = null;
            _isCasing = null;
        }

        public override bool Check(ElemWrap other)
        {
            // Returns true only when an opening should be produced for this host and other. On
            // true, OpeningData describes the opening.
            other.AssertNotNull("other");
            ClearError();
            OtherElem = other;
            //Insulation
            OtherInsulationElem = null;
            // Insulation is wrapped only when the rule counts it. The wrap reuses the candidate's
            // link instance wrap, and a pipe without insulation leaves OtherInsulationElem null.
            if (RuleInsulation())
            {
                InsulationLiningBase otherInsulation = other.Insulation;
                if (otherInsulation != null)
                    OtherInsulationElem = ElemWrap.Create(otherInsulation, other.LinkInstanceWrap);
            }

            // Must run before CheckDetail, because the geometry routines replace OpeningData and
            // the size helpers read the memoized flags.
            ClearOpeningData();
            if (Detect != null)
            {
                var rule = Detect.Rule as OpeningRule;
                // Under a temporary rule, a pair that already has an opening body in this
                // document's cache is rejected before any geometry is computed.
                if (rule != null && rule.IsTemp)
                {
                    var cache = OpeningManager.GetCache(Detect.DocGuid);
                    var openingBody = cache.FindByHostAndPipe(Elem, other);
                    if (openingBody != null)
                        return false;
                }
            }
            if (!CheckDetail(other))
            {
                return false;
            }

            // Runs only after the geometry succeeded. For a linked host outside update mode, the
            // host document's cache decides: true only when no body exists yet for the pair. On a
            // false result here, OpeningData stays filled.
            if (Elem.IsLinked && !IsUpdatingCheck)
            {
                var cache = OpeningManager.GetCache(Elem.HostDocGuid);
                var openingBody = cache.FindByHostAndPipe(Elem, other);
                return openingBody == null;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a geometry routine has filled OpeningData, and then also sets its
        /// level. Candidates that are neither MEP curves nor family instances are rejected.
        /// </summary>
        private bool CheckDetail(ElemWrap a)
        {
            // A host is never checked against itself.
            if (a.Id == Elem.Id)
                return false;
            if (!FilterByOutline(a))
                return false;

            var aMepCurve = a.Elem as MEPCurve;
            if (aMepCurve == null)
            {
                // Fittings and other family instances skip the MEP-curve path and are handled by
                // the connector-pair logic in CheckSolidHost.
                return (a.Elem is FamilyInstance) && CheckSolidHost(a);
            }

            // Stacked walls and update mode skip the collider pre-check. For other hosts the
            // pipe's line collider must hit the host's solid collider. A null result
            // (undetermined) is treated the same as no hit.
            var builtInCategory = (BuiltInCategory) Elem.Category.Id.IntegerValue;
            if (builtInCategory != BuiltInCategory.OST_StackedWalls && !IsUpdatingCheck)
            {
                var entityCollider = GetThisCollider();
                if (entityCollider == null)
                    return false;
                var lineCollider = a.GetLineCollider();
                if (lineCollider == null)
                    return false;
                var exactCheck = entityCollider.Check(lineCollider);
                if (exactCheck == null)
                {
                    return false;
                }
                if (exactCheck == false)
                {
                    return false;
                }
            }

            // Walls go through CheckWall and solid hosts through CheckSolid. Any other host type
            // throws NotSupportedException rather than returning false.
            var wall = Elem.Elem as Wall;
            if (wall != null)
            {
                if (!CheckWall(Elem, a))
                    return false;
            }
            else if (IsSolidHost(Elem.Elem))
            {
                if (!CheckSolid(Elem, a))
                    return false;
            }
            else
            {
                throw new NotSupportedException("不支持该构件类型生成孔洞。");
            }

            //孔洞就近创建，尽量不要以附连的构件为Level
            ElementId levelId = a.IsLinked ? null : a.GetLevelId(IsUpdatingCheck);
            if (!ElementIdUtils.IsValid(levelId))
                levelId = Elem.IsLinked ? null : Elem.GetLevelId(IsUpdatingCheck);
            OpeningData.LevelId = levelId;
            return true;
        }

        /// <summary>
        /// 管道尺寸参数检测
        /// </summary>
        /// <param name="pipe"></param>
        private void CheckPipeSize(ElemWrap pipe)
        {
            // For round pipe or conduit with a casing family, the diameter is snapped through the
            // lookup table. Every other pipe has all three sizes rounded up to the species step.
            // OpeningData must already hold the raw sizes.
            pipe.AssertNotNull("pipe");
            var pipeElem = pipe.Elem as MEPCurve;
            pipeElem.AssertNotNull("pipeElem");
            var instanceCategory = OpeningConfig.GetOpeningPipeType(pipe.BuiltInCategory);
            if ((instanceCategory == OpeningPipeType.Pipe || instanceCategory == OpeningPipeType.Conduit)
                && IsCasing(pipe) && IsRoundPipe(pipe))
            {
                var type = GetLookupTableType(instanceCategory);
                var lookupTable = LookupTableManager.GetTable(type);
                // Reference diameter of the pipe: the insulated size when the rule counts
                // insulation, otherwise the outside size.
                var diameter = pipeElem.GetDiameterForOpening(RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
                var diff = OpeningData.Diameter - diameter;
                var notReallyMax = OpeningData.Diameter;
                // Tolerance bands keep a slight enlargement from pushing the lookup to a larger
                // entry. The bands are 3 mm below 50 mm, 5 mm below 100 mm, 10 mm below 200 mm,
                // and 10 percent above that. Example: an 80 mm pipe with an 84 mm opening has diff
                // 4 ≤ 5, so the lookup key is 80. At 90 mm the diff is 10, so 90 is used. A
                // negative diff also falls back to the pipe diameter.
                if (diameter.LessThan(50d.UnitMmToFt()))
                {
                    if (diff.LessOrEqual(3d.UnitMmToFt()))
                    {
                        notReallyMax = diameter;
                    }
                }
                else if (diameter.LessThan(100d.UnitMmToFt()))
                {
                    if (diff.LessOrEqual(5d.UnitMmToFt()))
                    {
                        notReallyMax = diameter;
                    }
                }
                else if (diameter.LessThan(200d.UnitMmToFt()))
                {
                    if (diff.LessOrEqual(10d.UnitMmToFt()))
                    {
                        notReallyMax = diameter;
                    }
                }
                else
                {
                    var tenPercent = diameter * 0.1;
                    if (diff.LessOrEqual(tenPercent))
                    {
                        notReallyMax = diameter;
                    }
                }

                // The table result is written to diameter, width and height alike, so a casing
                // opening is square in its sizes. The early return skips step rounding.
                var notReallyUpperDiameter = lookupTable.Lookup(type, notReallyMax, 0);
                OpeningData.Diameter = notReallyUpperDiameter;
                OpeningData.Width = notReallyUpperDiameter;
                OpeningData.Height = notReallyUpperDiameter;
                return;
            }

            // Non-casing or non-round pipes take the step size configured for the pipe's opening
            // species, in millimetres.
            var entitySpecies = pipeElem.GetOpeningSpecies();
            var sizeStep = SizeStepConfig.GetStepSize(entitySpecies, DisplayUnitType.DUT_MILLIMETERS);
            ceilingSize(sizeStep);
        }

        /// <summary>
        /// The step is converted from its display unit to Revit's internal feet. Width, height and
        /// diameter are then each raised by GetCeiling on that step. With a 10 mm step, a 123 mm
        /// width would become 130 mm.
        /// </summary>
        private void ceilingSize(double size, DisplayUnitType stepDut = DisplayUnitType.DUT_MILLIMETERS)
        {
            var sizeFt = Autodesk.Revit.DB.UnitUtils.Convert(size, stepDut, DisplayUnitType.DUT_DECIMAL_FEET);
            OpeningData.Width = OpeningData.Width.GetCeiling(sizeFt);
            OpeningData.Height = OpeningData.Height.GetCeiling(sizeFt);
            OpeningData.Diameter = OpeningData.Diameter.GetCeiling(sizeFt);
        }

        /// <summary>
        /// Returns true only if OpeningData was filled for this wall, or for one member of a
        /// stacked wall. Non-orthogonal walls go through the generic solid path, which does its own
        /// size rounding.
        /// </summary>
        public bool CheckWall(ElemWrap wall, ElemWrap pipe)
        {
            var curCat = wall.BuiltInCategory;

            var pipeLine = pipe.GetLine(IsUpdatingCheck);
            // A pipe that IsVertical accepts with a π/6 tolerance is not treated as crossing a
            // wall, whatever the wall's shape.
            if (pipeLine.Direction.IsVertical(Math.PI / 6))
                return false;

            if (curCat == BuiltInCategory.OST_StackedWalls)
            {
                if (!CheckStackedWall(wall, pipe))
                    return false;
            }
            else
            {
                if (IsOrthogonal())
                {
                    var wallCurve = wall.GetCurve(IsUpdatingCheck);
                    if (wallCurve is Line)
                    {
                        if (!CheckLineWall(wall, pipe))
                            return false;
                    }
                    else if (wallCurve is Arc)
                    {
                        if (!CheckWallArc(wall, pipe))
                            return false;
                    }
                    else
                    {
                        throw new NotSupportedException("不支持该类型的墙生成孔洞。");
                    }
                    // Runs after the line or arc routine has created OpeningData, because it
                    // rounds the sizes that routine wrote.
                    CheckPipeSize(pipe);
                    return true;
                }
                return CheckSolid(wall, pipe);
            }

            // Reached only when a stacked-wall member accepted the pipe.
            return true;
        }

        /// <summary>
        /// Tries each member wall in order, resolving ids in the link document when the wall is
        /// linked. The first member that CheckWall accepts becomes OpeningHost, and its OpeningData
        /// is kept.
        /// </summary>
        public bool CheckStackedWall(ElemWrap wall, ElemWrap pipe)
        {
            var curCat = (BuiltInCategory) wall.Category.Id.IntegerValue;
            //OST_StackedWalls                    -2003500
            var memberId = (wall.Elem as Wall)?.GetStackedWallMemberIds();
            foreach (var id in memberId)
            {
                ElemWrap eachWrap;
                if (wall.IsLinked)
                {
                    var linkElem = wall.LinkInstanceWrap.LinkDocument.GetElement(id);
                    eachWrap = ElemWrap.Create(linkElem, wall.LinkInstanceWrap);
                }
                else
                {
                    eachWrap = ElemWrap.Create(wall.HostDocument.GetElement(id));
                }
                var b = CheckWall(eachWrap, pipe);
                if (b)
                {
                    OpeningHost = eachWrap;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Kinds treated as solid hosts. Only these reach CheckSolid in CheckDetail and map to
        /// OpeningGenus.Solid.
        /// </summary>
        private bool IsSolidHost(Element a)
        {
            return
                a.IsFloor()
                || a.IsRoof()
                || a.IsCeiling()
                || a.IsStructuralFraming()
                || a.IsColumn();
        }

        #region CheckLine
        /// <summary>
        /// 与直线墙相交
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private bool CheckLineWall(ElemWrap wall, ElemWrap pipe)
        {
            // Finds where the pipe crosses the two side faces of a straight wall. Both crossings
            // on the real pipe mean a full pass. One crossing means the pipe ends inside the wall,
            // which is accepted only when the crossing midpoint lies on the pipe and that pipe end
            // has a physical connection.
            var wallElem = wall.Elem as Wall;
            var pipeElem = pipe.Elem as MEPCurve;
            var solid = GetSolid(wall);
            if (!solid.IsValid())
                return false;
            var pipeLine = pipe.GetLine(IsUpdatingCheck);

            // Orientation is the wall's face normal. For a linked wall it is moved into host
            // coordinates, so it can be compared with the pipe line.
            XYZ widthDir = wallElem.Orientation;
            if (wall.IsLinked)
                widthDir = wall.LinkInstanceWrap.GetTransform(IsUpdatingCheck).OfVector(widthDir);

            //与墙厚方向不垂直的面
            var faces = new List<Face>();
            foreach (Face face in solid.Faces)
            {
                var planarFace = face as PlanarFace;
                // Keeps non-planar faces and planar faces whose normal is not perpendicular to the
                // width direction. End faces and top or bottom faces of a straight wall drop out,
                // which leaves the two side faces.
                if (planarFace == null || !planarFace.FaceNormal.IsPerpendicularTo(widthDir, Math.PI / 6))
                    faces.Add(face);
            }
            // Without at least two kept faces there is no pair of sides to span.
            if (faces.Count < 2)
                return false;

            var endPoints = GetIntersectWithFaceLine(faces, pipeLine, widthDir);
            if (endPoints == null)
                return false;
            var exPipeLine = LineUtils.Extend(pipeLine, ExtendLength, ExtendLength);
            var exEndPoints = GetIntersectWithFaceLine(faces, exPipeLine, widthDir);
            // If even the extended line meets the wall at a single point, there is no thickness to
            // open.
            if (exEndPoints.First.AlmostEquals(exEndPoints.Second))
                return false;
            // Example: a pipe that stops 50 mm inside a 200 mm wall hits only the entry face. That
            // single crossing matches one extended crossing, so exactly one flag is true and the
            // partial branch is taken.
            var first = endPoints.First.AlmostEquals(exEndPoints.First);
            var second = endPoints.Second.AlmostEquals(exEndPoints.Second);
            if (!first && !second)
                return false;
            var wallLine = wall.GetLine(IsUpdatingCheck);
            // Full pass: sizing uses the extended crossings, which coincide with the real ones
            // here.
            if (first && second)
            {
                CheckLineWallExt(exEndPoints, pipe, wallLine, widthDir);
                return true;
            }

            var middlePoint = XyzPointUtils.GetMidpoint(exEndPoints.First, exEndPoints.Second);
            if (!pipeLine.Contains(middlePoint, Constants.Epsilon))
                return false;
            // The vector points from the matched face toward the unmatched one, so
            // GetEndPointByDirection picks the pipe end lying inside the wall.
            var vector = first ? exEndPoints.Second - exEndPoints.First : exEndPoints.First - exEndPoints.Second;
            var refPoint = pipeLine.GetEndPointByDirection(vector);
            // The partial case is accepted only when that inner end connects physically to another
            // element.
            var adj = pipeElem.GetAdjacentAt(refPoint, Constants.Epsilon, ConnectorType.Physical);
            if (adj == null)
                return false;
            var faceInstance = adj.Item1 as FamilyInstance;
            var linkList = faceInstance.GetAdjacent(ConnectorType.Physical);
            var count = linkList.RemoveAll(x => x.Item1.Id == pipeElem.Id);

            // Sizing uses the extended crossings, so the opening spans the full wall thickness and
            // not only the part the pipe reaches.
            CheckLineWallExt(exEndPoints, pipe, wallLine, widthDir);
            return true;
        }

        /// <summary>
        /// Creates a new OpeningData for a straight wall from two face crossings. The top direction
        /// is the wall line crossed with the wall normal, which is vertical for a horizontal wall
        /// line. Width and height grow by the crossings' offset along the wall and along that top
        /// direction.
        /// </summary>
        private void CheckLineWallExt(RPair<XYZ, XYZ> endPointPair, ElemWrap pipe, Line wallLine, XYZ wallOrientation)
        {
            endPointPair.AssertNotNull(nameof(endPointPair));
            pipe.AssertNotNull(nameof(pipe));
            wallLine.AssertNotNull(nameof(wallLine));
            wallOrientation.AssertNotNull(nameof(wallOrientation));

            var midPoint = (endPointPair.First + endPointPair.Second) / 2;
            var direction = wallLine.Direction.CrossProduct(wallOrientation);
            // Item1, Item3 and Item5 of this tuple are used below as width, height and diameter
            // measured in the wall frame.
            var sectionSize = GetPipeSectionSize(pipe, wallLine.Direction, direction);
            var deltaX = endPointPair.First.DistanceOnVector(endPointPair.Second, wallLine.Direction);
            var deltaY = endPointPair.First.DistanceOnVector(endPointPair.Second, direction);
            var vector = endPointPair.Second - endPointPair.First;
            var length = vector.GetLength();
            var verticalAngle = vector.AcuteAngleTo(wallOrientation);
            // Extra diameter from skew. A 200 mm wall crossed 30 degrees off its normal gives a
            // segment of about 231 mm, and sin 30° adds about 115 mm.
            var verticalLength = length * Math.Sin(verticalAngle);

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Position = midPoint;
            OpeningData.TopDirection = direction;
            OpeningData.Direction = wallOrientation;
            // Length is the wall thickness as the crossing points' distance along the wall normal,
            // not the slanted segment length.
            OpeningData.Length = endPointPair.First.DistanceOnVector(endPointPair.Second, wallOrientation);
            OpeningData.Width = sectionSize.Item1 + deltaX;
            OpeningData.Height = sectionSize.Item3 + deltaY;
            OpeningData.Diameter = sectionSize.Item5 + verticalLength;
            OpeningData.Orthogonal = IsOrthogonal();
        }

        /// <summary>
        /// 获取与墙面相交的两端点
        /// </summary>
        /// <param name="a"></param>
        /// <param name="line"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private RPair<XYZ, XYZ> GetIntersectWithFaceLine(ICollection<Face> a, Line line, XYZ direction)
        {
            // Takes the first hit of each face the line overlaps. No hit returns null. One hit
            // returns the same point twice, which callers reject or treat as a partial crossing.
            // Several hits return the two extremes ordered along direction.
            var secPoints = new List<XYZ>();
            foreach (var face in a)
            {
                var compRes = face.Intersect(line, out IntersectionResultArray resultArray);
                switch (compRes)
                {
                    case SetComparisonResult.Overlap:
                        var p = resultArray[0]?.XYZPoint;
                        secPoints.Add(p);
                        break;
                }
            }
            switch (secPoints.Count)
            {
                case 0:
                    return null;
                case 1:
                    return RPair.Create(secPoints[0], secPoints[0]);
                default:
                    return secPoints.MinMaxBy(PointDirectionComparer.Create(direction));
            }
        }

        /// <summary>
        /// 找圆柱面。IsCurved、IsRound
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        private RPair<CylindricalFace, CylindricalFace> GetTwoCylinderFace(ElemWrap wall)
        {
            // Needs the wall's location arc and exactly two cylindrical faces with vertical axes;
            // anything else returns null. The pair is ordered by radius, so First is the inner
            // face and Second the outer one.
            wall.AssertNotNull(nameof(wall));
            var arc = wall.Elem.GetArc();
            if (arc == null)
                return null;
            var solid = GetSolid(wall);
            if (!solid.IsValid())
                return null;
            var outerFaces = new List<CylindricalFace>();
            foreach (Face face in solid.Faces)
            {
                if (face is CylindricalFace cf && cf.Axis.IsVertical())
                    outerFaces.Add(cf);
            }
            if (outerFaces.Count != 2)
                return null;
            CylindricalFace face1 = outerFaces[0];
            CylindricalFace face2 = outerFaces[1];
            var radius1 = outerFaces[0].get_Radius(0).GetLength();
            var radius2 = outerFaces[1].get_Radius(0).GetLength();
            if (radius1.Compare(radius2) > 0)
            {
                var temp = face1;
                face1 = face2;
                face2 = temp;
            }
            return RPair.Create(face1, face2);
        }

        /// <summary>
        /// 与弧线形墙相交
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private bool CheckWallArc(ElemWrap wall, ElemWrap pipe)
        {
            // Arc-wall counterpart of the straight-wall check. The pipe must meet a vertical
            // cylinder through the wall's location arc without being tangent. It is then
            // intersected with the inner and outer faces, and the partial case gets the same
            // extension and connection test as the straight wall.
            var wallElem = wall.Elem as Wall;
            var pipeElem = pipe.Elem as MEPCurve;
            var wallArc = wallElem.GetArc().Clone() as Arc;
            if (wall.IsLinked)
                wallArc = wallArc.CreateTransformed(wall.LinkInstanceWrap.Transform) as Arc;
            // The frame is put at z = 0 with world axes, so the surface is an upright cylinder
            // with the arc's radius around the arc's center.
            var frame = new Frame(new XYZ(wallArc.Center.X, wallArc.Center.Y, 0), XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            var cylindricalSurface = CylindricalSurface.Create(frame, wallArc.Radius);
            var width = wallElem.Width;
            var pipeLine = pipe.GetLine(IsUpdatingCheck);
            IList<XYZ> groundPoints;
            var intersection = cylindricalSurface.Intersect(pipeLine, width, out groundPoints);
            if (groundPoints.IsEmpty())
                return false;
            if (intersection == LineCircleRelation.Tangent)
                return false;
            var outFaces = GetTwoCylinderFace(wall);
            if (outFaces == null)
                return false;
            var interPoints = GetIntersectWithCylinderFaces(outFaces, pipeLine);
            if (interPoints.IsAllNull())
                return false;
            // Both faces hit means a full pass. Length and InnerFaceRadius are set after
            // CheckWallArcExt, because that call replaces OpeningData.
            if (interPoints.First != null && interPoints.Second != null)
            {
                //完全相交就结束了。
                CheckWallArcExt(interPoints, pipe, wallArc, groundPoints);
                OpeningData.Length = wallElem.Width;
                OpeningData.InnerFaceRadius = outFaces.First.get_Radius(0).GetLength();
                return true;
            }

            var exPipeLine = LineUtils.Extend(pipeLine, ExtendLength, ExtendLength);
            var exInterPoints = GetIntersectWithCylinderFaces(outFaces, exPipeLine);
            if (exInterPoints.First == null || exInterPoints.Second == null)
                return false;
            // exVector runs from the inner to the outer crossing. When the inner face was missed,
            // it is flipped so it points toward the face the pipe fails to reach, which is where
            // the inner pipe end lies.
            var exVector = exInterPoints.Second - exInterPoints.First;
            if (interPoints.First == null)
                exVector = -exVector;
            var refPoint = pipeLine.GetEndPointByDirection(exVector);
            var adj = pipeElem.GetAdjacentAt(refPoint, Constants.Epsilon, ConnectorType.Physical);
            if (adj == null)
                return false;
            var faceInstance = adj.Item1 as FamilyInstance;
            var linkList = faceInstance.GetAdjacent(ConnectorType.Physical);

            var count = linkList.RemoveAll(x => x.Item1.Id == pipeElem.Id);

            CheckWallArcExt(exInterPoints, pipe, wallArc, groundPoints);

            OpeningData.Length = wallElem.Width;
            var r = outFaces.First.get_Radius(0).GetLength();
            OpeningData.InnerFaceRadius = r;
            return true;
        }

        /// <summary>
        /// Positions the opening at the location-arc crossing that lies on the face-to-face segment
        /// within CollisionTolerance. The direction is the horizontal radius through that point,
        /// and width and height are measured along the arc tangent and the vertical. Length is left
        /// for the caller.
        /// </summary>
        private void CheckWallArcExt(Pair<XYZ, XYZ> endPointPair, ElemWrap pipe, Arc wallArc, IList<XYZ> centerFaceIntersectList)
        {
            pipe.AssertNotNull(nameof(pipe));
            wallArc.AssertNotNull(nameof(wallArc));
            centerFaceIntersectList.AssertNotNull(nameof(centerFaceIntersectList));

            var pipeLine = Line.CreateBound(endPointPair.First, endPointPair.Second);
            var pointOnCurve = centerFaceIntersectList.FirstOrDefault(a => pipeLine.Contains(a, Constants.CollisionTolerance));
            var pointOnCurveNotNull = new XYZ(wallArc.Center.X, wallArc.Center.Y, pointOnCurve.Z);
            var perp = (pointOnCurve - pointOnCurveNotNull).Normalize();
            var lineDir = perp.CrossProduct(XYZ.BasisZ);

            var delta = GetPipeSectionSize(pipe, lineDir, XYZ.BasisZ);
            var deltaX = endPointPair.First.DistanceOnVector(endPointPair.Second, lineDir);
            var deltaY = endPointPair.First.DistanceOnVector(endPointPair.Second, XYZ.BasisZ);
            var vector = endPointPair.Second - endPointPair.First;
            var length = vector.GetLength();
            var verticalAngle = vector.AcuteAngleTo(perp);
            var verticalLength = length * Math.Sin(verticalAngle);
            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Direction = perp;
            OpeningData.TopDirection = XYZ.BasisZ;
            OpeningData.Width = delta.Item1 + deltaX;
            OpeningData.Height = delta.Item3 + deltaY;
            OpeningData.Diameter = delta.Item5 + verticalLength;
            OpeningData.Position = pointOnCurve;
            OpeningData.Orthogonal = IsOrthogonal();
        }

        /// <summary>
        /// 管线与内外两个圆柱面的交点
        /// </summary>
        /// <param name="cylindricalFacePair"></param>
        /// <param name="pipeLine"></param>
        /// <returns></returns>
        private Pair<XYZ, XYZ> GetIntersectWithCylinderFaces(RPair<CylindricalFace, CylindricalFace> cylindricalFacePair, Line pipeLine)
        {
            // A face yields a point only when the line meets it exactly once. No hit or a double
            // hit leaves that side null, and both sides may be null.
            cylindricalFacePair.AssertNotNull(nameof(cylindricalFacePair));
            pipeLine.AssertNotNull(nameof(pipeLine));
            XYZ firstPoint = null;
            XYZ secondPoint = null;
            IntersectionResultArray resultArray;
            var compRes = cylindricalFacePair.First.Intersect(pipeLine, out resultArray);
            if (compRes == SetComparisonResult.Overlap && resultArray.Size == 1)
                firstPoint = resultArray[0].XYZPoint;
            compRes = cylindricalFacePair.Second.Intersect(pipeLine, out resultArray);
            if (compRes == SetComparisonResult.Overlap && resultArray.Size == 1)
                secondPoint = resultArray[0].XYZPoint;
            return Pair.Create(firstPoint, secondPoint);
        }
        #endregion

        #region CheckSolid

        /// <summary>
        /// Generic host path: face crossings on the real and extended pipe lines, with the same
        /// full-pass and partial-pass rules as the straight wall. The full pass sizes from the real
        /// crossings; the partial pass sizes from the extended ones.
        /// </summary>
        private bool CheckSolidExt(Solid solid, ElemWrap pipe)
        {
            solid.AssertNotNull(nameof(solid));
            pipe.AssertNotNull(nameof(pipe));

            var pipeElem = pipe.Elem as MEPCurve;
            var pipeLine = pipe.GetLine(IsUpdatingCheck);
            var endPointPair = GetEndPointPair(solid, pipeLine);
            if (endPointPair == null)
                return false;
            var exPipeLine = LineUtils.Extend(pipeLine, ExtendLength, ExtendLength);
            var exPairEndPoint = GetEndPointPair(solid, exPipeLine);
            // A single crossing on the extended line means the solid has no thickness along the
            // pipe.
            if (exPairEndPoint.First.First.AlmostEquals(exPairEndPoint.Second.First))
                return false;
            var first = endPointPair.First.First.AlmostEquals(exPairEndPoint.First.First);
            var second = endPointPair.Second.First.AlmostEquals(exPairEndPoint.Second.First);
            if (!first && !second)
                return false;
            if (first && second)
            {
                CheckSolidExt(endPointPair, pipe);
                return true;
            }

            // If the lower crossing along the pipe direction matched, the pipe stops before the
            // far face, so its inner end lies forward along the pipe. Otherwise it lies backward.
            var vector = first ? pipeLine.Direction : -pipeLine.Direction;
            var middlePoint = ((exPairEndPoint.First.First + exPairEndPoint.Second.First) / 2);
            //中点在原始的Line上，说明管被Solid完全贯穿
            var isEnclosed = pipeLine.Contains(middlePoint, Constants.Epsilon);
            if (!isEnclosed)
                return false;
            var refPoint = pipeLine.GetEndPointByDirection(vector);
            var adj = pipeElem.GetAdjacentAt(refPoint, Constants.Epsilon, ConnectorType.Physical);
            if (adj == null)
                return false;
            var faceInstance = adj.Item1 as FamilyInstance;

            var linkList = faceInstance.GetAdjacent(ConnectorType.Physical);
            var count = linkList.RemoveAll(x => x.Item1.Id == pipeElem.Id);

            CheckSolidExt(exPairEndPoint, pipe);
            return true;
        }

        private RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> GetEndPointPairInCurve(Solid solid, Line line)
        {
            var fnRes = solid.FacesIntersectWithCurve(line);
            if (fnRes.Count < 2)
                return null;
            //支持线穿孔洞
            var options = new SolidCurveIntersectionOptions();
            options.ResultType = SolidCurveIntersectionMode.CurveSegmentsInside;
            var faceInstance = solid.IntersectWithCurve(line, options);
            var tempList = new List<RPair<XYZ, Face>>();
            foreach (var t in faceInstance)
            {
                var point1 = t.GetEndPoint(0);
                var point2 = t.GetEndPoint(1);
                var first = fnRes.FirstOrDefault(x => x.First.AlmostEquals(point1));
                if (first == null)
                    continue;
                var second = fnRes.FirstOrDefault(x => x.First.AlmostEquals(point2));
                if (second == null)
                    continue;
                tempList.Add(first);
                tempList.Add(second);
            }
            if (tempList.Count < 2)
                return null;
            var minMaxPoints = tempList.MinMaxBy(x => x.First, PointDirectionComparer.Create(line.Direction));
            return minMaxPoints;
        }

        /// <summary>
        /// Face crossings with their faces. Zero returns null, one is duplicated, and more return
        /// the two extremes along the line direction. It also works with the unbound lines used for
        /// fittings.
        /// </summary>
        private RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> GetEndPointPair(Solid solid, Line line)
        {
            var fnRes = solid.FacesIntersectWithCurve(line);
            switch (fnRes.Count)
            {
                case 0:
                    return null;
                case 1:
                    return RPair.Create(fnRes[0], fnRes[0]);
                default:
                    var minMaxPoints = fnRes.MinMaxBy(x => x.First, PointDirectionComparer.Create(line.Direction));
                    return minMaxPoints;
            }
        }

        /// <summary>
        /// Orders the crossings by height, so Direction runs from the lower to the upper point. It
        /// then fills the sizes, rounds them, pushes each end outward where the pipe meets a planar
        /// face obliquely, and sets position and length from the extended ends.
        /// </summary>
        private void CheckSolidExt(RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> endPointPair, ElemWrap pipe)
        {
            endPointPair.AssertNotNull(nameof(endPointPair));
            pipe.AssertNotNull(nameof(pipe));
            var first = endPointPair.First.First;
            var firstFace = endPointPair.First.Second;
            var second = endPointPair.Second.First;
            var secondFace = endPointPair.Second.Second;
            var pipeLine = pipe.GetLine(IsUpdatingCheck);
            var pipeMepCurve = pipe.Elem as MEPCurve;

            if (first.Z > second.Z)
            {
                var temp = first;
                first = second;
                second = temp;

                Face faceT = firstFace;
                firstFace = secondFace;
                secondFace = faceT;
            }

            #region 碰撞检测算法

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Direction = second - first;
            OpeningData.Orthogonal = IsOrthogonal();

            // Round pipes use equal width and height. Casing round pipe or conduit take the
            // opening diameter, and others take the plain diameter, both with insulation when the
            // rule counts it.
            if (pipeMepCurve.IsRound()) //圆管
            {
                var instanceCategory = OpeningConfig.GetOpeningPipeType(pipe.BuiltInCategory);
                if ((instanceCategory == OpeningPipeType.Pipe || instanceCategory == OpeningPipeType.Conduit)
                    && IsCasing(pipe) && IsRoundPipe(pipe))
                {
                    OpeningData.Diameter = pipeMepCurve.GetDiameterForOpening(RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
                }
                else
                {
                    OpeningData.Diameter = pipeMepCurve.GetDiameter(RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
                }
                OpeningData.Width = OpeningData.Diameter;
                OpeningData.Height = OpeningData.Diameter;
            }
            else //方管、椭圆形管
            {
                OpeningData.Width = pipeMepCurve.GetWidth(RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
                OpeningData.Height = pipeMepCurve.GetHeight(RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
                // Rectangular and oval ducts use the diagonal as diameter. A 400 × 300 duct gives
                // 500.
                OpeningData.Diameter = Math.Sqrt(OpeningData.Width * OpeningData.Width + OpeningData.Height * OpeningData.Height);
            }

            //孔洞尺寸，套管风管变截面
            CheckPipeSize(pipe);
            #endregion

            // A face whose normal is parallel to the pipe is met square, so no extension is added.
            // The section is sized from OpeningData, so CheckPipeSize must run first.
            double firstDelta = 0;
            ISection firstSection = null;
            if (firstFace is PlanarFace pf && !pf.FaceNormal.IsParallelTo(pipeLine.Direction))
            {
                var angle = pipeLine.AngleTo(pf);
                var mainDir = pf.FaceNormal.CrossProduct(pipeLine.Direction).Normalize();
                var height = mainDir.CrossProduct(pf.FaceNormal).Normalize();
                firstSection = GetSectionFor(pipe);
                var firstSectionSize = GetSectionSize(firstSection, mainDir, height);
                // Half of the section's extent across the face tilt, scaled by the cosine of
                // AngleTo, is added at this end.
                firstDelta = firstSectionSize.Item3 * Math.Cos(angle) / 2;
            }

            double secondDelta = 0;
            if (secondFace is PlanarFace pf2 && !pf2.FaceNormal.IsParallelTo(pipeLine.Direction))
            {
                var angle = pipeLine.AngleTo(pf2);
                var mainDir = pf2.FaceNormal.CrossProduct(pipeLine.Direction).Normalize();
                var height = mainDir.CrossProduct(pf2.FaceNormal).Normalize();
                // The section is built once and reused for the second face; GetSectionSize resizes
                // it from OpeningData each time.
                if (firstSection == null)
                    firstSection = GetSectionFor(pipe);
                var firstSectionSize = GetSectionSize(firstSection, mainDir, height);
                secondDelta = firstSectionSize.Item3 * Math.Cos(angle) / 2;
            }

            var extend = XyzPointUtils.Extend(first, second, firstDelta, secondDelta);
            var extendFirst = extend.First;
            var extendSecond = extend.Second;

            var position = (extendFirst + extendSecond) / 2;
            OpeningData.Position = position;
            var distance = extendFirst.DistanceTo(extendSecond);
            // The length is the distance between the extended ends, rounded up by KeepStepOneMm.
            OpeningData.Length = KeepStepOneMm(distance);
            OpeningData.TopDirection = pipe.GetSelfDirection(RevitOrient.Top);
        }

        /// <summary>
        /// Rounds a length in feet up by GetCeiling on one millimetre expressed in feet. For
        /// example, 203.4 mm becomes 204 mm.
        /// </summary>
        private static double KeepStepOneMm(double val)
        {
            return val.GetCeiling(0.0032808398950131233);
        }

        /// <summary>
        /// Rejects hosts whose solid is not valid, then defers to the pipe-level solid check.
        /// </summary>
        private bool CheckSolid(ElemWrap elemWrap, ElemWrap pipe)
        {
            elemWrap.AssertNotNull(nameof(elemWrap));
            pipe.AssertNotNull(nameof(pipe));

            var solid = GetSolid(elemWrap);
            if (!solid.IsValid())
                return false;

            if (CheckSolidExt(solid, pipe))
                return true;
            return false;
        }

        /// <summary>
        /// Normal checks use GetUnionSolid. Update mode uses GetUnionOriginalSolid instead.
        /// </summary>
        private Solid GetSolid(ElemWrap elemWrap)
        {
            elemWrap.AssertNotNull(nameof(elemWrap));
            elemWrap.Elem.AssertNotNull("Elem");
            if (!IsUpdatingCheck)
                return elemWrap.GetUnionSolid(IsUpdatingCheck);
            return elemWrap.GetUnionOriginalSolid(IsUpdatingCheck);
        }
        #endregion

        #endregion

        /// <summary>
        /// Creates a detector for another host that shares this Detect. The constructor validates
        /// the given record through SetRuleRecord.
        /// </summary>
        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new DetectOneOpening((ElemWrap)elem, Detect, record);
        }

        #region GetSection
        /// <summary>
        /// Memo for IsCasing, reset by ClearOpeningData at the start of every Check.
        /// </summary>
        private bool? _isCasing;
        /// <summary>
        /// In update mode the flag comes from UpdatingOpening. Otherwise it comes from the
        /// configured family for the pipe type and the rule record's family name, so RuleRecord
        /// must be an OpeningRuleRecord here.
        /// </summary>
        private bool IsCasing(ElemWrap pipe)
        {
            pipe.AssertNotNull(nameof(pipe));
            if (_isCasing != null)
                return _isCasing.Value;
            if (IsUpdatingCheck)
            {
                UpdatingOpening.AssertNotNull(nameof(UpdatingOpening));
                _isCasing = UpdatingOpening.IsCasing();
                return _isCasing.Value;
            }
            var openingRuleRecord = RuleRecord as OpeningRuleRecord;
            var instanceCategory = OpeningConfig.GetOpeningPipeType(pipe.BuiltInCategory);
            var family = OpeningConfig.GetFamily(instanceCategory, openingRuleRecord.FamilyName);
            _isCasing = family.IsCasing;
            return _isCasing.Value;
        }

        /// <summary>
        /// Memo for IsRoundPipe, reset by ClearOpeningData. The family-instance branch below
        /// returns without storing into it.
        /// </summary>
        private bool? _isRound;
        /// <summary>
        /// MEP curves take the configured family's round flag. Family instances count as round only
        /// when their first opposite connector pair is round on both ends. Any other element type
        /// throws.
        /// </summary>
        private bool IsRoundPipe(ElemWrap pipe)
        {
            {
                if (_isRound != null)
                    return _isRound.Value;
                if (IsUpdatingCheck)
                {
                    UpdatingOpening.AssertNotNull(nameof(UpdatingOpening));
                    _isRound = UpdatingOpening.IsRound();
                    return _isRound.Value;
                }
            }
            {
                Element elem = pipe.Elem;
                switch (elem)
                {
                    case MEPCurve mepC:
                        var instanceCategory = OpeningConfig.GetOpeningPipeType(pipe.BuiltInCategory);
                        var openingRuleRecord = RuleRecord as OpeningRuleRecord;
                        var family = OpeningConfig.GetFamily(instanceCategory, openingRuleRecord.FamilyName);
                        _isRound = family.IsRound;
                        return _isRound.Value;
                    case FamilyInstance fi:
                        var connectorsList = GetVerticalConnectorPairList(pipe);
                        var connectors = connectorsList.First();
                        //没有一对圆圆，就是方方
                        if (connectors.First.Shape == ConnectorProfileType.Round &&
                            connectors.Second.Shape == ConnectorProfileType.Round)
                        {
                            return true;
                        }
                        return false;
                    default:
                        throw new ArgumentException("不支持的类型错误。");
                }
            }
        }

        /// <summary>
        /// Returns the pipe's section with insulation when the rule counts it. The second
        /// GetSection argument is true only for casing pipe or conduit. Throws when the element is
        /// not an MEP curve.
        /// </summary>
        private ISection GetSectionFor(ElemWrap elem)
        {
            var pipe = elem.Elem as MEPCurve;
            pipe.AssertNotNull("elemPipe");
            var instanceCategory = OpeningConfig.GetOpeningPipeType(elem.BuiltInCategory);
            if ((instanceCategory == OpeningPipeType.Pipe || instanceCategory == OpeningPipeType.Conduit)
                && IsCasing(elem))
            {
                return elem.GetSection(RuleInsulation() ? SizeType.Insulation : SizeType.Outside, true);
            }
            return elem.GetSection(RuleInsulation() ? SizeType.Insulation : SizeType.Outside, false);
        }

        /// <summary>
        /// 获取尺寸，如果是套管，按开孔尺寸取
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="dirMain"></param>
        /// <param name="dirHeight"></param>
        /// <returns></returns>
        private Tuple<double, double, double, double, double> GetPipeSectionSize(ElemWrap elem, XYZ dirMain,
            XYZ dirHeight)
        {
            // Casing pipe or conduit use the opening-sized section size; every other element uses
            // the plain section size. Both are measured along dirMain and dirHeight.
            var pipe = elem.Elem as MEPCurve;
            var instanceCategory = OpeningConfig.GetOpeningPipeType(elem.BuiltInCategory);
            if (instanceCategory == OpeningPipeType.Pipe || instanceCategory == OpeningPipeType.Conduit)
            {
                if (IsCasing(elem))
                    return elem.GetSectionSizeForOpening(dirMain, dirHeight, RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
            }
            return elem.GetSectionSize(dirMain, dirHeight, RuleInsulation() ? SizeType.Insulation : SizeType.Outside);
        }

        /// <summary>
        /// 仅仅考虑外形，不再理会实际管道是否为圆管。如果有尺寸信息，获取延展后的尺寸
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        private Tuple<double, double, double, double, double> GetSectionSize(ISection section, XYZ dirMain,
            XYZ dirHeight)
        {
            // Overwrites the section's dimensions with the current OpeningData sizes before
            // projecting. The passed section is mutated, and OpeningData must be set. Unknown
            // section kinds throw.
            Common.ArgumentHelperExtensions.AssertNotNull(section, "section");
            Common.ArgumentHelperExtensions.AssertNotNull(dirMain, "v1");
            Common.ArgumentHelperExtensions.AssertNotNull(dirHeight, "v2");

            switch (section)
            {
                case RoundSection rs:
                    rs.Diameter = OpeningData.Diameter;
                    break;
                case RectSection rs:
                    rs.Width = OpeningData.Width;
                    rs.Height = OpeningData.Height;
                    break;
                case OvalSection os:
                    os.Width = OpeningData.Width;
                    os.Height = OpeningData.Height;
                    break;
                default:
                    throw new NotSupportedException("不支持的截面类型。");
            }

            return section.GetSectionSizeOn(dirMain, dirHeight);
        }

        /// <summary>
        /// 是否垂直于主体
        /// </summary>
        /// <returns></returns>
        private bool IsOrthogonal()
        {
            // Order of precedence: the Orthogonal property, then true when there is no opening
            // rule record, then the record's setting, then the detect rule's setting, and finally
            // true.
            if (Orthogonal.HasValue)
                return Orthogonal.Value;
            var rule = RuleRecord as OpeningRuleRecord;
            if (rule == null)
                return true;
            if (rule.WallOpeningOrthogonal.HasValue)
                return rule.WallOpeningOrthogonal.Value;
            var rule1 = Detect?.Rule as OpeningRule;
            return rule1?.WallOpeningOrthogonal ?? true;
        }

        #endregion

        #region 结构孔洞

        /// <summary>
        /// 管件与主体相交时的孔洞
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool CheckSolidHost(ElemWrap other)
        {
            // Host path for fittings. The host must be a known genus and must intersect the
            // fitting. The fitting must have an opposite connector pair whose bounding rectangle's
            // center line crosses the host between the two connectors. Orthogonal line and arc
            // walls use wall sizing; every other accepted case goes to CheckHost.
            other.AssertNotNull(nameof(other));
            var fi = other.Elem as FamilyInstance;
            if (fi == null)
                return false;
            var genus = GetOpeningGenus(Elem);
            if (genus == OpeningGenus.None)
                return false;
            if (!CheckSolid(other))
                return false;
            //验证是否有竖直的连接件
            var connectors = GetVerticalConnectorPairList(other);
            if (connectors.IsEmpty())
                return false;

            var solid = GetSolid(Elem);
            if (!solid.IsValid())
                return false;

            // The transform is null for fittings in the host document, so connector coordinates
            // are used as they are.
            var transform = other.LinkInstanceWrap?.GetTransform(IsUpdatingCheck);
            // Insulation thickness is added to connector sizes only when the rule counts
            // insulation.
            var insulationThickness = RuleInsulation() ? MepElementUtil.GetInsulationThickness(other.Elem) : 0d;
            var faceBounding = GetValidCrossFaceBounding(connectors, insulationThickness, transform, solid);
            if (faceBounding == null)
                return false;
            // A solid-genus host with orthogonal set falls out of this switch to CheckHost as
            // well.
            if (IsOrthogonal())
            {
                switch (genus)
                {
                    case OpeningGenus.LineWall:
                        return CheckLineWall(faceBounding.Item1, faceBounding.Item2);
                    case OpeningGenus.ArcWall:
                        return CheckArcWall(faceBounding.Item1, faceBounding.Item2);
                }
            }
            CheckHost(faceBounding.Item1, faceBounding.Item2);
            return true;
        }

        /// <summary>
        /// 获取相交的端面与外框
        /// </summary>
        /// <param name="connectorPairList">连接件组合列表</param>
        /// <param name="insulationThickness">保温或外覆厚度</param>
        /// <param name="transform">是否为链接转换矩阵</param>
        /// <param name="solid">还原几何体</param>
        /// <returns>端面配对 外框</returns>
        private Tuple<RPair<RPair<XYZ, Face>, RPair<XYZ, Face>>, Rectangle3D> GetValidCrossFaceBounding(
            ICollection<Pair<Connector, Connector>> connectorPairList, double insulationThickness, Transform transform, Solid solid)
        {
            // Negative insulation throws. Each pair is tested by intersecting the unbound center
            // line of its insulated bounding rectangle with the host solid.
            connectorPairList.AssertNotNull(nameof(connectorPairList));
            if (insulationThickness.IsNegative())
                throw new ArgumentOutOfRangeException("insulationThickness");
            solid.AssertNotNull(nameof(solid));
            //收集相交的外框
            var faceBoundingList = new List<Tuple<RPair<RPair<XYZ, Face>, RPair<XYZ, Face>>, Rectangle3D>>();
            //几何体求交
            foreach (var connectorPair in connectorPairList)
            {
                //获取承插口外框
                var pairBounding = GetPairBoundingWithInsulation(connectorPair, insulationThickness, transform);
                if (pairBounding == null)
                    continue;
                //获取转换后的端面位置
                var conA = transform == null ? connectorPair.First.Origin : transform.OfPoint(connectorPair.First.Origin);
                var conB = transform == null ? connectorPair.Second.Origin : transform.OfPoint(connectorPair.Second.Origin);
                //取中点构建中心线
                var line = Line.CreateUnbound(pairBounding.Center, pairBounding.Normal);
                //同主体求交
                var intersectWithFaceLine = GetEndPointPair(solid, line);
                // The pair is skipped when the line misses the solid or both crossings coincide
                // within Epsilon.
                if (intersectWithFaceLine == null || intersectWithFaceLine.First.First.AlmostEquals(intersectWithFaceLine.Second.First, Constants.Epsilon))
                    continue;
                var interPoint = (intersectWithFaceLine.First.First + intersectWithFaceLine.Second.First) / 2;
                //比较交点在连接件中心点的哪侧
                var direction = connectorPair.First.CoordinateSystem.BasisZ;
                direction = transform == null ? direction : transform.OfVector(direction);
                var side1 = interPoint.PointCompareTo(conA, direction);
                var side2 = interPoint.PointCompareTo(conB, direction);
                // The crossing midpoint must lie strictly between the two connector origins along
                // the first connector's Z axis. Example: connectors at 0 and 100 with the midpoint
                // at 40 give opposite signs and pass. At 150 both signs agree and the pair is
                // skipped.
                if (side1 * side2 >= 0)
                    continue;
                faceBoundingList.Add(Tuple.Create(intersectWithFaceLine, pairBounding));
            }
            // No valid pair returns null. Otherwise the pair whose host crossings are closest
            // together is returned.
            if (faceBoundingList.IsEmpty())
                return null;
            //返回两交点距离最短的一个
            return faceBoundingList
                .OrderBy(x => x.Item1.First.First.DistanceTo(x.Item1.Second.First))
                .FirstOrDefault();
        }

        /// <summary>
        /// 与直线墙相交
        /// </summary>
        /// <param name="endPointPair"></param>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        private bool CheckLineWall(RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> endPointPair, Rectangle3D rectangle)
        {
            // Same sizing as CheckLineWallExt, but the section is a rectangle built from the
            // fitting's connector box and the crossings come from the host solid. It always
            // returns true once the wall and its line are present.
            endPointPair.AssertNotNull(nameof(endPointPair));
            endPointPair.AssertNotNull(nameof(endPointPair));
            rectangle.AssertNotNull(nameof(rectangle));

            var wallElem = Elem.Elem as Wall;
            wallElem.AssertNotNull(nameof(wallElem));
            var wallLine = Elem.GetLine(IsUpdatingCheck);
            var orientation = wallElem.Orientation;
            if (Elem.IsLinked)
                orientation = Elem.LinkInstanceWrap.GetTransform(IsUpdatingCheck).OfVector(orientation);

            wallLine.AssertNotNull(nameof(wallLine));
            orientation.AssertNotNull("wallOrientation");

            var midPoint = (endPointPair.First.First + endPointPair.Second.First) / 2;
            var direction = wallLine.Direction.CrossProduct(orientation);

            var section = RevitCommon.SectionUtils.CreateRectSection(rectangle);

            #region 碰撞检测算法

            var method = section.GetSectionSizeOn(wallLine.Direction, direction);
            var deltaX = endPointPair.First.First.DistanceOnVector(endPointPair.Second.First, wallLine.Direction);
            var deltaY = endPointPair.First.First.DistanceOnVector(endPointPair.Second.First, direction);
            var vector = endPointPair.Second.First - endPointPair.First.First;
            var length = vector.GetLength();
            var verticalAngle = vector.AcuteAngleTo(orientation);
            var verticalLength = length * Math.Sin(verticalAngle);

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Position = midPoint;
            OpeningData.TopDirection = direction;
            OpeningData.Direction = orientation;
            OpeningData.Length = endPointPair.First.First.DistanceOnVector(endPointPair.Second.First, orientation);
            OpeningData.Width = method.Item1 + deltaX;
            OpeningData.Height = method.Item3 + deltaY;
            OpeningData.Diameter = method.Item5 + verticalLength;
            OpeningData.Orthogonal = IsOrthogonal();
            #endregion
            return true;
        }

        /// <summary>
        /// 与弧形墙相交
        /// </summary>
        /// <param name="endPointPair"></param>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        private bool CheckArcWall(RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> endPointPair, Rectangle3D rectangle)
        {
            // Arc-wall sizing for fittings. The box center line must cross the location-arc
            // cylinder at exactly two points, and the position is the one that lies on the host
            // crossing segment. Length is the wall width.
            endPointPair.AssertNotNull(nameof(endPointPair));
            var wallElem = Elem.Elem as Wall;
            var arc = wallElem.GetArc().Clone() as Arc;
            if (Elem.IsLinked)
                arc = arc.CreateTransformed(Elem.LinkInstanceWrap.GetTransform(IsUpdatingCheck)) as Arc;
            var frame = new Frame(new XYZ(arc.Center.X, arc.Center.Y, 0), XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            var cylindricalSurface = CylindricalSurface.Create(frame, arc.Radius);

            var width = wallElem.Width;
            var centerLine = rectangle.GetCenterLine();
            var intersection = cylindricalSurface.Intersect(centerLine, width, out IList<XYZ> groundPoints);
            if (intersection != LineCircleRelation.Intersecting)
                return false;

            if (groundPoints.Count != 2)
                return false;

            var pipeLine = Line.CreateBound(endPointPair.First.First, endPointPair.Second.First);
            var pointOnCurve = groundPoints.FirstOrDefault(a => pipeLine.Contains(a, Constants.CollisionTolerance));

            var pointOnCurveNotNull = new XYZ(arc.Center.X, arc.Center.Y, pointOnCurve.Z);
            var perp = (pointOnCurve - pointOnCurveNotNull).Normalize();
            var lineDir = perp.CrossProduct(XYZ.BasisZ);

            var section = SectionUtils.CreateRectSection(rectangle);

            #region 碰撞检测算法

            var delta = section.GetSectionSizeOn(lineDir, XYZ.BasisZ);
            var deltaX = endPointPair.First.First.DistanceOnVector(endPointPair.Second.First, lineDir);
            var deltaY = endPointPair.First.First.DistanceOnVector(endPointPair.Second.First, XYZ.BasisZ);
            var vector = endPointPair.Second.First - endPointPair.First.First;
            var length = vector.GetLength();
            var verticalAngle = vector.AcuteAngleTo(perp);
            var verticalLength = length * Math.Sin(verticalAngle);
            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Direction = perp;
            OpeningData.TopDirection = XYZ.BasisZ;
            OpeningData.Width = delta.Item1 + deltaX;
            OpeningData.Height = delta.Item3 + deltaY;
            OpeningData.Diameter = delta.Item5 + verticalLength;
            OpeningData.Position = pointOnCurve;
            OpeningData.Length = width;
            OpeningData.Orthogonal = IsOrthogonal();
            #endregion

            return true;
        }

        /// <summary>
        /// 与楼板，顶棚，结构梁等产生的孔洞
        /// </summary>
        /// <param name="endPointPair"></param>
        /// <param name="rectangle"></param>
        private void CheckHost(RPair<RPair<XYZ, Face>, RPair<XYZ, Face>> endPointPair, Rectangle3D rectangle)
        {
            // Sizes a fitting's opening in a solid host. Width, height and diagonal come from the
            // connector box and are rounded by the fitting's species step. The ends are then
            // extended at oblique planar faces as in CheckSolidExt, and TopDirection is the box's
            // Y axis.
            endPointPair.AssertNotNull(nameof(endPointPair));
            rectangle.AssertNotNull(nameof(rectangle));

            var centerLine = rectangle.GetCenterLine();
            // The center line is turned upward, so it agrees with the crossings, which are ordered
            // from lower to upper below.
            if (centerLine.Direction.Z < 0)
                centerLine = centerLine.CreateReversed() as Line;

            var first = endPointPair.First.First;
            var firstFace = endPointPair.First.Second;
            var second = endPointPair.Second.First;
            var secondFace = endPointPair.Second.Second;

            if (first.Z > second.Z)
            {
                var temp = first;
                first = second;
                second = temp;
                Face faceT = firstFace;
                firstFace = secondFace;
                secondFace = faceT;
            }

            #region 碰撞检测算法

            OpeningData = new OpeningData();
            OpeningData.Insulation = RuleInsulation();
            OpeningData.Direction = second - first;
            OpeningData.Width = rectangle.SizeX;
            OpeningData.Height = rectangle.SizeY;
            OpeningData.Diameter = rectangle.GetDiagonalLength();
            OpeningData.Orthogonal = IsOrthogonal();

            // Must run before the face extensions, because GetSectionSize sizes the rectangle
            // section from these rounded values.
            Inside_25DInsulation();
            #endregion

            double firstDelta = 0;
            ISection firstSection = null;
            if (firstFace is PlanarFace pf && !pf.FaceNormal.IsParallelTo(centerLine.Direction))
            {
                var angle = centerLine.AngleTo(pf);
                var mainDir = pf.FaceNormal.CrossProduct(centerLine.Direction).Normalize();
                var height = mainDir.CrossProduct(pf.FaceNormal).Normalize();
                firstSection = SectionUtils.CreateRectSection(rectangle);
                var firstSectionSize = GetSectionSize(firstSection, mainDir, height);
                firstDelta = firstSectionSize.Item3 * Math.Cos(angle) / 2;
            }

            double secondDelta = 0;
            if (secondFace is PlanarFace pf2 && !pf2.FaceNormal.IsParallelTo(centerLine.Direction))
            {
                var angle = centerLine.AngleTo(pf2);
                var mainDir = pf2.FaceNormal.CrossProduct(centerLine.Direction).Normalize();
                var height = mainDir.CrossProduct(pf2.FaceNormal).Normalize();
                if (firstSection == null)
                {
                    firstSection = RevitCommon.SectionUtils.CreateRectSection(rectangle);
                }
                var firstSectionSize = GetSectionSize(firstSection, mainDir, height);
                secondDelta = firstSectionSize.Item3 * Math.Cos(angle) / 2;
            }

            var extend = XyzPointUtils.Extend(first, second, firstDelta, secondDelta);
            var extendFirst = extend.First;
            var extendSecond = extend.Second;

            var position = (extendFirst + extendSecond) / 2;
            OpeningData.Position = position;
            var distance = extendFirst.DistanceTo(extendSecond);
            OpeningData.Length = KeepStepOneMm(distance);
            OpeningData.TopDirection = rectangle.BasisY;
        }

        /// <summary>
        /// Rounds the sizes up to the step configured for the candidate element's opening species.
        /// Unlike CheckPipeSize, it needs no MEP curve and does no table lookup.
        /// </summary>
        private void Inside_25DInsulation()
        {
            var size = OtherElem.Elem.GetOpeningSpecies();
            var sizeStep = SizeStepConfig.GetStepSize(size, DisplayUnitType.DUT_MILLIMETERS);
            ceilingSize(sizeStep);
        }

        /// <summary>
        /// 查表类型
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static LookupTableType GetLookupTableType(OpeningPipeType a)
        {
            // Only pipe and conduit have lookup tables; every other type maps to None.
            switch (a)
            {
                case OpeningPipeType.Pipe:
                    return LookupTableType.Pipe;
                case OpeningPipeType.Conduit:
                    return LookupTableType.Conduit;
                default:
                    return LookupTableType.None;
            }
        }

        /// <summary>
        /// 获取开孔主体类型
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        private OpeningGenus GetOpeningGenus(ElemWrap host)
        {
            // Walls are classified by their location curve, line or arc. Walls with other curves,
            // and hosts that are neither walls nor solid hosts, return None, which CheckSolidHost
            // rejects.
            host.AssertNotNull(nameof(host));
            Element elem = host.Elem;
            switch (elem)
            {
                case Wall _:
                    var hostCurve = host.GetCurve(IsUpdatingCheck);
                    switch (hostCurve)
                    {
                        case Line _:
                            return OpeningGenus.LineWall;
                        case Arc _:
                            return OpeningGenus.ArcWall;
                    }
                    break;
                default:
                    if (IsSolidHost(host.Elem))
                        return OpeningGenus.Solid;
                    break;
            }
            //如果主体不为墙体，楼板，吊顶，屋顶，结构梁，那么可能生成一些无效的第三方主体开孔
            return OpeningGenus.None;
        }

        /// <summary>
        /// 获取连接件组合列表
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private IList<Pair<Connector, Connector>> GetVerticalConnectorPairList(ElemWrap other)
        {
            // Pairs every two connectors whose Z axes point in opposite directions, each unordered
            // pair once. A four-way cross with two straight runs gives two pairs. Non-family
            // instances yield an empty list.
            other.AssertNotNull(nameof(other));
            var connectorPairList = new List<Pair<Connector, Connector>>();

            if (!(other.Elem is FamilyInstance fi))
                return connectorPairList;

            var connectorList = fi.GetConnectors(ConnectorType.AllModes);
            var count = connectorList.Count;
            //配对，对向
            for (var i = 0; i < count - 1; i++)
            {
                var connector = connectorList[i];
                var basisz = connector.CoordinateSystem.BasisZ;
                for (var j = i + 1; j < count; j++)
                {
                    var connector2 = connectorList[j];
                    var basisz2 = connector2.CoordinateSystem.BasisZ;
                    if (basisz.IsOppositeDirection(basisz2))
                        connectorPairList.Add(Pair.Create(connector, connector2));
                }
            }

            return connectorPairList;
        }

        /// <summary>
        /// 获取有厚度的承插口外框
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="insulationThickness"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private Rectangle3D GetConnectorBounding(Connector connector, double insulationThickness, Transform transform = null)
        {
            // Builds the connector's cross-section box in host coordinates, applying the link
            // transform when given. Shapes other than round, rectangular or oval return null.
            // Example: a 50 mm radius connector with 25 mm insulation gives a 150 mm square.
            connector.AssertNotNull(nameof(connector));
            var originNotNull = connector.Origin;
            var basisXNotNull = connector.CoordinateSystem.BasisX;
            var basisZNotNull = connector.CoordinateSystem.BasisZ;
            //可能为链接
            originNotNull = transform == null ? originNotNull : transform.OfPoint(originNotNull);
            basisXNotNull = transform == null ? basisXNotNull : transform.OfVector(basisXNotNull);
            basisZNotNull = transform == null ? basisZNotNull : transform.OfVector(basisZNotNull);
            double width, height;
            switch (connector.Shape)
            {
                case ConnectorProfileType.Round:
                    // A round connector's box is its insulated diameter, with an X axis built from
                    // its normal. Rectangular and oval connectors add the thickness on both sides
                    // too.
                    width = (connector.Radius + insulationThickness) * 2;
                    height = width;
                    //全局坐标系下的X
                    basisXNotNull = basisZNotNull.GetSectionBasisX();
                    break;
                case ConnectorProfileType.Rectangular:
                case ConnectorProfileType.Oval:
                    width = connector.Width + insulationThickness * 2;
                    height = connector.Height + insulationThickness * 2;
                    break;
                default:
                    return null;
            }
            return new Rectangle3D(originNotNull, basisXNotNull, basisZNotNull, width, height);
        }

        /// <summary>
        /// 矩形框，.Center是包含中线的
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="insulationThickness"></param>
        /// <param name="transform"></param>
        /// <returns>矩形框，.Center是包含中线的</returns>
        private Rectangle3D GetPairBoundingWithInsulation(Pair<Connector, Connector> pair, double insulationThickness, Transform transform = null)
        {
            // Either connector lacking a box returns null. The connector that ConnectorComparer
            // ranks greater or equal supplies the base rectangle, which is expanded in place to
            // contain the other one's box.
            var rectangleA = GetConnectorBounding(pair.First, insulationThickness, transform);
            if (rectangleA == null)
                return null;
            var rectangleB = GetConnectorBounding(pair.Second, insulationThickness, transform);
            if (rectangleB == null)
                return null;

            var result = ConnectorComparer.Default.Compare(pair.First, pair.Second);
            Rectangle3D rectangle;
            if (result >= 0)
            {
                rectangle = rectangleA;
                rectangle.ExpandToContain(rectangleB);
            }
            else
            {
                rectangle = rectangleB;
                rectangle.ExpandToContain(rectangleA);
            }

            return rectangle;
        }

        /// <summary>
        /// 获取有厚度的承插口横截面的圆
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="insulationThickness"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private Circle3D GetCircleConnecter(Connector connector, double insulationThickness,
            Transform transform = null)
        {
            connector.AssertNotNull(nameof(connector));
            if (!connector.IsRound())
                return null;
            var originNotNull = connector.Origin;
            var basisXNotNull = connector.CoordinateSystem.BasisZ;
            //可能为链接
            originNotNull = transform == null ? originNotNull : transform.OfPoint(originNotNull);
            basisXNotNull = transform == null ? basisXNotNull : transform.OfVector(basisXNotNull);
            var radius = connector.Radius + insulationThickness;
            return new Circle3D(originNotNull, basisXNotNull, radius);
        }

        /// <summary>
        /// 包含两个承插口的圆
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="insulationThickness"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private Circle3D GetCirclePair(Pair<Connector, Connector> pair, double insulationThickness,
            Transform transform = null)
        {
            var rectangleA = GetCircleConnecter(pair.First, insulationThickness, transform);
            if (rectangleA == null)
                return null;
            var rectangleB = GetCircleConnecter(pair.Second, insulationThickness, transform);
            if (rectangleB == null)
                return null;
            var result = ConnectorComparer.Default.Compare(pair.First, pair.Second);
            if (result >= 0)
            {
                rectangleA.ExpandToContain(rectangleB);
                return rectangleA;
            }
            else
            {
                rectangleB.ExpandToContain(rectangleA);
                return rectangleB;
            }
        }

        /// <summary>
        /// 判断构件是否与主体实体相交
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool CheckSolid(ElemWrap other)
        {
            // Tests the candidate against the entity element's solid. A linked candidate is
            // intersected directly with its union solid. Otherwise, update mode filters with the
            // host's current solid, and normal mode reuses the base filter.
            other.AssertNotNull(nameof(other));
            var solid = GetSolid(EntityElem);
            if (other.IsLinked)
            {
                var otherSolid = other.GetUnionSolid(false);
                var itsSolid = solid.Intersect(otherSolid);
                return itsSolid != null;
            }

            ElementFilter filter = IsUpdatingCheck
                ? new ElementIntersectsSolidFilter(solid)
                : BaseFilter;
            var isPass = filter.PassesFilter(other.Elem);
            return isPass;
        }
        #endregion
    }
}
