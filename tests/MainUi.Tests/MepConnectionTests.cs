/*
 * Tests MEP pipe connection, offset and saddle bends, and route finding on a TestModel whose
 * positions are given in millimetres through P and Mm. Each test builds pipes inside
 * m.InTransaction, runs the code under test, and then checks the model's pipes and fittings by
 * symbol, location and joined elements. The other two classes reuse MepConnectTests' internal
 * helpers (Fittings, JoinedTo, AssertAt). These helpers turn internal lengths into millimetres
 * with MmPerFoot and allow 1 mm of error. Joined-element lists are sorted by id, so the order of a
 * fitting's connectors never affects a comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Common;
using MainUi.ConnectMepCurve;
using MepConnection;
using RevitCommon;
using UiCommon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>Connecting MEP curves: the fitting that each way of meeting takes, and what Connect refuses.</summary>
    public class MepConnectTests
    {
        /// <summary>
        /// Drives the view model as the window would. Five references are asked for again, the pair
        /// a–b connects with one elbow, the same pair again is refused, and the fourth prompt ends
        /// the loop.
        /// </summary>
        [Fact]
        public void ConnectMepAsksAgainForAWrongCountAndRefusesToConnectAPairTwice()
        {
            var m = new TestModel();
            Pipe a = null, b = null;
            var five = new List<Reference>();
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                b = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                // The five extra pipes lie parallel, 1000 mm apart from y 6000 upward, well clear
                // of a and b, so their only role is a pick of the wrong size.
                five.AddRange(Enumerable.Range(1, 5).Select(i => new Reference(m.Pipe(P(0, 5000 + i * 1000, 3000), P(3000, 5000 + i * 1000, 3000)))));
            });
            // The helper is initialised before any command runs, because the picking loop started
            // by ContentRenderedCmd goes through an external event.
            Singleton<ExternalEventHelper>.Instance.Init();
            var vm = new ConnectMepViewModel();
            vm.LoadedCmd.Execute(null);
            vm.MepCategories = MepCategory.Pipe;
            // Five pipes (asked again), the pair, the same pair again; then the user cancels.
            var pair = new List<Reference> { new Reference(a), new Reference(b) };
            // The three queued selections are used in order, one per prompt, and the test expects
            // one more prompt after them, the cancel.
            m.Pick(five, pair, pair);

            // As the window does once it shows: the picking loop runs (an external event), each
            // finished pick commits, and cancelling ends the loop.
            vm.ContentRenderedCmd.Execute(null);
            vm.UnloadedCmd.Execute(null);

            // Worked count: five pipes, the pair, the repeated pair and the cancel give 4 prompts.
            Assert.Equal(4, m.UiDoc.Selection.Prompts.Count);
            var elbow = Assert.Single(m.All<FamilyInstance>());
            Assert.Equal(m.PipeType.Elbow.Id, elbow.Symbol.Id);
            Assert.Equal(new[] { a.Id, b.Id }, JoinedTo(elbow));
            // 2 + 5 pipes and nothing split or added, because the elbow joins a and b at their
            // shared end (3000, 0, 3000).
            Assert.Equal(7, m.All<Pipe>().Length);
            // The refused repeat is recognised only by the literal text of the dialog it shows.
            Assert.Contains(Autodesk.Revit.UI.TaskDialog.Shown.ToArray(), d => d.Value == "请勿重复连接");
        }

        /// <summary>
        /// The branch ends at the middle of the run, not at one of its ends, so the run has to be
        /// cut there.
        /// </summary>
        [Fact]
        public void PipeEndingOnAnotherSplitsTheRunAndTakesATee()
        {
            var m = new TestModel();
            Pipe run = null, branch = null;
            m.InTransaction(() =>
            {
                run = m.Pipe(P(0, 0, 3000), P(6000, 0, 3000));
                branch = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                new MEPCurve[] { run, branch }.Connect(Math.PI / 4);
            });

            var tee = Assert.Single(Fittings(m, m.PipeType.Tee));
            AssertAt(P(3000, 0, 3000), tee);
            // Three pipes: run is kept as one half, a new pipe is the other half, and branch is
            // unchanged.
            var pipes = m.All<Pipe>();
            Assert.Equal(3, pipes.Length);
            Assert.Contains(run, pipes);
            Assert.Contains(branch, pipes);
            // The tee joins all three pipes, compared as id-sorted lists on both sides.
            Assert.Equal(pipes.Select(p => p.Id).OrderBy(id => id.IntegerValue), JoinedTo(tee));
        }

        /// <summary>
        /// The layouts differ in how many pipes must be cut at (3000, 0, 3000): both in the first,
        /// only the run in the second, none in the third. Each must end as four pipes on one cross.
        /// </summary>
        [Fact]
        public void CrossingPipesThreeInAPlusAndFourEndsTakeOneCross()
        {
            // Two pipes crossing, a run with a branch on each side, four pipes ending at one point.
            var layouts = new Func<TestModel, MEPCurve[]>[]
            {
                m => new MEPCurve[] { m.Pipe(P(0, 0, 3000), P(6000, 0, 3000)), m.Pipe(P(3000, -3000, 3000), P(3000, 3000, 3000)) },
                m => new MEPCurve[] { m.Pipe(P(0, 0, 3000), P(6000, 0, 3000)), m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000)), m.Pipe(P(3000, 0, 3000), P(3000, -3000, 3000)) },
                m => new MEPCurve[]
                {
                    m.Pipe(P(0, 0, 3000), P(3000, 0, 3000)), m.Pipe(P(3000, 0, 3000), P(6000, 0, 3000)),
                    m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000)), m.Pipe(P(3000, -3000, 3000), P(3000, 0, 3000)),
                },
            };
            foreach (var layout in layouts)
            {
                // A fresh model for each layout keeps the counts of one layout out of the next.
                var m = new TestModel();
                m.InTransaction(() => layout(m).Connect(Math.PI / 4));

                var cross = Assert.Single(Fittings(m, m.PipeType.Cross));
                AssertAt(P(3000, 0, 3000), cross);
                Assert.Equal(4, m.All<Pipe>().Length);
                Assert.Equal(m.All<Pipe>().Select(p => p.Id).OrderBy(id => id.IntegerValue), JoinedTo(cross));
                // No tee may be left behind, for example from cutting one pipe before the other.
                Assert.Empty(Fittings(m, m.PipeType.Tee));
            }
        }

        [Fact]
        public void CollinearPipesTakeATransitionAUnionOrBecomeOnePipe()
        {
            // Different sizes: a transition between them.
            var m = new TestModel();
            Pipe a = null, b = null;
            m.InTransaction(() =>
            {
                // The third argument gives the diameters, 100 and 150 mm, so the pipes differ only
                // in size.
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000), 100);
                b = m.Pipe(P(3000, 0, 3000), P(6000, 0, 3000), 150);
                new MEPCurve[] { a, b }.Connect();
            });
            var transition = Assert.Single(Fittings(m, m.PipeType.Transition));
            Assert.Equal(new[] { a.Id, b.Id }, JoinedTo(transition));

            // Same size, different types: a union.
            m = new TestModel();
            // The second type shares every fitting symbol with the default type, so the union
            // found below is m.PipeType.Union whichever type picks it.
            var other = m.Add(new PipeType
            {
                Name = "另一种", Elbow = m.PipeType.Elbow, Tee = m.PipeType.Tee, Cross = m.PipeType.Cross,
                Transition = m.PipeType.Transition, Union = m.PipeType.Union, Tap = m.PipeType.Tap,
            });
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                b = Pipe.Create(m.Doc, m.PipeSystem.Id, other.Id, m.Level.Id, P(3000, 0, 3000), P(6000, 0, 3000));
                // Set to the same size as a, so that only the pipe type differs between the two.
                b.Diameter = Mm(100);
                new MEPCurve[] { a, b }.Connect();
            });
            var union = Assert.Single(Fittings(m, m.PipeType.Union));
            AssertAt(P(3000, 0, 3000), union);
            Assert.Equal(new[] { a.Id, b.Id }, JoinedTo(union));

            // Same size and type: the two become one pipe over the whole length.
            m = new TestModel();
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                // The pipes are 500 mm apart. The gap is closed and the result spans 0 to 6000
                // with no fitting.
                b = m.Pipe(P(3500, 0, 3000), P(6000, 0, 3000));
                new MEPCurve[] { a, b }.Connect();
            });
            var pipe = Assert.Single(m.All<Pipe>());
            Assert.Empty(m.All<FamilyInstance>());
            AssertLine(P(0, 0, 3000), P(6000, 0, 3000), pipe);
        }

        [Fact]
        public void AcuteObtuseAndOffsetParallelPipesTakeTheirOwnBends()
        {
            // Obtuse (135° between the pipes): one elbow at the corner.
            var m = new TestModel();
            // The second pipe heads along (+2000, +2000), a 45° turn, which leaves 135° between
            // the pipes.
            m.InTransaction(() => new MEPCurve[]
            {
                m.Pipe(P(0, 0, 3000), P(3000, 0, 3000)), m.Pipe(P(3000, 0, 3000), P(5000, 2000, 3000)),
            }.Connect());
            AssertAt(P(3000, 0, 3000), Assert.Single(Fittings(m, m.PipeType.Elbow)));
            Assert.Equal(2, m.All<Pipe>().Length);

            // Acute (45°): two elbows with a 100 mm pipe between them.
            m = new TestModel();
            // The second pipe heads back along (-2000, +2000), which leaves only 45° between the
            // pipes.
            m.InTransaction(() => new MEPCurve[]
            {
                m.Pipe(P(0, 0, 3000), P(3000, 0, 3000)), m.Pipe(P(3000, 0, 3000), P(1000, 2000, 3000)),
            }.Connect());
            var elbows = Fittings(m, m.PipeType.Elbow);
            Assert.Equal(2, elbows.Count);
            var pipes = m.All<Pipe>();
            Assert.Equal(3, pipes.Length);
            // The link is the one pipe joined to both elbows. Its length is compared to one
            // decimal place in millimetres.
            var link = pipes.Single(p => elbows.All(e => JoinedTo(e).Contains(p.Id)));
            Assert.Equal(100, Length(link), 1);

            // Parallel at different heights: a riser between two elbows.
            m = new TestModel();
            // The pipes are parallel, 500 mm apart in height and meeting end to end in plan, and
            // Connect is given π/2 here.
            m.InTransaction(() => new MEPCurve[]
            {
                m.Pipe(P(0, 0, 3000), P(3000, 0, 3000)), m.Pipe(P(3000, 0, 3500), P(6000, 0, 3500)),
            }.Connect(Math.PI / 2));
            elbows = Fittings(m, m.PipeType.Elbow);
            Assert.Equal(2, elbows.Count);
            var riser = m.All<Pipe>().Single(p => elbows.All(e => JoinedTo(e).Contains(p.Id)));
            var line = ((LocationCurve)riser.Location).Curve;
            // The riser is the pipe joined to both elbows, and it must run straight up.
            Assert.True(((Line)line).Direction.IsParallelTo(XYZ.BasisZ), "riser is vertical");
        }

        [Fact]
        public void ConnectRefusesMoreThanFourPipes()
        {
            var m = new TestModel();
            m.InTransaction(() =>
            {
                var five = Enumerable.Range(0, 5).Select(i => (MEPCurve)m.Pipe(P(0, i * 1000, 3000), P(3000, i * 1000, 3000))).ToList();
                // The check runs inside the transaction, and the exception ends Connect before
                // anything is changed.
                var e = Assert.Throws<NotSupportedException>(() => five.Connect());
                Assert.Equal("管线数量不正确，只能连接2、3、4个直管线图元", e.Message);
            });
            // All five pipes are left as they were, with no fitting added.
            Assert.Equal(5, m.All<Pipe>().Length);
            Assert.Empty(m.All<FamilyInstance>());
        }

        /// <summary>
        /// Fittings placed from the given symbol, in model order.
        /// </summary>
        internal static List<FamilyInstance> Fittings(TestModel m, FamilySymbol symbol)
        {
            return m.All<FamilyInstance>().Where(f => f.Symbol.Id == symbol.Id).ToList();
        }

        /// <summary>The ids of the elements joined to a fitting's connectors, in id order.</summary>
        internal static List<ElementId> JoinedTo(FamilyInstance fitting)
        {
            // Collects every connector reference on every connector of the fitting. Each element
            // is kept once and the list is sorted by integer id, so equal sets compare equal
            // whatever order the connectors are in.
            return fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>()
                .SelectMany(c => c.AllRefs.Cast<Connector>())
                .Select(c => c.Owner.Id).Distinct().OrderBy(id => id.IntegerValue).ToList();
        }

        internal static void AssertAt(XYZ expected, FamilyInstance fitting)
        {
            var at = ((LocationPoint)fitting.Location).Point;
            // The distance is in internal units, and scaling it by MmPerFoot gives a 1 mm
            // tolerance. The message prints both points in millimetres.
            Assert.True(at.DistanceTo(expected) * MmPerFoot < 1, $"fitting at {Show(at)}, expected {Show(expected)}");
        }

        internal static void AssertLine(XYZ start, XYZ end, MEPCurve curve)
        {
            var line = ((LocationCurve)curve.Location).Curve;
            var p0 = line.GetEndPoint(0);
            var p1 = line.GetEndPoint(1);
            // Accepts the line in either direction. Both end distances together must fall under 1
            // mm.
            Assert.True((p0.DistanceTo(start) + p1.DistanceTo(end)) * MmPerFoot < 1 || (p0.DistanceTo(end) + p1.DistanceTo(start)) * MmPerFoot < 1,
                $"line {Show(p0)} - {Show(p1)}, expected {Show(start)} - {Show(end)}");
        }

        /// <summary>
        /// Length of the pipe's location curve, in millimetres.
        /// </summary>
        internal static double Length(MEPCurve curve) => ((LocationCurve)curve.Location).Curve.Length * MmPerFoot;

        /// <summary>
        /// Prints a point in millimetres to one decimal place, for assertion messages.
        /// </summary>
        internal static string Show(XYZ p) => $"({p.X * MmPerFoot:F1}, {p.Y * MmPerFoot:F1}, {p.Z * MmPerFoot:F1})";
    }
    /// <summary>Offsets and saddle bends: where the bends go, and the points and sizes that take none.</summary>
    public class OffsetSaddleBendTests
    {
        [Fact]
        public void SingleOffsetRaisesTheRestOfTheRunBetweenTwoElbows()
        {
            var m = new TestModel();
            m.InTransaction(() =>
            {
                var pipe = m.Pipe(P(0, 0, 3000), P(10000, 0, 3000));
                // At x 3000 the run rises 500 mm at π/4, so the slope also covers 500 mm along x.
                // That places the elbows at (3000, z 3000) and (3500, z 3500).
                new SingleOffset(pipe, P(3000, 0, 3000), Mm(500), Math.PI / 4, XYZ.BasisZ, XYZ.BasisX).Execute();
            });

            var elbows = MepConnectTests.Fittings(m, m.PipeType.Elbow).OrderBy(e => At(e).X).ToList();
            Assert.Equal(2, elbows.Count);
            MepConnectTests.AssertAt(P(3000, 0, 3000), elbows[0]);
            MepConnectTests.AssertAt(P(3500, 0, 3500), elbows[1]);
            var pipes = m.All<Pipe>();
            Assert.Equal(3, pipes.Length);
            // The rest of the run now lies 500 mm higher, out to its old end.
            var rest = pipes.Single(p => MaxX(p) > 9999);
            Assert.Equal(3500, MinZ(rest), 1);
            Assert.Equal(3500, MaxZ(rest), 1);
            // Exactly one pipe starts at x 0 and stays at the old height: the untouched start
            // piece.
            Assert.Single(pipes, p => MinX(p) < 1 && MaxZ(p) < 3000.1);
        }

        [Fact]
        public void SaddleBendPointRaisesOneRunOrTwoJoinedRunsBetweenThePoints()
        {
            // One pipe, as the saddle-bend-by-points command groups and bends it.
            var m = new TestModel();
            m.InTransaction(() =>
            {
                var pipe = m.Pipe(P(0, 0, 3000), P(10000, 0, 3000));
                // By points, one pipe on its own regroups into a single route and so one
                // SingleSaddleBend.
                var bends = PointBends(m, new Element[] { pipe }, 3000, 6000);
                Assert.IsType<SingleSaddleBend>(Assert.Single(bends));
            });
            // Five pipes: before the bend, up slope, raised piece, down slope, after the bend.
            AssertSaddle(m, 3000, 6000, 5);
            var raised = m.All<Pipe>().Single(p => MinZ(p) > 3499);
            // The raised piece runs from 3000 + 500 to 6000 - 500, since each 45° slope spans its
            // 500 mm rise along x.
            Assert.True(MinX(raised) < 3501 && MaxX(raised) > 5499, "the raised piece spans 3500 to 5500");

            // Two pipes joined by a union: the bend starts on one and ends on the other.
            m = new TestModel();
            var other = m.Add(new PipeType
            {
                Name = "另一种", Elbow = m.PipeType.Elbow, Tee = m.PipeType.Tee, Cross = m.PipeType.Cross,
                Transition = m.PipeType.Transition, Union = m.PipeType.Union, Tap = m.PipeType.Tap,
            });
            m.InTransaction(() =>
            {
                var a = m.Pipe(P(0, 0, 3000), P(5000, 0, 3000));
                var b = Pipe.Create(m.Doc, m.PipeSystem.Id, other.Id, m.Level.Id, P(5000, 0, 3000), P(10000, 0, 3000));
                b.Diameter = Mm(100);
                // The union at 5000 lies between the points, so the route spans two pipes and the
                // bend is a TwoSaddleBend.
                new MEPCurve[] { a, b }.Connect();
                var bends = PointBends(m, new Element[] { a, b }, 3000, 7000);
                Assert.IsType<TwoSaddleBend>(Assert.Single(bends));
            });
            // One more pipe than the single run, because the original pipe boundary at the union
            // remains.
            AssertSaddle(m, 3000, 7000, 6);
        }

        [Fact]
        public void NetDistanceBendsClearAnObstacleByTheNetHeight()
        {
            // A 100 mm pipe at 3000 crossing over a 200 mm pipe whose top is at 2900: 100 mm clear
            // below the raised pipe puts its centre at 3050.
            foreach (var saddle in new[] { true, false })
            {
                var m = new TestModel();
                m.InTransaction(() =>
                {
                    var pipe = m.Pipe(P(0, 0, 3000), P(10000, 0, 3000));
                    var obstacle = m.Pipe(P(5000, -2000, 2800), P(5000, 2000, 2800), 200);
                    var wraps = new List<ElemWrap> { ElemWrap.Create(obstacle) };
                    // The saddle path first regroups the pipe into routes. The offset path takes
                    // the curves directly with a direction along X and is cast to the common
                    // interface, so both kinds run through the same Execute.
                    var bends = saddle
                        ? RouteNetDistSBUtils.GenNetDistSaddleBends(new MepRouteFinder().BfsRegroup(new Element[] { pipe }), wraps,
                            Mm(300), Mm(100), Math.PI / 4, NetDistDimMode.Closest, RevitOrient.Top, SizeType.Outside)
                        : SingleOffsetUtils.GenNetDistOffsets(new List<MEPCurve> { pipe }, wraps,
                            Mm(300), Mm(100), Math.PI / 4, NetDistDimMode.Closest, RevitOrient.Top, XYZ.BasisX, SizeType.Outside)
                            .Cast<IOffsetSaddleBend>().ToList();
                    Assert.Single(bends).Execute();
                });

                // The raised pipe is the only one whose lower end sits above 3001.
                var raised = m.All<Pipe>().Single(p => MinZ(p) > 3001);
                Assert.Equal(3050, MinZ(raised), 1);
                Assert.Equal(3050, MaxZ(raised), 1);
                Assert.True(MinX(raised) < 4900, "the raised pipe starts before the obstacle");
                // The saddle comes back down past the obstacle (x 5000 ± 100), while the offset
                // stays raised out to the run's end at 10000.
                Assert.True(MaxX(raised) > (saddle ? 5100 : 9999), "the raised pipe runs past the obstacle");
                // A saddle needs two elbows up and two down; an offset needs only the two up.
                Assert.Equal(saddle ? 4 : 2, MepConnectTests.Fittings(m, m.PipeType.Elbow).Count);
            }
        }

        [Fact]
        public void PointsOffTheRunOrTooCloseMakeNoBend()
        {
            var m = new TestModel();
            m.InTransaction(() =>
            {
                var pipe = m.Pipe(P(0, 0, 3000), P(10000, 0, 3000));
                // The start on an end, or an offset that would end past the pipe's end.
                Assert.Throws<PointNotInCurveExcepion>(() => new SingleOffset(pipe, P(10000, 0, 3000), Mm(500), Math.PI / 4, XYZ.BasisZ, XYZ.BasisX));
                // 9800 + 500 along the slope = 10300, past the pipe's end at 10000.
                Assert.Throws<PointNotInCurveExcepion>(() => new SingleOffset(pipe, P(9800, 0, 3000), Mm(500), Math.PI / 4, XYZ.BasisZ, XYZ.BasisX));
                // Two points closer than the two slopes need: the raised piece would run backwards.
                Assert.Throws<MepCurveLineInvertedException>(() => new SingleSaddleBend(pipe, P(3000, 0, 3000), P(3500, 0, 3000), Mm(500), Math.PI / 4, XYZ.BasisZ));
                // Equal points fail with a different exception, identified by its message
                // constant.
                var e = Assert.Throws<InvalidOperationException>(() => new SingleSaddleBend(pipe, P(3000, 0, 3000), P(3000, 0, 3000), Mm(500), Math.PI / 4, XYZ.BasisZ));
                Assert.Equal(OffsetSaddleBendBase.START_EQUAL_END, e.Message);

                // By points, such a route is left out and the user is warned.
                Assert.Empty(PointBends(m, new Element[] { pipe }, 3000, 3500));
                OsbUtils.TryShowWarning();
                Assert.Contains(Autodesk.Revit.UI.TaskDialog.Shown.ToArray(), d => d.Value == OffsetSaddleBendBase.SADDLE_BEND_DIM_ERROR);
            });
            // No bend ran, so the single pipe is left whole and no fitting exists.
            Assert.Single(m.All<Pipe>());
            Assert.Empty(m.All<FamilyInstance>());
        }

        /// <summary>As the saddle-bend-by-points command does: group the runs, make the bends, each in its own sub-transaction.</summary>
        private static List<IOffsetSaddleBend> PointBends(TestModel m, Element[] elems, double x1, double x2)
        {
            // Routes are regrouped without turning around before bends are generated between the
            // two points on y 0, z 3000.
            var routes = new MepRouteFinder { AllowTurnAround = false }.BfsRegroup(elems);
            var bends = RoutePointSBUtils.GenPointSaddleBends(routes, P(x1, 0, 3000), P(x2, 0, 3000), XYZ.BasisX, Mm(500), Math.PI / 4, RevitOrient.Top);
            foreach (var bend in bends)
            {
                // Each bend gets its own sub-transaction. Revit needs an open transaction for
                // this, so PointBends is only called inside m.InTransaction.
                using (var sub = new SubTransaction(m.Doc))
                {
                    sub.Start();
                    bend.Execute();
                    sub.Commit();
                }
            }

            // Returned so that callers can check how many bends there were and of which kind.
            return bends;
        }

        /// <summary>Four elbows: up at x1, level at x1 + 500 and x2 - 500 (500 mm higher), down at x2.</summary>
        private static void AssertSaddle(TestModel m, double x1, double x2, int pipeCount)
        {
            // The elbows are sorted by x, so index 0 is the one going up at x1 and index 3 the one
            // coming down at x2.
            var elbows = MepConnectTests.Fittings(m, m.PipeType.Elbow).OrderBy(e => At(e).X).ToList();
            Assert.Equal(4, elbows.Count);
            MepConnectTests.AssertAt(P(x1, 0, 3000), elbows[0]);
            MepConnectTests.AssertAt(P(x1 + 500, 0, 3500), elbows[1]);
            MepConnectTests.AssertAt(P(x2 - 500, 0, 3500), elbows[2]);
            MepConnectTests.AssertAt(P(x2, 0, 3000), elbows[3]);
            foreach (var elbow in elbows)
            {
                // Each elbow must join exactly two elements, a pipe on each side.
                Assert.Equal(2, MepConnectTests.JoinedTo(elbow).Count);
            }

            Assert.Equal(pipeCount, m.All<Pipe>().Length);
        }

        private static XYZ At(FamilyInstance f) => ((LocationPoint)f.Location).Point;

        /// <summary>
        /// Both ends of the location curve, in internal units. The four helpers below turn them
        /// into millimetres.
        /// </summary>
        private static IEnumerable<XYZ> Ends(MEPCurve c)
        {
            var line = ((LocationCurve)c.Location).Curve;
            return new[] { line.GetEndPoint(0), line.GetEndPoint(1) };
        }

        private static double MinX(MEPCurve c) => Ends(c).Min(p => p.X) * MmPerFoot;

        private static double MaxX(MEPCurve c) => Ends(c).Max(p => p.X) * MmPerFoot;

        private static double MinZ(MEPCurve c) => Ends(c).Min(p => p.Z) * MmPerFoot;

        private static double MaxZ(MEPCurve c) => Ends(c).Max(p => p.Z) * MmPerFoot;
    }

    /// <summary>The route finder on a small connected network.</summary>
    public class MepRouteFinderTests
    {
        /// <summary>
        /// Three pipes make an L-shaped path joined by two elbows, and the route must list each
        /// pipe and fitting in path order.
        /// </summary>
        [Fact]
        public void RouteFinderFollowsPipesThroughElbowsAndRegroupsThePieces()
        {
            var m = new TestModel();
            Pipe a = null, b = null, c = null;
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                b = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                c = m.Pipe(P(3000, 3000, 3000), P(6000, 3000, 3000));
                new MEPCurve[] { a, b }.Connect();
                new MEPCurve[] { b, c }.Connect();
            });
            var elbows = MepConnectTests.Fittings(m, m.PipeType.Elbow);
            var e1 = elbows.Single(e => MepConnectTests.JoinedTo(e).Contains(a.Id));
            var e2 = elbows.Single(e => MepConnectTests.JoinedTo(e).Contains(c.Id));
            var expected = new[] { a.Id, e1.Id, b.Id, e2.Id, c.Id };

            // The route runs from a to c and includes the elbows between the pipes.
            var route = new MepRouteFinder().BfsGetRoute(a, c);
            Assert.Equal(expected, route.IdSequence);

            // Scattered pieces of one run come back as that one run, end to end.
            var routes = new MepRouteFinder().BfsRegroup(new Element[] { e2, b, c, a, e1 });
            var ids = Assert.Single(routes).IdSequence.ToList();
            // The regrouped route may run in either direction, so it is turned to start at a
            // before comparing.
            if (ids[0] != a.Id)
            {
                ids.Reverse();
            }

            Assert.Equal(expected, ids);
        }

        [Fact]
        public void RouteContainsAStretchOfItselfInOrder()
        {
            var m = new TestModel();
            Pipe a = null, b = null, c = null;
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                b = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                c = m.Pipe(P(3000, 3000, 3000), P(6000, 3000, 3000));
                new MEPCurve[] { a, b }.Connect();
                new MEPCurve[] { b, c }.Connect();
            });

            // a, elbow, b is the start of a, elbow, b, elbow, c.
            var route = new MepRouteFinder().BfsGetRoute(a, c);
            // A route from a to b forms the opening stretch of the route from a to c, in the same
            // order.
            Assert.True(route.Contains(new MepRouteFinder().BfsGetRoute(a, b)));
        }

        [Fact]
        public void RouteFinderLeavesOutTeeBranchesAndTurnsBackOnlyWhenAllowed()
        {
            // A run with a branch: from the run onto the branch only when tee branches are followed.
            var m = new TestModel();
            Pipe run = null, branch = null;
            m.InTransaction(() =>
            {
                run = m.Pipe(P(0, 0, 3000), P(6000, 0, 3000));
                branch = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                new MEPCurve[] { run, branch }.Connect();
            });
            var tee = Assert.Single(MepConnectTests.Fittings(m, m.PipeType.Tee));
            // By default the finder does not turn from the run onto the tee branch, so no route is
            // found.
            Assert.Null(new MepRouteFinder().BfsGetRoute(run, branch));
            // With tee branches followed, the route goes run, tee, branch.
            Assert.Equal(new[] { run.Id, tee.Id, branch.Id }, new MepRouteFinder { ExcludeTeeBranch = false }.BfsGetRoute(run, branch).IdSequence);
            var other = m.All<Pipe>().Single(p => p.Id != run.Id && p.Id != branch.Id);
            // The piece cut off the run lies straight through the tee, so it is reached even by
            // default.
            Assert.Equal(new[] { run.Id, tee.Id, other.Id }, new MepRouteFinder().BfsGetRoute(run, other).IdSequence);

            // A U: out along +x, across, back along -x.
            m = new TestModel();
            Pipe a = null, c = null;
            m.InTransaction(() =>
            {
                a = m.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                var b = m.Pipe(P(3000, 0, 3000), P(3000, 3000, 3000));
                c = m.Pipe(P(3000, 3000, 3000), P(0, 3000, 3000));
                new MEPCurve[] { a, b }.Connect();
                new MEPCurve[] { b, c }.Connect();
            });
            // Three pipes and two elbows give 5 elements.
            Assert.Equal(5, new MepRouteFinder().BfsGetRoute(a, c).Count);
            // c runs back along -x, opposite to a, so the route is refused when turning around is
            // not allowed.
            Assert.Null(new MepRouteFinder { AllowTurnAround = false }.BfsGetRoute(a, c));
        }
    }
}
