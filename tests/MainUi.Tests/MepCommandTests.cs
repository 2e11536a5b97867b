/*
 * Drives the MEP editing commands against an in-memory TestModel and checks the geometry they
 * leave behind. Each test builds pipes, ducts or trays inside a transaction and queues the picks
 * the command will ask for with model.Pick. It then runs the command one of two ways: through its
 * Execute override (SwapCmd, Toggle), or through RunSealedBehindLicence followed by RunWindow on
 * the view model its window would drive. RunWindow sets the shared Workspace.UiApp and
 * external-event helper, then raises the view model's commands in window order, with the test's
 * settings applied before picking starts. Results are read back in millimetres through MmPerFoot,
 * and joins are checked with MepElementUtil.GetAdjacentAt.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MainUi.AlignMepCurve;
using MainUi.BreakMep;
using MainUi.ConnectMepCurve;
using MainUi.CreateVertical;
using MainUi.MepCurveSpacing;
using MainUi.OffsetSaddleBend;
using MainUi.RotateAccessary;
using MainUi.SwapWidthHeight;
using RevitCommon;
using RevitCommon.Ribbon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>
    /// The MEP editing commands, each through its own code as the program joins it:
    /// licensed commands from behind the licence check (their Execute override), windowed ones through the view
    /// model or engine that the command's window drives.
    /// </summary>
    public class MepCommandTests
    {
        /// <summary>One pick of several elements (the host's PickObjects).</summary>
        private static object Many(params Element[] elements) => elements.Select(e => new Reference(e)).ToList();

        /// <summary>A point picked on an element (the host's PointOnElement pick).</summary>
        internal static Reference On(Element element, XYZ point) => new Reference(element) { GlobalPoint = point };

        /// <summary>
        /// Runs a view model as its window does: Loaded, then ContentRendered starts the picking loop through the
        /// external event; the loop runs until the queued picks run out (the user's Esc); then Unloaded.
        /// </summary>
        internal static void RunWindow(object viewModel, TestModel model, Action<object> afterLoaded = null)
        {
            // The external-event helper is a process-wide singleton; it is initialised before
            // ContentRenderedCmd so that the picking loop, which runs through the external event,
            // has it ready.
            Common.Singleton<ExternalEventHelper>.Instance.Init();
            // Workspace.UiApp is static and shared by every test, so each run points it at this
            // model's application before any command reads it.
            Workspace.UiApp = model.UiApp;
            Raise(viewModel, "LoadedCmd");
            // afterLoaded runs after LoadedCmd and before ContentRenderedCmd, so anything Loaded
            // assigns is overwritten by the test's values before the picking loop reads them.
            afterLoaded?.Invoke(viewModel);
            Raise(viewModel, "ContentRenderedCmd");
            // ContentRenderedCmd returns only once the queued picks are used up, so Unloaded is
            // raised after all the editing is done.
            Raise(viewModel, "UnloadedCmd");
        }

        private static void Raise(object viewModel, string command)
        {
            // The command is found by property name through reflection. A misspelt name yields a
            // null PropertyInfo and a NullReferenceException, and a property that is not an
            // ICommand fails the cast.
            var relay = (System.Windows.Input.ICommand)viewModel.GetType().GetProperty(command).GetValue(viewModel);
            relay.Execute(null);
        }

        /// <summary>
        /// Runs the Execute override of a sealed licensed command as CommandBase does once the licence check has
        /// passed. What it does before its window opens is done; the window can't be made here, and the text of
        /// that failure (thrown, or the command's message) is returned.
        /// </summary>
        internal static string RunSealedBehindLicence(CommandBase command, TestModel model, View view = null)
        {
            // A caller may pass a view, as the CreateVertical tests do with a plan; otherwise the
            // model's default view is used.
            var data = new ExternalCommandData(model.UiApp, view ?? model.View);
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Aid is a non-public instance property of CommandBase. Setting it here gives the
            // override what CommandBase would have set before calling it.
            typeof(CommandBase).GetProperty("Aid", flags).SetValue(command, new CmdAid(data));
            Workspace.UiApp = model.UiApp;
            // Only non-public instance methods match these flags, and the signature must be exact,
            // with the string parameter by reference; a missing match leaves execute null.
            var execute = command.GetType().GetMethod("Execute", flags, null,
                new[] { typeof(ExternalCommandData), typeof(string).MakeByRefType(), typeof(ElementSet) }, null);
            // args[1] is the ref message slot; Invoke writes the command's outgoing message back
            // into this array.
            var args = new object[] { data, string.Empty, new ElementSet() };
            try
            {
                execute.Invoke(command, args);
                // On a normal return, the message the command wrote is the result.
                // CreateVerticalRefusesOtherViewsAndEqualOffsets compares this text directly.
                return (string)args[1];
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Exceptions thrown inside Execute arrive wrapped in TargetInvocationException.
                // GetBaseException unwraps them to the innermost one, whose message the tests
                // search for NoWindowHere.
                return e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// This is the text the tests look for in RunSealedBehindLicence's result to confirm that
        /// the command got as far as opening its window.
        /// </summary>
        internal const string NoWindowHere = "WPF does not run here";

        /// <summary>
        /// Assumes the element is located by a LocationCurve whose curve is a Line; any other
        /// location throws InvalidCastException.
        /// </summary>
        internal static Line LineOf(Element element) => (Line)((LocationCurve)element.Location).Curve;

        internal static void AssertLine(Element element, XYZ start, XYZ end)
        {
            var line = LineOf(element);
            // Endpoints are compared in order, so a correct line drawn the other way fails. The
            // message prints both ends in millimetres.
            Assert.True(line.GetEndPoint(0).IsAlmostEqualTo(start) && line.GetEndPoint(1).IsAlmostEqualTo(end),
                $"{element.Id}: {line.GetEndPoint(0) * MmPerFoot} - {line.GetEndPoint(1) * MmPerFoot}");
        }

        /// <summary>The pipes of the model are these runs (in any order), joined end to end by this many fittings.</summary>
        private static void AssertRuns(TestModel model, int fittings, params (XYZ Start, XYZ End)[] runs)
        {
            // Every pipe in the model is counted, so any unrelated pipe must be removed before
            // calling this, as the saddle-bend point test does.
            var pipes = model.All<Pipe>();
            var found = string.Join("; ", pipes.Select(p => $"{LineOf(p).GetEndPoint(0) * MmPerFoot} - {LineOf(p).GetEndPoint(1) * MmPerFoot}"));
            // The counts must match first; after that, each expected run needs a pipe with the
            // same start and end in the same order.
            Assert.True(pipes.Length == runs.Length, found);
            foreach (var run in runs)
            {
                Assert.True(pipes.Any(p => LineOf(p).GetEndPoint(0).IsAlmostEqualTo(run.Start) && LineOf(p).GetEndPoint(1).IsAlmostEqualTo(run.End)),
                    $"{run.Start * MmPerFoot} - {run.End * MmPerFoot} not in {found}");
            }

            // The fitting count is every FamilyInstance in the model, so any other family instance
            // would be counted too.
            Assert.Equal(fittings, model.All<FamilyInstance>().Length);
            foreach (var pipe in pipes)
            {
                foreach (var end in new[] { LineOf(pipe).GetEndPoint(0), LineOf(pipe).GetEndPoint(1) })
                {
                    // The only ends allowed to stay unjoined are the outer ends of the 0 to 10000
                    // test pipes at 3000, plus the raised far end at 3500 used by OffsetPoint.
                    // Every other end must meet a FamilyInstance.
                    var open = end.IsAlmostEqualTo(P(0, 0, 3000)) || end.IsAlmostEqualTo(P(10000, 0, 3000)) || end.IsAlmostEqualTo(P(10000, 0, 3500));
                    Assert.True(open || MepElementUtil.GetAdjacentAt(pipe, end)?.Item1 is FamilyInstance, $"{end * MmPerFoot} is not joined");
                }
            }
        }

        /// <summary>
        /// Subclassing gives access to Execute directly, without reflection. Run sets Aid and
        /// Workspace.UiApp as RunSealedBehindLicence does, then returns the command's Result.
        /// </summary>
        private sealed class SwapCmd : SwapWidthHeightCmd
        {
            public Result Run(TestModel model)
            {
                Aid = new CmdAid(model.CommandData);
                Workspace.UiApp = model.UiApp;
                var msg = string.Empty;
                return Execute(model.CommandData, ref msg, new ElementSet());
            }
        }

        [Fact]
        public void SwapWidthHeightSwapsEachPickedDuctUntilCancelled()
        {
            var model = new TestModel();
            Duct duct = null;
            CableTray tray = null;
            model.InTransaction(() =>
            {
                duct = model.Duct(P(0, 0, 3000), P(4000, 0, 3000), 800, 400);
                tray = model.Tray(P(0, 2000, 3000), P(4000, 2000, 3000));
            });
            var trayWidth = tray.Width;
            var trayHeight = tray.Height;
            // Two picks are queued. The third request finds none left, which acts as Esc and ends
            // the command's loop.
            model.Pick(duct, tray);

            // Running out of picks still counts as success, not as Cancelled.
            Assert.Equal(Result.Succeeded, new SwapCmd().Run(model));

            // The 800 by 400 duct is expected to come back as 400 by 800.
            Assert.Equal(400, duct.Width * MmPerFoot, 6);
            Assert.Equal(800, duct.Height * MmPerFoot, 6);
            // The tray keeps the model's default size, so it is checked against its own earlier
            // values in feet rather than in millimetres.
            Assert.Equal(trayHeight, tray.Width, 9);
            Assert.Equal(trayWidth, tray.Height, 9);
        }
    
        [Fact]
        public void BreakMepCutsTheGapOutOfThePickedPipeCentredOnThePoint()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() => pipe = model.Pipe(P(0, 0, 3000), P(6000, 0, 3000)));
            // The point lies 50 off the pipe's axis. The cut is expected at its projection x =
            // 2000, so a 200 gap centred there leaves 0–1900 and 2100–6000.
            model.Pick(On(pipe, P(2000, 50, 3000)));

            RunWindow(new BreakMepWindowViewModel(), model, vm =>
            {
                var breaking = (BreakMepWindowViewModel)vm;
                breaking.MepCategories = MepCategory.RegularMep;
                breaking.BreakType = BreakType.OnePoint;
                breaking.SpacingAlign = SpacingAlign.Center;
                breaking.Spacing = Mm(200);
            });

            // The pieces are sorted by start X so the left piece is checked first.
            var pipes = model.All<Pipe>().OrderBy(p => LineOf(p).GetEndPoint(0).X).ToArray();
            Assert.Equal(2, pipes.Length);
            AssertLine(pipes[0], P(0, 0, 3000), P(1900, 0, 3000));
            AssertLine(pipes[1], P(2100, 0, 3000), P(6000, 0, 3000));
        }
    
        [Fact]
        public void AlignHorizontalPutsThePickedRunsOnTheLevelOffsetByTheirBottoms()
        {
            var model = new TestModel();
            Pipe pipe = null;
            Duct duct = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000), 100);
                duct = model.Duct(P(0, 2000, 3500), P(4000, 2000, 3500), 800, 400);
            });
            // The licensed part runs first, as far as its window. The work the window would do is
            // then exercised through the view model.
            Assert.Contains(NoWindowHere, RunSealedBehindLicence(new AlignHorizontalCmd(), model));
            model.Pick(Many(pipe, duct));

            RunWindow(new AlignHorizontalViewModel(), model, vm =>
            {
                var align = (AlignHorizontalViewModel)vm;
                align.MepCategories = MepCategory.RegularMep;
                align.AlignMethod = AlignmentMethod.RefLevel;
                align.Alignment = AlignHor.Bottom;
                align.SelectedReferLevel = model.Level;
                align.Offset = Mm(2800);
            });

            // With the level at 0, the pipe's bottom at 2800 and radius 50 put its axis at 2850.
            // The duct's bottom at 2800 and half height 200 put its axis at 3000.
            AssertLine(pipe, P(0, 0, 2850), P(4000, 0, 2850));
            AssertLine(duct, P(0, 2000, 3000), P(4000, 2000, 3000));
        }

        [Fact]
        public void AlignVerticalStretchesThePickedRisersBetweenTheOffsets()
        {
            var model = new TestModel();
            Pipe low = null, high = null;
            model.InTransaction(() =>
            {
                low = model.Pipe(P(1000, 1000, 500), P(1000, 1000, 2000));
                // This riser is drawn downward, and the check after the run expects that direction
                // kept: it still starts at the top.
                high = model.Pipe(P(2000, 1000, 2500), P(2000, 1000, 1000));
            });
            Assert.Contains(NoWindowHere, RunSealedBehindLicence(new AlignVerticalCmd(), model));
            model.Pick(Many(low, high));

            RunWindow(new AlignVerticalViewModel(), model, vm =>
            {
                var align = (AlignVerticalViewModel)vm;
                align.MepCategories = MepCategory.RegularMep;
                align.AlignMethod = AlignmentMethod.RefLevel;
                align.Alignment = AlignVer.TopBottom;
                align.SelectedReferLevel = model.Level;
                align.BottomOffset = Mm(300);
                align.TopOffset = Mm(2800);
            });

            // BottomOffset and TopOffset become the lower and upper ends of each riser, whichever
            // way it was drawn.
            AssertLine(low, P(1000, 1000, 300), P(1000, 1000, 2800));
            AssertLine(high, P(2000, 1000, 2800), P(2000, 1000, 300));
        }
    
        [Fact]
        public void ConnectMepJoinsTwoPickedPipesWithAnElbowAtTheirCorner()
        {
            var model = new TestModel();
            Pipe along = null, across = null;
            model.InTransaction(() =>
            {
                along = model.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                across = model.Pipe(P(4000, 1000, 3000), P(4000, 4000, 3000));
            });
            model.Pick(Many(along, across));

            // Only the category is set; the two queued picks form one pick of both pipes.
            RunWindow(new ConnectMepViewModel(), model, vm => ((ConnectMepViewModel)vm).MepCategories = MepCategory.RegularMep);

            var elbow = model.All<FamilyInstance>().Single();
            Assert.Equal(model.PipeType.Elbow.Id, elbow.Symbol.Id);
            var corner = P(4000, 0, 3000);
            Assert.True(LineOf(along).GetEndPoint(0).IsAlmostEqualTo(P(0, 0, 3000)));
            Assert.True(LineOf(across).GetEndPoint(1).IsAlmostEqualTo(P(4000, 4000, 3000)));
            // Item1 of GetAdjacentAt is the element joined at that point, so both pipes must meet
            // the same elbow.
            Assert.Equal(elbow.Id, MepElementUtil.GetAdjacentAt(along, LineOf(along).GetEndPoint(1)).Item1.Id);
            Assert.Equal(elbow.Id, MepElementUtil.GetAdjacentAt(across, LineOf(across).GetEndPoint(0)).Item1.Id);
            // The ends stop short of the corner by the elbow's length; 300 is the allowed margin
            // on either pipe.
            Assert.True(LineOf(along).GetEndPoint(1).DistanceTo(corner) < Mm(300));
            Assert.True(LineOf(across).GetEndPoint(0).DistanceTo(corner) < Mm(300));
        }
    
        [Fact]
        public void OffsetDimensionLiftsThePickedPipeOverTheObstacle()
        {
            var model = new TestModel();
            Pipe pipe = null;
            Duct duct = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(10000, 0, 3000), 100);
                duct = model.Duct(P(5000, -3000, 3000), P(5000, 3000, 3000), 400, 400);
            });
            // Here the window failure is checked by its leading text rather than by NoWindowHere.
            Assert.StartsWith("发生异常：", RunSealedBehindLicence(new OffsetDimensionCmd(), model)); // its window
            // Three picks are queued: the pipe to move, the duct to pass over, and a point at x =
            // 9000 that picks which part stays raised.
            model.Pick(Many(pipe), Many(duct), On(pipe, P(9000, 50, 3000)));

            RunWindow(new OffsetDimensionViewModel(), model, vm =>
            {
                var offset = (OffsetDimensionViewModel)vm;
                offset.Mode = MepConnection.DimensionMode.NetDistance;
                offset.NetDistMode = MepConnection.NetDistDimMode.FootPoint;
                offset.InsulationUsage = InsulationUsage.WithoutInsulation;
                offset.Orient = RevitOrient.Top;
                offset.Angle = Math.PI / 4;
                offset.Distance = Mm(300);
                offset.Height = Mm(500);
            });

            // Net distances: 500 clear over the duct's top (3200) for the pipe's bottom (radius 50); the bend starts
            // 300 or more before the duct's near side (4800), at the angle of 45 degrees; it stays up toward the picked end.
            var low = model.All<Pipe>().Single(p => LineOf(p).GetEndPoint(0).IsAlmostEqualTo(P(0, 0, 3000)));
            // The raised run is identified by its far end; 3750 is the duct top 3200, plus 500
            // clear, plus the radius of 50.
            var high = model.All<Pipe>().Single(p => LineOf(p).GetEndPoint(1).IsAlmostEqualTo(P(10000, 0, 3750)));
            var slope = model.All<Pipe>().Single(p => p.Id != low.Id && p.Id != high.Id);
            // The lower bound allows for the bend's fitting, which takes up length along the pipe
            // before the slope begins.
            Assert.InRange(LineOf(low).GetEndPoint(1).X * MmPerFoot, 4000, 4500);
            Assert.Equal(3750, LineOf(high).GetEndPoint(0).Z * MmPerFoot, 6);
            // A Z to X ratio of exactly 1 means a 45 degree slope rising toward +X, as Angle asks.
            Assert.Equal(1, LineOf(slope).Direction.Z / LineOf(slope).Direction.X, 6);
            // One fitting sits at each end of the slope, which is what the next assertion checks.
            Assert.Equal(2, model.All<FamilyInstance>().Length);
            Assert.All(new[] { LineOf(slope).GetEndPoint(0), LineOf(slope).GetEndPoint(1) },
                end => Assert.IsType<FamilyInstance>(MepElementUtil.GetAdjacentAt(slope, end).Item1));
        }
    
        [Fact]
        public void OffsetPointLiftsThePipeFromThePickedPointTowardTheSecond()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() => pipe = model.Pipe(P(0, 0, 3000), P(10000, 0, 3000), 100));
            Assert.StartsWith("发生异常：", RunSealedBehindLicence(new OffsetPointCmd(), model)); // its window
            // The first point sets where the rise starts, and the second sets which side of it is
            // raised.
            model.Pick(On(pipe, P(4000, 50, 3000)), On(pipe, P(8000, 50, 3000)));

            RunWindow(new OffsetPointViewModel(), model, vm =>
            {
                var offset = (OffsetPointViewModel)vm;
                offset.MepCategories = MepCategory.RegularMep;
                offset.IfBatch = false;
                offset.Orient = RevitOrient.Top;
                offset.Angle = Math.PI / 4;
                offset.Height = Mm(500);
            });

            // From the picked point the pipe rises 500 at 45 degrees and stays up toward the second pick.
            AssertRuns(model, 2, (P(0, 0, 3000), P(4000, 0, 3000)), (P(4000, 0, 3000), P(4500, 0, 3500)), (P(4500, 0, 3500), P(10000, 0, 3500)));
        }

        [Fact]
        public void SaddleBendPointBendsThePipeOverBetweenTheTwoPickedPoints()
        {
            var model = new TestModel();
            Pipe pipe = null, apart = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(10000, 0, 3000), 100);
                apart = model.Pipe(P(0, 2000, 3000), P(10000, 2000, 3000), 100);
            });
            // The second point on a parallel pipe not joined to the first is refused; the next one is taken.
            model.Pick(On(pipe, P(3000, 50, 3000)), On(apart, P(7000, 2050, 3000)), On(pipe, P(7000, 50, 3000)));

            RunWindow(new SaddleBendPointViewModel(), model, vm =>
            {
                var bend = (SaddleBendPointViewModel)vm;
                bend.MepCategories = MepCategory.RegularMep;
                bend.IfBatch = false;
                bend.Orient = RevitOrient.Top;
                bend.Angle = Math.PI / 4;
                bend.Height = Mm(500);
            });

            // The pipe apart is as it was; it is not one of the runs below.
            AssertLine(apart, P(0, 2000, 3000), P(10000, 2000, 3000));
            // Deleting it keeps AssertRuns' pipe count and open-end list to the bent pipe alone.
            model.InTransaction(() => model.Doc.Delete(apart.Id));
            // Up 500 at 45 degrees from the first point, down again to the second.
            AssertRuns(model, 4, (P(0, 0, 3000), P(3000, 0, 3000)), (P(3000, 0, 3000), P(3500, 0, 3500)), (P(3500, 0, 3500), P(6500, 0, 3500)),
                (P(6500, 0, 3500), P(7000, 0, 3000)), (P(7000, 0, 3000), P(10000, 0, 3000)));
        }

        [Fact]
        public void SaddleBendDimensionBendsThePipeOverTheObstacle()
        {
            var model = new TestModel();
            Pipe pipe = null;
            Duct duct = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(10000, 0, 3000), 100);
                duct = model.Duct(P(5000, -3000, 3000), P(5000, 3000, 3000), 400, 400);
            });
            // The pipe is one pick and the duct another; no point pick is needed, since a saddle
            // returns down on both sides.
            model.Pick(Many(pipe), Many(duct));

            RunWindow(new SaddleBendDimensionViewModel(), model, vm =>
            {
                var bend = (SaddleBendDimensionViewModel)vm;
                bend.Mode = MepConnection.DimensionMode.NetDistance;
                bend.NetDistMode = MepConnection.NetDistDimMode.FootPoint;
                bend.InsulationUsage = InsulationUsage.WithoutInsulation;
                bend.Orient = RevitOrient.Top;
                bend.Angle = Math.PI / 4;
                bend.Distance = Mm(300);
                bend.Height = Mm(100);
            });

            // 100 clear over the duct's top (3200) for the pipe's bottom (radius 50); each bend's foot 300 from the
            // duct's side plus the pipe's half height times tan(22.5 degrees).
            var foot = 300 + 50 * Math.Tan(Math.PI / 8);
            // Worked through: foot is about 300 + 20.7 = 320.7, so the rise runs from about 4479.3
            // to 4829.3, the top from 3350 to 3000. The top at 3350 is the duct top 3200, plus 100
            // clear, plus the radius of 50.
            AssertRuns(model, 4, (P(0, 0, 3000), P(4800 - foot, 0, 3000)), (P(4800 - foot, 0, 3000), P(5150 - foot, 0, 3350)),
                (P(5150 - foot, 0, 3350), P(4850 + foot, 0, 3350)), (P(4850 + foot, 0, 3350), P(5200 + foot, 0, 3000)), (P(5200 + foot, 0, 3000), P(10000, 0, 3000)));
        }
    
        [Fact]
        public void MepCurveSpacingSpacesThePickedPipesFromTheReference()
        {
            var model = new TestModel();
            Pipe first = null, second = null, third = null;
            model.InTransaction(() =>
            {
                first = model.Pipe(P(0, 0, 3000), P(6000, 0, 3000), 100);
                second = model.Pipe(P(0, 300, 3000), P(6000, 300, 3000), 100);
                third = model.Pipe(P(0, 1400, 3000), P(6000, 1400, 3000), 100);
            });
            Assert.Contains(NoWindowHere, RunSealedBehindLicence(new MepCurveSpacingCmd(), model));
            model.Pick(Many(first, second, third));

            // This view model comes from the shared locator rather than being built new, so it
            // keeps any state left by an earlier run.
            RunWindow(Common.Singleton<MainUi.ViewModel.ViewModelLocator>.Instance.MepCurveSpacing, model, vm =>
            {
                var spacing = (MepCurveSpacingViewModel)vm;
                spacing.PipeChecked = true;
                spacing.PipeConduitMethod = MepAdjustment.SpacingMethod.Center;
                // With consistent distance on, every follower is placed 500 from the one before
                // it, not at its own distance.
                spacing.IfConsistantDistance = true;
                spacing.SpacingDistance = Mm(500);
            });

            // The first (the most parallel run) is the reference; the others follow it 500 apart, centre to centre.
            AssertLine(first, P(0, 0, 3000), P(6000, 0, 3000));
            // The second pipe moves out from 300 to 500, and the third moves in from 1400 to 1000.
            AssertLine(second, P(0, 500, 3000), P(6000, 500, 3000));
            AssertLine(third, P(0, 1000, 3000), P(6000, 1000, 3000));
        }

        [Fact]
        public void RotateAccessarySpinsThePickedValveAboutItsPipeAxis()
        {
            var model = new TestModel();
            FamilyInstance valve = null;
            model.InTransaction(() =>
            {
                var family = model.Add(new Family { Name = "闸阀" });
                // The family and type are put in the pipe accessory category, matching the
                // PipeAccessaryChecked option set below.
                family.Category = model.Doc.GetCategory(BuiltInCategory.OST_PipeAccessory);
                var symbol = model.Add(new FamilySymbol { Name = "DN100", FamilyId = family.Id });
                symbol.Category = family.Category;
                // The valve is placed without a host pipe; its connectors give the axis the
                // rotation is checked against.
                valve = model.Doc.Create.NewFamilyInstance(P(1000, 0, 3000), symbol, model.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            });
            Assert.Contains(NoWindowHere, RunSealedBehindLicence(new RotateAccessaryCmd(), model));
            // Picked twice: the angle is the valve's spin from upright, not a step, so the second pick changes nothing.
            model.Pick(valve, valve);

            RunWindow(new RotateAccessaryViewModel(), model, vm =>
            {
                var rotate = (RotateAccessaryViewModel)vm;
                rotate.PipeAccessaryChecked = true;
                rotate.IfClockwise = true;
                rotate.Angle = Math.PI / 6;
            });

            // Each connector must stay at the placed point, with its axis still along X, whatever
            // the spin.
            Assert.All(valve.MEPModel.ConnectorManager.Connectors.Cast<Connector>(), c =>
            {
                Assert.True(c.Origin.IsAlmostEqualTo(P(1000, 0, 3000)));
                Assert.Equal(1, Math.Abs(c.CoordinateSystem.BasisZ.X), 9);
                // BasisY should lie 30 degrees from vertical, which is the Angle of PI/6.
                Assert.Equal(30, c.CoordinateSystem.BasisY.AngleTo(XYZ.BasisZ) * 180 / Math.PI, 6);
            });
        }

        [Fact]
        public void SwapWidthHeightPassesOverRoundSections()
        {
            var model = new TestModel();
            DuctType roundType = null;
            Duct round = null, rectangular = null;
            Pipe pipe = null;
            model.InTransaction(() =>
            {
                // The round type's profile makes the duct report a Diameter instead of a width and
                // height.
                roundType = model.Add(new DuctType { Name = "圆形风管", Shape = ConnectorProfileType.Round });
                round = Duct.Create(model.Doc, model.DuctSystem.Id, roundType.Id, model.Level.Id, P(0, 0, 3000), P(4000, 0, 3000));
                pipe = model.Pipe(P(0, 1000, 3000), P(4000, 1000, 3000));
                rectangular = model.Duct(P(0, 2000, 3000), P(4000, 2000, 3000), 1000, 250);
            });
            // The round duct's diameter is kept so it can be compared unchanged after the run.
            var diameter = round.Diameter;
            model.Pick(round, pipe, rectangular);

            Assert.Equal(Result.Succeeded, new SwapCmd().Run(model));

            Assert.Equal(diameter, round.Diameter, 9);
            // The pipe keeps its diameter of 100, so a picked pipe is not resized either.
            Assert.Equal(100, pipe.Diameter * MmPerFoot, 6);
            Assert.Equal(250, rectangular.Width * MmPerFoot, 6);
            Assert.Equal(1000, rectangular.Height * MmPerFoot, 6);
        }

        [Fact]
        public void BreakMepRefusesPointsAtTheEndsAndGapsLongerThanThePipe()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() => pipe = model.Pipe(P(0, 0, 3000), P(2000, 0, 3000)));
            // TaskDialog.Shown is shared across tests, so only dialogs shown after this count are
            // searched.
            var shown = TaskDialog.Shown.Count;
            // At an end there is nothing to split (picked again); a gap of 3000 does not fit in 2000.
            model.Pick(On(pipe, P(0, 50, 3000)), On(pipe, P(-500, 50, 3000)), On(pipe, P(1000, 50, 3000)));

            RunWindow(new BreakMepWindowViewModel(), model, vm =>
            {
                var breaking = (BreakMepWindowViewModel)vm;
                breaking.MepCategories = MepCategory.RegularMep;
                breaking.BreakType = BreakType.OnePoint;
                breaking.Spacing = Mm(3000);
            });

            // After all three picks, the model still holds the single original pipe, unsplit.
            AssertLine(model.All<Pipe>().Single(), P(0, 0, 3000), P(2000, 0, 3000));
            // Each recorded dialog's Value holds its text; the test looks for the refusal about
            // gap length.
            Assert.Contains(TaskDialog.Shown.Skip(shown), d => d.Value.Contains("间隙长度超过管长"));
        }

        [Fact]
        public void BreakMepAtTwoPointsTakesOutTheRunBetweenThem()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() => pipe = model.Pipe(P(0, 0, 3000), P(6000, 0, 3000)));
            // The second point is picked before the first along the pipe.
            model.Pick(On(pipe, P(4500, 50, 3000)), On(pipe, P(1500, 50, 3000)));

            RunWindow(new BreakMepWindowViewModel(), model, vm =>
            {
                var breaking = (BreakMepWindowViewModel)vm;
                breaking.MepCategories = MepCategory.RegularMep;
                breaking.BreakType = BreakType.TwoPoint;
            });

            var pipes = model.All<Pipe>().OrderBy(p => LineOf(p).GetEndPoint(0).X).ToArray();
            Assert.Equal(2, pipes.Length);
            // The span between 1500 and 4500 is removed; the pieces keep the original outer ends.
            AssertLine(pipes[0], P(0, 0, 3000), P(1500, 0, 3000));
            AssertLine(pipes[1], P(4500, 0, 3000), P(6000, 0, 3000));
        }

        [Fact]
        public void AlignHorizontalTakesNoRisersAndAlignsNothingWithoutPicks()
        {
            var model = new TestModel();
            Pipe riser = null, pipe = null;
            model.InTransaction(() =>
            {
                riser = model.Pipe(P(1000, 1000, 500), P(1000, 1000, 2000));
                pipe = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000));
            });
            // Its result is not checked; the call only does what the command does before its
            // window.
            RunSealedBehindLicence(new AlignHorizontalCmd(), model);
            // Only the riser is picked, so nothing horizontal is offered for alignment.
            model.Pick(Many(riser));

            RunWindow(new AlignHorizontalViewModel(), model, vm =>
            {
                var align = (AlignHorizontalViewModel)vm;
                align.MepCategories = MepCategory.RegularMep;
                align.AlignMethod = AlignmentMethod.RefLevel;
                align.Alignment = AlignHor.Center;
                align.SelectedReferLevel = model.Level;
                align.Offset = Mm(2800);
            });

            AssertLine(riser, P(1000, 1000, 500), P(1000, 1000, 2000));
            // The unpicked pipe stays in place, showing that alignment touches only picks it
            // accepts.
            AssertLine(pipe, P(0, 0, 3000), P(4000, 0, 3000));
        }

        [Fact]
        public void AlignAvailabilityFollowsTheActiveViewsType()
        {
            var model = new TestModel();
            // The category set is empty; the check depends only on the active view.
            var categories = new CategorySet();
            // The ribbon asks each command class, its own availability class: refused in the 3D view.
            IExternalCommandAvailability horizontal = new AlignHorizontalCmd(), vertical = new AlignVerticalCmd();
            Assert.False(horizontal.IsCommandAvailable(model.UiApp, categories));
            Assert.False(vertical.IsCommandAvailable(model.UiApp, categories));

            ViewPlan plan = null;
            // A floor plan of the model's level is made active, which is the view type that turns
            // both commands on.
            model.InTransaction(() => plan = ViewPlan.Create(model.Doc, model.Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewTypeFloorPlan), model.Level.Id));
            model.UiDoc.ActiveView = plan;
            Assert.True(horizontal.IsCommandAvailable(model.UiApp, categories));
            Assert.True(vertical.IsCommandAvailable(model.UiApp, categories));
        }

        [Fact]
        public void SaddleBendDimensionTooTallForTheGapChangesNothingAndWarns()
        {
            var model = new TestModel();
            Pipe pipe = null;
            Duct duct = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(10000, 0, 3000), 100);
                duct = model.Duct(P(5000, -3000, 3000), P(5000, 3000, 3000), 400, 400);
            });
            var shown = TaskDialog.Shown.Count;
            model.Pick(Many(pipe), Many(duct));

            // 750 up at 45 degrees needs 1500 along the pipe each way; the feet are only 1042 apart.
            RunWindow(new SaddleBendDimensionViewModel(), model, vm =>
            {
                var bend = (SaddleBendDimensionViewModel)vm;
                bend.Mode = MepConnection.DimensionMode.NetDistance;
                bend.NetDistMode = MepConnection.NetDistDimMode.FootPoint;
                bend.InsulationUsage = InsulationUsage.WithoutInsulation;
                bend.Orient = RevitOrient.Top;
                bend.Angle = Math.PI / 4;
                bend.Distance = Mm(300);
                bend.Height = Mm(500);
            });

            // Too tall a bend must leave the pipe whole and add no fittings at all.
            AssertLine(model.All<Pipe>().Single(), P(0, 0, 3000), P(10000, 0, 3000));
            Assert.Empty(model.All<FamilyInstance>());
            // The warning is found among dialogs shown after the saved count.
            Assert.Contains(TaskDialog.Shown.Skip(shown), d => d.Value.Contains("翻弯尺寸不足"));
        }

        [Fact]
        public void ConnectMepWaitsForTwoToFourCurves()
        {
            var model = new TestModel();
            Pipe along = null, across = null;
            model.InTransaction(() =>
            {
                along = model.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                across = model.Pipe(P(4000, 1000, 3000), P(4000, 4000, 3000));
            });
            // One curve alone is picked again; the next pick is cancelled.
            model.Pick(Many(along));

            // Only the category is set; the single queued pick is all the command receives before
            // cancellation.
            RunWindow(new ConnectMepViewModel(), model, vm => ((ConnectMepViewModel)vm).MepCategories = MepCategory.RegularMep);

            // No fitting is made and neither pipe moves when fewer than two curves are picked.
            Assert.Empty(model.All<FamilyInstance>());
            AssertLine(along, P(0, 0, 3000), P(3000, 0, 3000));
            AssertLine(across, P(4000, 1000, 3000), P(4000, 4000, 3000));
        }
    }

    /// <summary>The MEP jobs that use the started add-in's ribbon (the riser's auto connect and auto rotate buttons).</summary>
    [Collection("Session")]
    public class MepRibbonCommandTests
    {
        /// <summary>
        /// Creates a floor plan of the given level and makes it the active view, since
        /// CreateVertical works from the plan's level.
        /// </summary>
        private static ViewPlan PlanOf(TestModel model, Level level)
        {
            ViewPlan plan = null;
            model.InTransaction(() => plan = ViewPlan.Create(model.Doc, model.Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewTypeFloorPlan), level.Id));
            model.UiDoc.ActiveView = plan;
            return plan;
        }

        /// <summary>Runs CreateVerticalCmd on a plan of the level and then its window's view model, with the category last used.</summary>
        private static CreateVerticalViewModel RunCreateVertical(TestModel model, Level level, Action<CreateVerticalViewModel> set)
        {
            var plan = PlanOf(model, level);
            // The licensed part must run with the plan active to get as far as its window.
            Assert.Contains(MepCommandTests.NoWindowHere, MepCommandTests.RunSealedBehindLicence(new CreateVerticalCmd(), model, plan));
            // Category is set in the initializer, so it is already in place before Loaded runs.
            var viewModel = new CreateVerticalViewModel { Category = MepCategory.Pipe };
            MepCommandTests.RunWindow(viewModel, model, vm => set((CreateVerticalViewModel)vm));
            return viewModel;
        }

        /// <summary>Runs a toggle command through IExternalCommand.Execute until its ribbon button is as wanted.</summary>
        private static void Toggle(CommandBase command, CheckedButtonModel button, bool on, TestModel model)
        {
            var msg = string.Empty;
            // Each call must change the button's Checked state, and the loop stops once it matches
            // on. If it is already as wanted, nothing runs.
            while (button.Checked != on)
            {
                // This goes through the public interface entry, unlike SwapCmd, which calls the
                // override directly.
                Assert.Equal(Result.Succeeded, ((IExternalCommand)command).Execute(model.CommandData, ref msg, new ElementSet()));
            }
        }

        [Fact]
        public void CreateVerticalMakesTheRiserAtThePickedPointBetweenOffsetsFromThePlansLevel()
        {
            // Touching Session starts the add-in, so the ribbon buttons this class toggles exist.
            // The collection keeps these tests from running at the same time.
            _ = StartedAddIn.Session;
            var model = new TestModel();
            Level upper = null;
            // The riser's offsets count from this level at 4000, giving 4500 to 7500.
            model.InTransaction(() => upper = Level.Create(model.Doc, Mm(4000)));
            model.Pick(P(1000, 2000, 0));

            RunCreateVertical(model, upper, riser =>
            {
                riser.StartOffset = Mm(500);
                riser.EndOffset = Mm(3500);
                riser.Diameter = Mm(150);
            });

            var created = model.All<Pipe>().Single();
            // The picked point's Z of 0 is ignored; only X and Y place the riser.
            MepCommandTests.AssertLine(created, P(1000, 2000, 4500), P(1000, 2000, 7500));
            Assert.Equal(150, created.Diameter * MmPerFoot, 6);
        }

        [Fact]
        public void AutoConnectJoinsTheNewRiserToThePipeUnderThePoint()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            Pipe main = null;
            // In the plan's view range (up to 2300 over the level), as the riser's ray finds what the plan shows.
            model.InTransaction(() => main = model.Pipe(P(0, 2000, 2000), P(4000, 2000, 2000)));
            var autoConnect = new AutoConnectCmd();
            // The button's state is saved so the finally block can put it back for other tests.
            var wasOn = AutoConnectCmd.Button.Checked;
            // Switching it to the opposite state first shows the setting in GuiConfig follows the
            // button.
            Toggle(autoConnect, AutoConnectCmd.Button, !wasOn, model);
            Assert.Equal(!wasOn, RevitCommon.Workspace.GuiConfig.CreateVerticalAutoConnect);
            Toggle(autoConnect, AutoConnectCmd.Button, true, model);
            try
            {
                model.Pick(P(2000, 2000, 0));
                RunCreateVertical(model, model.Level, riser =>
                {
                    riser.StartOffset = Mm(2000);
                    riser.EndOffset = Mm(5000);
                });
            }
            finally
            {
                Toggle(autoConnect, AutoConnectCmd.Button, wasOn, model);
            }

            // The riser starts on the pipe, which is split there and joined to it by a tee.
            var tee = model.All<FamilyInstance>().Single();
            Assert.Equal(model.PipeType.Tee.Id, tee.Symbol.Id);
            // The riser is the only vertical pipe; the main pipe is split into two, making three
            // pipes in all.
            var riser = model.All<Pipe>().Single(p => MepCommandTests.LineOf(p).Direction.IsAlmostEqualTo(XYZ.BasisZ));
            MepCommandTests.AssertLine(riser, P(2000, 2000, 2000), P(2000, 2000, 5000));
            Assert.Equal(3, model.All<Pipe>().Length);
            // All three pipes meet the one tee at the point where the riser starts.
            Assert.All(model.All<Pipe>(), p => Assert.Equal(tee.Id, MepElementUtil.GetAdjacentAt(p, P(2000, 2000, 2000)).Item1.Id));
        }

        [Fact]
        public void AutoRotateTurnsTheNewDuctRiserAsTheDuctUnderThePoint()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            Duct duct = null;
            // A unit direction 30 degrees from the X axis in plan, used both to draw the duct and
            // to place the pick on it.
            var along = new XYZ(Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6), 0);
            model.InTransaction(() =>
            {
                // A project has types of every duct shape.
                model.Add(new DuctType { Name = "圆形风管", Shape = ConnectorProfileType.Round });
                model.Add(new DuctType { Name = "椭圆形风管", Shape = ConnectorProfileType.Oval });
                duct = model.Duct(P(0, 0, 2000), P(0, 0, 2000) + along * Mm(4000), 800, 400);
            });
            var autoRotate = new AutoRotateCmd();
            var autoConnect = new AutoConnectCmd();
            var rotateWas = AutoRotateCmd.Button.Checked;
            var connectWas = AutoConnectCmd.Button.Checked;
            Toggle(autoRotate, AutoRotateCmd.Button, !rotateWas, model);
            Assert.Equal(!rotateWas, RevitCommon.Workspace.GuiConfig.CreateVerticalAutoRotate);
            Toggle(autoRotate, AutoRotateCmd.Button, true, model);
            // Auto connect is turned off so the new riser is only turned, not joined to the duct.
            Toggle(autoConnect, AutoConnectCmd.Button, false, model);
            try
            {
                // The pick lies 2000 along the duct in plan, at Z 0.
                model.Pick(P(0, 0, 0) + along * Mm(2000));
                var plan = PlanOf(model, model.Level);
                Assert.Contains(MepCommandTests.NoWindowHere, MepCommandTests.RunSealedBehindLicence(new CreateVerticalCmd(), model, plan));
                MepCommandTests.RunWindow(new CreateVerticalViewModel { Category = MepCategory.Duct }, model, vm =>
                {
                    var riser = (CreateVerticalViewModel)vm;
                    riser.StartOffset = Mm(2000);
                    riser.EndOffset = Mm(5000);
                    riser.Family = MepFamily.RectangularDuct;
                    // This is raised after Family changes, as the window would, before the width
                    // and height are given.
                    riser.FamilyNameChangedCmd.Execute(null);
                    riser.Width = Mm(630);
                    riser.Height = Mm(320);
                });
            }
            finally
            {
                Toggle(autoRotate, AutoRotateCmd.Button, rotateWas, model);
                Toggle(autoConnect, AutoConnectCmd.Button, connectWas, model);
            }

            var created = model.All<Duct>().Single(d => d.Id != duct.Id);
            // The riser's width runs across the duct, as the duct's does (turned 30 degrees from the plan's axes).
            MepCommandTests.AssertLine(created, P(0, 0, 2000) + along * Mm(2000), P(0, 0, 5000) + along * Mm(2000));
            // Both ducts' left-hand side directions must be parallel, meaning the riser's width is
            // turned 30 degrees like the duct's.
            Assert.True(XyzUtils.IsParallel(MEPCurveExt.GetSelfDirection(created, RevitOrient.Left), MEPCurveExt.GetSelfDirection(duct, RevitOrient.Left)));
            Assert.Equal(630, created.Width * MmPerFoot, 6);
        }

        [Fact]
        public void CreateVerticalRefusesOtherViewsAndEqualOffsets()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            // The model's default view is not a plan, so the command returns this message through
            // its ref parameter instead of throwing.
            Assert.Equal("必须在平面视图创建（不包含天花板视图）", MepCommandTests.RunSealedBehindLicence(new CreateVerticalCmd(), model));
            var shown = TaskDialog.Shown.Count;
            model.Pick(P(1000, 2000, 0));

            // Equal start and end offsets would make a riser of zero length, so the command is
            // expected to refuse them.
            RunCreateVertical(model, model.Level, riser =>
            {
                riser.StartOffset = Mm(1000);
                riser.EndOffset = Mm(1000);
            });

            // No pipe is created, and the warning appears among the dialogs shown after the saved
            // count.
            Assert.Empty(model.All<Pipe>());
            Assert.Contains(TaskDialog.Shown.Skip(shown), d => d.Value.Contains("起点与终点的偏移值太过接近"));
        }
    }
}
