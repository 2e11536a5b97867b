/*
 * Defines the abstract base for operations that join straight MEP curves. The constructor runs
 * ValidInputElems, keeps the curves in caller order in InputElems, and records their document, the
 * runtime type of the first curve and a temporary length derived from their largest outside size;
 * each derived class implements Execute. Static helpers sort two to four curves into master and
 * branch roles from their centre-line relations and their outside-size order under
 * MepRoughnessComparer, check a curve's state after it has been modified, rotate a curve and
 * compute offset lines. TestElbowSize and TestTeeSize copy curves, run ElbowObtuse or
 * TeeThreePerpendicular on the copies and measure the result, all inside a SubTransaction that is
 * rolled back. ClearTempFittings deletes elbow, tap and transition fittings attached to a fitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <summary>
    /// 此类是所有连接类的基类。它的核心功能在于仅能依据管线输入执行连接操作，而不考虑如何布置管线。以此为基础的派生类可以
    /// 在普通弯头的基础上进行基本的连接操作，也可以计算两个管线的连接尺寸。
    /// 此类的主要缺陷：
    /// <para>* 对输入管线的过滤过于简单，不能鉴别常规管线和系统管线。</para>
    /// </summary>
    public abstract class ConnectionBase
    {
        /// <summary>
        /// 用户派生类所属类名称，搭配异常处理报告错误。
        /// </summary>
        protected readonly string CLASS_NAME;

        /// <summary>
        /// Revit输入管道图元类型，搭配异常处理报告错误。
        /// </summary>
        protected readonly Type MEP_CURVE_TYPE;

        /// <summary>
        /// Set once in the constructor to three times the largest outside size among the inputs; if
        /// the largest GetSelfRoughness(SizeType.Outside) is 0.5, this is 1.5.
        /// </summary>
        protected readonly double TEMP_LINE_LENGTH;

        /// <summary>
        /// Length of the temporary copied curves that TestElbowSize and TestTeeSize build outward
        /// from the intersection points.
        /// </summary>
        protected static readonly double LONG_LENGTH = 3280;

        protected static readonly double SHORT_LENGTH = 0.0025602645572916664;

        /// <summary>
        /// 存储用户输入的管道，派生类接受单参数管线时将其作为主管，双管参数和多管参数时管线略有不同，但它们的放入顺序一致，因此可以在连接之前留一个初始状态的副本。
        /// </summary>
        public List<MEPCurve> InputElems { get; } = new List<MEPCurve>();

        /// <summary>
        /// Backing field of Doc, assigned in the constructor from the first input curve;
        /// GetMepCurve resolves IDs against it.
        /// </summary>
        private Document _doc;

        /// <summary>
        /// 存储Revit管道图元所处的文档。
        /// </summary>
        protected Document Doc
        {
            get { return this._doc; }
            set { this._doc = value; }
        }

        /// <summary>
        /// 执行连接操作。
        /// </summary>
        public abstract IEnumerable<Element> Execute();

        /// <summary>
        /// 检测输入信息的合理性，子类的构造函数应当调用此构造函数。
        /// </summary>
        /// <param name="inputElems">用户输入的元素，输入无效时抛出异常</param>
        protected ConnectionBase(params MEPCurve[] inputElems)
        {
            // Validation runs before inputElems[0] and First() are read, so those reads only
            // happen once the checks have passed.
            ValidInputElems(inputElems);
            this.CLASS_NAME = this.GetType().Name;
            // The first curve's runtime type stands for the whole set, which ValidInputElems has
            // already put through AssertConsitentType.
            this.MEP_CURVE_TYPE = inputElems[0].GetType();
            // Curves are appended in the order given, so derived classes can rely on positions in
            // InputElems.
            this.InputElems.AddRange(inputElems);

            this.Doc = inputElems.First().Document;
            // The maximum is taken over every input, so one large duct sets the length: outside
            // sizes 0.3 and 0.8 give 0.8 * 3 = 2.4.
            this.TEMP_LINE_LENGTH = inputElems.Select(a => a.GetSelfRoughness(SizeType.Outside)).Max() * 3;
        }

        /// <summary>
        /// Refreshes obj from Doc when it is null, no longer a valid object (for example after the
        /// element was replaced) or holds a different ID; otherwise the reference is kept as it is.
        /// </summary>
        protected void TryGetMepCurve(ElementId eid, ref MEPCurve obj)
        {
            if (obj == null || !obj.IsValidObject || obj.Id != eid)
                obj = this.GetMepCurve(eid);
            else if (eid != obj.Id)
                throw new InvalidOperationException("TryGetMepCurve 方法调用异常：传入的ID与对象不匹配");
        }

        protected MEPCurve GetMepCurve(ElementId eid)
        {
            // Either returns a valid regular straight curve or throws ArgumentException with the
            // ID as the parameter name; it never returns null.
            eid.AssertNotNullAndValid("eid");
            MEPCurve elem = this.Doc.GetElement<MEPCurve>(eid);
            if (elem != null && elem.IsValidObject && elem.IsRegularMep()) return elem;
            throw new ArgumentException("无法根据ID取出有效的常规直管线图元", eid.ToString());
        }

        /// <summary>
        /// 检测管道图元集合是否有效。派生类应当调用此方法。
        /// <para>* 有效的图元是指由内部ID实例化的，输入集合中无重复元素，而且不能传入系统管道和未切割的管道</para>
        /// </summary>
        protected static void ValidInputElems(IEnumerable<MEPCurve> inputElems)
        {
            // The checks run in a fixed order: non-empty, regular curves, one document, no
            // duplicates, consistent type, unpinned. The first one to fail decides which error is
            // reported.
            inputElems.AssertNotNullOrEmpty("inputElems");
            inputElems.AssertRegularMeps();
            inputElems.AssertSameDocument();
            inputElems.AssertDifferentElement();
            inputElems.AssertConsitentType();
            inputElems.AssertUnpinned();
        }

        /// <summary>
        /// 检测一段管线的各个特征，异常情况抛出异常：
        /// <para>* 连接件个数不正确</para>
        /// <para>* 有参数倒置问题</para>
        /// <para>* 管线图元无效</para>
        /// <para>* 方向向量非法</para>
        /// </summary>
        protected static void ValidMepCurve(MEPCurve elem, XYZ oriDir, string msg = null)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                msg = string.Empty;
            }
            else
            {
                msg += " ";
            }

            // A null curve or a null or zero-length direction returns without throwing, so
            // IsMepCurveValid reports such input as valid.
            if (elem == null || oriDir == null || oriDir.IsZeroLength()) return;

            if (!elem.IsValidObject) throw new MepCurveInvalidException(oriDir);

            // Regenerating first makes the connectors and the direction read below reflect changes
            // made earlier in the transaction.
            elem.Document.Regenerate();

            Connector[] conns = elem.GetConnectors(ConnectorType.End, false).ToArray();
            if (!conns.All(a => a.IsValidObject)) throw new EndConnectorInvalidException(oriDir);

            XYZ elemDir = elem.GetDirectionVector();
            // The curve's own direction must lie within Math.PI / 1800 (0.1 degree) of oriDir; a
            // curve whose line has flipped gives an angle near PI and is reported as inverted.
            if (elemDir.IsZeroLength() || !elemDir.AngleTo(oriDir).LessThan(Math.PI / 1800))
                throw new MepCurveLineInvertedException(oriDir);
        }

        /// <summary>
        /// 与ValidMepCurve方法类似，但不抛出异常，异常值被捕捉，在成功时返回真值，否侧返回假值。
        /// </summary>
        protected static bool IsMepCurveValid(MEPCurve elem, XYZ oriDir)
        {
            // Only ValidMepCurveException is caught; any other exception from ValidMepCurve still
            // propagates to the caller.
            try
            {
                ValidMepCurve(elem, oriDir);
                return true;
            }
            catch (ValidMepCurveException)
            {
                return false;
            }
        }

        /// <summary>
        /// 根据方向向量在管道图的两段连接件中取出正确的那一段，这一方法的主要应用场景是取出弯头的正确连接件
        /// <para>* 弯头的连接件朝向与管线的自身朝向有关，人工排布的管线不会出错，然而API布置出的管线方向有问题</para>
        /// <para>* 同时，一段弯头上的连接件设置全凭人为输入，也不能完全保证方向特性</para>
        /// <para>* 综上所述，当布置完两段管线，并且已知向量时，调用此方法可以可靠的取出正确的连接件，事实上，无论管道图元的连接件方向设置成什么样，都可以正确处理</para>
        /// </summary>
        /// <param name="elem">传入的管线图元</param>
        /// <param name="dir">取连接件朝向的方向向量</param>
        /// <returns>连接件的索引，最小为0，最大为1</returns>
        public static int GetEndConnectorIndex(MEPCurve elem, XYZ dir)
        {
            // The index comes from the curve's Front self-direction, not from its line: an angle
            // below PI / 2 to dir selects connector 1, an angle above selects 0, and a
            // perpendicular dir within the comparison tolerance throws. For example, dir equal to
            // Front gives angle 0 and index 1.
            elem.AssertRegularMep();
            dir.AssertNotZeroVector("dir");

            //找出连接件的朝向，注意要使用弯头的朝向而不能直接使用方向。
            XYZ connDir = elem.GetSelfDirection(RevitOrient.Front);
            double ang = connDir.AngleTo(dir);

            if (ang.LessThan(Math.PI / 2)) return 1;
            if (ang.GreaterThan(Math.PI / 2)) return 0;
            throw new InvalidOperationException("方向向量与管线方向垂直，不能确定要提取的末端连接件");
        }

        /// <summary>
        /// The result is (trunk, branch). elem1 is tested first, so when both IsCenterT checks
        /// would pass, elem1 becomes the trunk.
        /// </summary>
        public static Pair<ElementId, ElementId> GetTapMaster(MEPCurve elem1, MEPCurve elem2)
        {
            //调整一干一支角色
            if (elem1.IsCenterT(elem2, SizeType.Outside))
                return new Pair<ElementId, ElementId>(elem1.Id, elem2.Id);

            if (elem2.IsCenterT(elem1, SizeType.Outside))
                return new Pair<ElementId, ElementId>(elem2.Id, elem1.Id);

            throw new InvalidOperationException("连接二管垂直接头时无法判断干管与支管");
        }

        /// <summary>
        /// 求出正交三通两个管线的主副关系，输入顺序任意，返回它们的ID，第一个是主管，第二个是副管。
        /// </summary>
        public static Pair<ElementId, ElementId> GetTeeMaster(MEPCurve elem1, MEPCurve elem2)
        {
            //调整干支管的角色
            if (elem1.IsCenterT(elem2, SizeType.Outside))
                return new Pair<ElementId, ElementId>(elem1.Id, elem2.Id);
            // Reached only when elem1 failed the test; the pair is then reversed so the trunk is
            // always First.
            if (elem2.IsCenterT(elem1, SizeType.Outside))
                return new Pair<ElementId, ElementId>(elem2.Id, elem1.Id);

            throw new InvalidOperationException("连接二管三通时无法求出干管与支管");
        }

        /// <summary>
        /// 从三个待连接的管线中求出一对平行干管与支管，输入顺序任意。
        /// </summary>
        protected static Triple<ElementId, ElementId, ElementId> GetTeeMaster(MEPCurve elem1, MEPCurve elem2,
            MEPCurve elem3)
        {
            // Each curve is tried in turn as the branch. The other two are sorted ascending by
            // outside size, so Last is the larger. They must be centre-parallel to each other but
            // not to the candidate. The result is (larger parallel, smaller parallel, candidate),
            // so the loop variable masElem ends up third.
            MEPCurve[] allMep = { elem1, elem2, elem3 };

            //依次使用每一个元素作为主管进行筛选
            foreach (MEPCurve masElem in allMep)
            {
                var slaves = allMep.Where(a => a.Id != masElem.Id).ToList();
                slaves.Sort(MepRoughnessComparer.Outside);

                //如果余下的管线有两个平行的，而且平行线不是筛选的主管，则正确设定两个从管
                if (slaves.First().IsCenterParallelTo(slaves.Last()) &&
                    !slaves.First().IsCenterParallelTo(masElem))

                    return new Triple<ElementId, ElementId, ElementId>(slaves.Last().Id, slaves.First().Id, masElem.Id);
            }

            throw new InvalidOperationException("连接三管三通时无法求出一对平行干管与支管");
        }

        /// <summary>
        /// 从两个待连接的管线中求出十字接头的主管与从管，输入顺序任意。
        /// </summary>
        protected static Pair<ElementId, ElementId> GetCrossMaster(MEPCurve elem1, MEPCurve elem2)
        {
            // After the ascending sort, Last is the larger curve. It must pass IsCenterCross
            // against the smaller one, and it is returned as the master in First.
            var elems = new List<MEPCurve> { elem1, elem2 };
            elems.Sort(MepRoughnessComparer.Outside);

            if (elems.Last().IsCenterCross(elems.First(), SizeType.Outside))
                return new Pair<ElementId, ElementId>(elems.Last().Id, elems.First().Id);

            throw new InvalidOperationException("连接+型二管时无法求出主管与从管");
        }

        /// <summary>
        /// 从三个待连接的管线中求出四通的一个主管与两个从管，输入顺序任意。
        /// </summary>
        protected static Triple<ElementId, ElementId, ElementId> GetCrossMaster(MEPCurve elem1, MEPCurve elem2,
            MEPCurve elem3)
        {
            // A candidate is accepted only if it passes IsCenterT with both of the others. The
            // result is (candidate, larger other, smaller other); the first candidate in input
            // order that qualifies wins.
            MEPCurve[] allMep = { elem1, elem2, elem3 };
            foreach (MEPCurve masElem in allMep)
            {
                var slaves = allMep.Where(a => a.Id != masElem.Id).ToList();
                slaves.Sort(MepRoughnessComparer.Outside);

                if (masElem.IsCenterT(slaves.First(), SizeType.Outside) &&
                    masElem.IsCenterT(slaves.Last(), SizeType.Outside))
                    return new Triple<ElementId, ElementId, ElementId>(masElem.Id, slaves.Last().Id, slaves.First().Id);
            }

            throw new InvalidOperationException("连接+型三管时无法求出一个主管与两个从管");
        }

        /// <summary>
        /// 连接四管四通时，求出一对干管和一对支管，这两对管线之间是平行关系，无输入顺序要求。
        /// </summary>
        protected static Pair<Pair<ElementId, ElementId>, Pair<ElementId, ElementId>> GetCrossMaster(MEPCurve elem1,
            MEPCurve elem2, MEPCurve elem3, MEPCurve elem4)
        {
            // Finds two pairs: each pair is centre-parallel within itself, and no member is
            // parallel to any member of the other pair.
            MEPCurve[] allMep = { elem1, elem2, elem3, elem4 };

            //找出一个没有重合的管道，以此管道进行循环
            foreach (MEPCurve mep1 in allMep)
            {
                // Counts the other curves whose centre line is parallel to mep1; mep1 can start a
                // grouping only when exactly one partner exists.
                var others = allMep.Where(a => a.Id != mep1.Id && a.IsCenterParallelTo(mep1)).ToArray();

                if (others.Length == 1)
                {
                    MEPCurve mep2 = others.First();
                    MEPCurve[] t2 = allMep.Where(a => a.Id != mep2.Id && a.Id != mep1.Id).ToArray();

                    // The two remaining curves must form their own parallel pair that crosses the
                    // first pair; otherwise the next starting curve is tried.
                    if (!t2.First().IsCenterParallelTo(t2.Last())
                        || t2.First().IsCenterParallelTo(mep1)
                        || t2.First().IsCenterParallelTo(mep2)
                        || t2.Last().IsCenterParallelTo(mep1)
                        || t2.Last().IsCenterParallelTo(mep2)) continue;

                    // 判断管的大小和ID，输出结果要求较大的管线作为主管，较小的作为从管，对于相同管径的管可以任意组合，但始终保证出参的ID有序。

                    //  放置主管的列表
                    var t1 = new List<MEPCurve> { mep1, mep2 };
                    var t2s = new List<MEPCurve> { t2.First(), t2.Last() };

                    t1.Sort(MepRoughnessComparer.Outside);
                    t2s.Sort(MepRoughnessComparer.Outside);

                    // Each pair is ordered (larger, smaller) after the ascending sort, so pM.First
                    // and pS.First are the larger members of their pairs.
                    var pM = new Pair<MEPCurve, MEPCurve>(t1.Last(), t1.First());
                    var pS = new Pair<MEPCurve, MEPCurve>(t2s.Last(), t2s.First());

                    // 先按管道粗糙度判断
                    int fl = MepRoughnessComparer.Outside.Compare(pM.First, pS.First);
                    // 粗糙度相等的两个管比较ID
                    ElementId masId1;
                    ElementId masId2;
                    ElementId slaId1;
                    ElementId slaId2;

                    // The pair whose larger member is rougher becomes the master pair. For
                    // example, if pM.First compares greater than pS.First, fl > 0 and the
                    // mep1/mep2 pair is returned first.
                    if (fl > 0)
                    {
                        masId1 = pM.First.Id;
                        masId2 = pM.Second.Id;
                        slaId1 = pS.First.Id;
                        slaId2 = pS.Second.Id;
                    }
                    else if (fl < 0)
                    {
                        masId1 = pS.First.Id;
                        masId2 = pS.Second.Id;
                        slaId1 = pM.First.Id;
                        slaId2 = pM.Second.Id;
                    }
                    else
                    {
                        // On equal size, the pair whose larger member has the lower ElementId
                        // becomes the master, so the same four curves give the same result
                        // whatever order they are passed in.
                        if (pM.First.Id <= pS.First.Id)
                        {
                            masId1 = pM.First.Id;
                            masId2 = pM.Second.Id;
                            slaId1 = pS.First.Id;
                            slaId2 = pS.Second.Id;
                        }
                        else
                        {
                            masId1 = pS.First.Id;
                            masId2 = pS.Second.Id;
                            slaId1 = pM.First.Id;
                            slaId2 = pM.Second.Id;
                        }
                    }

                    return new Pair<Pair<ElementId, ElementId>, Pair<ElementId, ElementId>>(
                        new Pair<ElementId, ElementId>(masId1, masId2),
                        new Pair<ElementId, ElementId>(slaId1, slaId2));
                }
            }

            throw new InvalidOperationException("连接四管四通时无法求出一对干管和一对支管");
        }

        /// <summary>
        /// 旋转元素到指定的高度方向上，优先使元素角平分线上的分度线恒定竖直向上
        /// <para></para>
        /// 此方法应用于三通两种管线不等径，以及四通主支异径的情况
        /// </summary>
        protected static void RectifySelfRotation(MEPCurve elem, XYZ refTop)
        {
            // The signed angle from the curve's own Top to refTop is measured around its Front
            // axis, and the curve is rotated about its own line by that angle. When the angle is
            // within 1e-9 of zero, no subtransaction is opened.
            XYZ selfTop = elem.GetSelfDirection(RevitOrient.Top);
            XYZ selfFront = elem.GetSelfDirection(RevitOrient.Front);
            double ang = selfTop.AngleTo(refTop, selfFront);

            if (!ang.IsAlmostZero(1e-9))
                using (var trans = new SubTransaction(elem.Document))
                {
                    trans.Start();

                    ElementTransformUtils.RotateElement(elem.Document, elem.Id, elem.GetLine(), ang);
                    // Regenerating before Commit lets later reads in the same transaction see the
                    // rotated geometry.
                    elem.Document.Regenerate();

                    trans.Commit();
                }
        }

        /// <summary>
        /// 计算两管线的交点到从管的较近端，这一距离值指向管线末端。
        /// </summary>
        /// <param name="masElem">正交管段中的主管</param>
        /// <param name="braElem">正交管段中的枝管</param>
        /// <returns>图元延伸个方向的单位向量，它的值只可能是1个方向向量的值或它的相反数</returns>
        protected static XYZ GetSlaveConnZ(MEPCurve masElem, MEPCurve braElem)
        {
            // The second overlap point lies on the branch line. The branch end nearer to it
            // decides the result: the nearer end 0 gives -Direction, otherwise +Direction. For
            // example, distances 1 to end 0 and 5 to end 1 give -Direction.
            Line masLine = masElem.GetLine(), braLine = braElem.GetLine();

            //先取出交点的位置，这样就省去投影步骤了
            XYZ masBraCenter = masLine.GetOverlapedPoints(braLine).Second;

            double masBraDist2X = masBraCenter.DistanceTo(braLine.GetEndPoint(0));
            double masBraDist2Y = masBraCenter.DistanceTo(braLine.GetEndPoint(1));

            if (masBraDist2X.LessThan(masBraDist2Y, 1e-9))
                return -braLine.Direction;
            if (masBraDist2Y.GreaterThan(masBraDist2X, 1e-9))
                return braLine.Direction;
            return braLine.Direction;
        }

        protected static Line CalcShortLine(MEPCurve masElem, MEPCurve slaElem, XYZ shortDir, double size)
        {
            // Both lines are projected onto a plane through l2's origin whose normal is the cross
            // product of their directions. The two curves therefore must not be parallel, or that
            // normal is zero.
            Line l1 = masElem.GetLine();
            Line l2 = slaElem.GetLine();
            XYZ normal = l1.Direction.CrossProduct(l2.Direction).Normalize();
            Plane plane = PlaneRevit.CreateByNormalAndOrigin(normal, l2.Origin);
            Line l1P = l1.Project(plane);
            Line l2P = l2.Project(plane);

            // shortDir is replaced by the master's side vector for it, using the round or the
            // rectangular variant according to the master's section.
            shortDir = masElem.IsRound() ? masElem.GetRoundSideVector(shortDir) : masElem.GetSideVector(shortDir);

            // The projected master line is shifted by size along shortDir, p1 is where the shifted
            // line meets the projected slave line, and p2 is the foot back on the master line
            // along shortDir. The returned line runs from the master line to the slave line, size
            // long along shortDir.
            Line parLine = (Line)l1P.CreateTransformed(Transform.CreateTranslation(shortDir * size));
            XYZ p1 = parLine.UnboundIntersect(l2P);
            var l3 = Line.CreateUnbound(p1, shortDir);
            XYZ p2 = l3.UnboundIntersect(l1P);

            return Line.CreateBound(p2, p1);
        }

        /// <summary>
        /// 求出标注的弯头的长度尺寸
        /// <para></para>
        /// 此方法可以接受成角度的输入，这一功能被气水弯头算法所使用。
        /// </summary>
        internal static double TestElbowSize(MEPCurve elem1, MEPCurve elem2, XYZ vector1, XYZ vector2, XYZ proj)
        {
            // Both curves must pass the same element checks as constructor input and be
            // orthogonal, but not centre-parallel.
            var twoElems = new List<MEPCurve> { elem1, elem2 };
            twoElems.AssertRegularMeps();
            twoElems.AssertSameDocument();
            twoElems.AssertDifferentElement();
            twoElems.AssertConsitentType();
            twoElems.AssertOrthogonal(elem1, elem2);

            if (elem1.IsCenterParallelTo(elem2)) throw new InvalidOperationException("平行管线不能测量弯头尺寸");

            vector1.AssertNotZeroVector("vector1");
            vector2.AssertNotZeroVector("vector2");

            //先确认传入的管线和方向向量是对应的
            if (!(elem1.GetDirectionVector().IsParallelTo(vector1, Math.PI / 1800) &&
                  elem2.GetDirectionVector().IsParallelTo(vector2, Math.PI / 1800)))
                throw new InvalidOperationException("传入的向量与管线不对应，不能测量弯头尺寸");

            // The angle between the two vectors must lie in [PI / 2, PI): 90 degrees and 135
            // degrees are accepted, while 60 degrees or opposite vectors throw.
            if (vector1.AngleTo(vector2).LessThan(Math.PI / 2) || !vector1.AngleTo(vector2).LessThan(Math.PI))
                throw new InvalidOperationException("传入的两个方向向量错误，不能测量弯头尺寸");

            proj.AssertNotZeroVector("proj");

            Document doc = elem1.Document;

            double retSize = 0;

            using (var sw = new SubTransaction(doc))
            {
                sw.Start();
                Pair<XYZ, XYZ> overlaps = elem1.GetLine().GetOverlapedPoints(elem2.GetLine());

                // Each copy starts at its own overlap point and runs LONG_LENGTH against its
                // vector, so the copy's end facing along the vector sits at the joint.
                Line line1 = Line.CreateBound(overlaps.First, overlaps.First - vector1 * LONG_LENGTH),
                    line2 = Line.CreateBound(overlaps.Second, overlaps.Second - vector2 * LONG_LENGTH);

                // 新建图元放在文档中
                MEPCurve copy1 = elem1.CopyMepCurve(line1), copy2 = elem2.CopyMepCurve(line2);

                //找到小管线的连接件1
                Connector conn1 = copy1.GetConnectorByVector(vector1);
                Connector conn2 = copy2.GetConnectorByVector(vector2);

                var elbowObtuse = new ElbowObtuse(copy1, copy2, vector1, vector2);
                elbowObtuse.Execute();

                // ElbowObtuse has shortened the copies to meet the elbow, so the connectors are
                // looked up again. The result is the DistanceOnVector between the two connector
                // origins along proj.
                conn1 = copy1.GetConnectorByVector(vector1);
                conn2 = copy2.GetConnectorByVector(vector2);

                //求两个连接件原点到平面的距离
                retSize = conn1.Origin.DistanceOnVector(conn2.Origin, proj);

                // 回滚，因为我们求出尺寸以后已经没有利用价值了
                sw.RollBack();
            }
            // The rollback has discarded the copies and the elbow, so only the measured number
            // leaves the method.
            return retSize;
        }

        /// <summary>
        /// 求出标注垂直三通的尺寸
        /// </summary>
        protected static double TestTeeSize(MEPCurve master, MEPCurve slave, XYZ proj)
        {
            // Runs the same element checks as TestElbowSize, then requires the centre lines to be
            // perpendicular and not parallel.
            var twoElems = new List<MEPCurve> { master, slave };
            twoElems.AssertRegularMeps();
            twoElems.AssertSameDocument();
            twoElems.AssertDifferentElement();
            twoElems.AssertConsitentType();
            twoElems.AssertOrthogonal(master, slave);

            if (!master.IsCenterPerpendicularTo(slave)) throw new InvalidOperationException("不垂直的管线不能测量正三通的尺寸");
            if (master.IsCenterParallelTo(slave)) throw new InvalidOperationException("传入的两个管线相互平行，不能测量正三通尺寸");

            proj.AssertNotZeroVector("proj");

            Document doc = master.Document;
            double retSize = 0;

            // 事物设置
            using (var sw = new SubTransaction(doc))
            {
                sw.Start();
                // The master is copied twice, from the first overlap point in opposite directions,
                // and the slave is copied once, from the second overlap point along the master's
                // side vector. Together these form the three legs of a tee.
                XYZ masterDir = master.GetDirectionVector().Normalize(), masterDir2 = -masterDir;
                XYZ slaveDir = master.IsRound()
                    ? master.GetRoundSideVector(slave.GetDirectionVector())
                    : master.GetSideVector(slave.GetDirectionVector());

                Pair<XYZ, XYZ> overlaps = master.GetLine().GetOverlapedPoints(slave.GetLine());

                Line line1 = Line.CreateBound(overlaps.First, overlaps.First + masterDir * LONG_LENGTH),
                    line2 = Line.CreateBound(overlaps.First, overlaps.First + masterDir2 * LONG_LENGTH),
                    line3 = Line.CreateBound(overlaps.Second, overlaps.Second + slaveDir * LONG_LENGTH);

                //创建新的虚拟图元，参考图元是原图元复制后的临时图元
                MEPCurve trufal1 = master.CopyMepCurve(line1),
                    trufal1P = master.CopyMepCurve(line2),
                    trufal2 = slave.CopyMepCurve(line3);

                // The three-way perpendicular tee is built on the copies only; the original curves
                // are never passed in.
                var teePM = new TeeThreePerpendicular(trufal1, trufal1P, trufal2);
                teePM.Execute();

                //取出主连接件（其实连接值已经改变）
                Connector masterConn = trufal1.GetConnectorByVector(-masterDir);

                //取出次连接件（其实连接值已经改变）
                Connector secConn = trufal2.GetConnectorByVector(-slaveDir);
                // Both connectors face the joint (-masterDir and -slaveDir), and their origins, as
                // moved by the tee, are measured along proj.
                retSize = masterConn.Origin.DistanceOnVector(secConn.Origin, proj);

                // 回滚
                sw.RollBack();
            }
            // As in TestElbowSize, the tee and the copies are gone after the rollback, and only
            // the measured size is returned.
            return retSize;
        }

        /// <summary>
        /// 从两个管中取出一个粗糙度较高的管
        /// <para></para>
        /// 若两个管都不是圆管，则取出面积较大的一个，这一方法是对构造函数的补充
        /// </summary>
        protected static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out MEPCurve other)
        {
            //两个管都是非空的，而且它们不能一个是矩形而一个是圆形
            x.AssertValidElement("x");
            // Two round sections throw. Otherwise a non-round curve is preferred over a round one,
            // and the other curve is returned through other.
            y.AssertValidElement("y");
            if (x.IsRound() && y.IsRound()) throw new InvalidOperationException("Section shapes of both elements are round.");

            //x是矩形而y不是，所以返回x，取出y
            if (!x.IsRound() && y.IsRound())
            {
                other = y;
                return x;
            }

            //x不是矩形而y是，所以返回y，取出x
            if (x.IsRound() && !y.IsRound())
            {
                other = x;
                return y;
            }

            //两个都不是矩形的情况下，比较管道大小
            MEPCurve bigElem = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, new[] { x, y });
            // Both curves are non-round here: the one chosen by GetMostRoughElem on outside size
            // is returned, and the remaining one goes to other.
            if (bigElem.SameId(x))
            {
                other = y;
                return x;
            }
            other = x;
            return y;
        }

        /// <summary>
        /// 删除与管件相连的临时管件。
        /// </summary>
        public static void ClearTempFittings(FamilyInstance fitting)
        {
            // The deletions run in a SubTransaction, so they become part of the caller's open
            // transaction. Nothing is deleted unless the fitting itself is an MEP fitting.
            RevitCommon.ArgumentHelperExtensions.AssertNotNullAndValid(fitting, "fitting");

            using (var trans = new SubTransaction(fitting.Document))
            {
                trans.Start();
                // 删除它所连接的所有弯头
                if (fitting.IsMepFitting())
                {
                    foreach (Connector conn in fitting.GetConnectors(ConnectorType.End))
                        if (conn.IsConnected)
                        {
                            // Only the first connector joined to each connected end is examined.
                            // Its owner is deleted only when it is a FamilyInstance whose part
                            // type is elbow, tap, transition or transition offset.
                            Connector conn2 = conn.GetConnectedConnectors(ConnectorType.AllModes).FirstOrDefault();

                            if (conn2.Owner is FamilyInstance c)
                                switch (c.GetMepPartType())
                                {
                                    case PartType.Elbow:
                                    case PartType.Tap:
                                    case PartType.Transition:
                                    case PartType.TransitionOffset:
                                        {
                                            Document doc = fitting.Document;

                                            doc.Delete(c.Id);
                                            break;
                                        }

                                }
                        }
                }
                trans.Commit();
            }
        }
    }
}
