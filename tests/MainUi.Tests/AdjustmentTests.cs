/*
 * Exercises the command base classes, the parallel-run spacing job, accessory rotation, the
 * upgrade of stored opening data and the MEPCurve size extensions against TestModel, an in-memory
 * document whose helpers (InTransaction, Pipe, Duct, Tray, Wall, Mm) build each scene. Every test
 * class joins the Adjustment collection, which xUnit runs without parallelism. Each test makes its
 * own model, creates elements in one transaction, runs the job in another, then reads results
 * back. Asserted positions are in millimetres, and Mm and MmPerFoot convert to and from model
 * units.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using AppContext;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Facilities.Upgrade;
using MepAdjustment;
using MepAdjustment.Spacing;
using RevitCommon;
using UiCommon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>
    /// These tests run alone: a command sets the session's workspace (Workspace.UiApp), and the one-window
    /// test sets the session's open window (UniqueWindow.Current).
    /// </summary>
    [CollectionDefinition("Adjustment", DisableParallelization = true)]
    public class AdjustmentCollection
    {
    }

    /// <summary>The commands' one-window and transaction rules (UiCommon).</summary>
    [Collection("Adjustment")]
    public class UniqueCommandTests
    {
        /// <summary>A transaction command as the program writes one, without the licence mark: its body opens its own change.</summary>
        private sealed class AddLevelCmd : UniqueTransactionCmd
        {
            /// <summary>
            /// Runs inside the command's own transaction. Each test sets it to the change it wants
            /// committed, or to nothing.
            /// </summary>
            public Action<Document> Body { get; set; }

            /// <summary>
            /// Counts entries into the override, so a test can prove the base class refused the
            /// command before its body ran.
            /// </summary>
            public int Runs { get; private set; }

            protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
            {
                Runs++;
                // Opens on Aid.Doc, not on the command data. The level-creating test passes only
                // if Aid.Doc is the model's document by the time this override runs.
                using (var trans = new Transaction(Aid.Doc, "加标高"))
                {
                    trans.Start();
                    Body(Aid.Doc);
                    trans.Commit();
                    return Result.Succeeded;
                }
            }
        }

        /// <summary>
        /// Goes through the public IExternalCommand.Execute, so the base class's checks run before
        /// the protected override. msg starts empty so the asserts see only what the command wrote.
        /// </summary>
        private static Result Run(IExternalCommand cmd, TestModel model, out string msg)
        {
            msg = string.Empty;
            return cmd.Execute(model.CommandData, ref msg, new ElementSet());
        }

        [Fact]
        public void TransactionCommandKeepsWhatItsBodyCommits()
        {
            var model = new TestModel();
            // The assert below must find a level at this elevation, within 1e-9 model units.
            var cmd = new AddLevelCmd { Body = doc => Level.Create(doc, Mm(3000)) };

            Assert.Equal(Result.Succeeded, Run(cmd, model, out _));

            Assert.Contains(model.All<Level>(), l => Math.Abs(l.Elevation - Mm(3000)) < 1e-9);
        }

        [Fact]
        public void TransactionCommandDoesNotStartWhereItCannotOpenATransaction()
        {
            var model = new TestModel();
            var cmd = new AddLevelCmd { Body = doc => Level.Create(doc, Mm(3000)) };
            // Counted before the runs so the last assert can show that neither refused run added a
            // level.
            var levels = model.All<Level>().Length;

            using (var open = new Transaction(model.Doc, "已开启"))
            {
                // With this transaction started the command cannot open its own, so it must fail
                // with its message instead of running.
                open.Start();
                Assert.Equal(Result.Failed, Run(cmd, model, out var msg));
                Assert.Contains("已经开启了事务", msg);
                // Rolled back before the next case, so that only the read-only flag blocks the
                // command there.
                open.RollBack();
            }

            // A read-only document is the other state in which a transaction command is refused.
            model.Doc.IsReadOnly = true;
            Assert.Equal(Result.Failed, Run(cmd, model, out var readOnly));
            Assert.Contains("只读", readOnly);

            // Runs staying at zero shows that both refusals happen in the base class, before the
            // override.
            Assert.Equal(0, cmd.Runs);
            Assert.Equal(levels, model.All<Level>().Length);
        }

        [Fact]
        public void CommandWhoseWindowIsOpenDoesNotStartAgain()
        {
            var model = new TestModel();
            var cmd = new AddLevelCmd { Body = doc => { } };
            // A command's window as the host would hold it open (a WPF window cannot be made here).
            var uniqueWindow = typeof(CommandBase).Assembly.GetType("UiCommon.UniqueWindow");
            var windowType = typeof(CommandBase).Assembly.GetType("MainUi.ConnectMepCurve.ConnectMepWindow");
            // GetUninitializedObject builds the window without running its constructor, so no WPF
            // window is created. Only its CommandType is set afterwards.
            var window = FormatterServices.GetUninitializedObject(windowType);
            var current = uniqueWindow.GetProperty("Current");
            var commandType = uniqueWindow.GetProperty("CommandType");
            // Current is static session state, so the finally clears it even when an assert fails.
            // That keeps other tests from finding a window open.
            try
            {
                // The window is marked as belonging to AddLevelCmd and then made current, so a
                // further run of that command type is refused.
                commandType.SetValue(window, typeof(AddLevelCmd));
                current.SetValue(null, window);
                Assert.Equal(Result.Failed, Run(cmd, model, out var msg));
                Assert.Equal("当前命令窗口正在运行。", msg);
                Assert.Equal(0, cmd.Runs);

                // Another command's window does not stop it.
                commandType.SetValue(window, typeof(UniqueCommandTests));
                // Runs rising to 1 shows the body ran this time.
                Assert.Equal(Result.Succeeded, Run(cmd, model, out _));
                Assert.Equal(1, cmd.Runs);
            }
            finally
            {
                current.SetValue(null, null);
            }
        }
    }

    /// <summary>Respacing parallel runs (MepAdjustment.Spacing), as the spacing window's view model calls it.</summary>
    [Collection("Adjustment")]
    public class SpacingTests
    {
        /// <summary>
        /// Evaluates the curve at its normalized midpoint (0.5) and returns the Y there in
        /// millimetres. The jobs below move runs along Y only.
        /// </summary>
        private static double Y(MEPCurve curve) => ((LocationCurve)curve.Location).Curve.Evaluate(0.5, true).Y * MmPerFoot;

        /// <summary>
        /// A plane through the origin with normal +Y. The asserted positions show that MultiSpacing
        /// measures its first distance from this plane, at Y = 0.
        /// </summary>
        private static Plane AlongY => Plane.CreateByNormalAndOrigin(XYZ.BasisY, XYZ.Zero);

        [Fact]
        public void ParallelPipesEndAtTheFirstDistanceThenTheSpacingApart()
        {
            var model = new TestModel();
            Autodesk.Revit.DB.Plumbing.Pipe a = null, b = null, c = null;
            model.InTransaction(() =>
            {
                // Given out of order: the job sorts them along the normal.
                c = model.Pipe(P(0, 2100, 3000), P(5000, 2100, 3000), 50);
                a = model.Pipe(P(0, 300, 3000), P(5000, 300, 3000), 50);
                b = model.Pipe(P(0, 900, 3000), P(5000, 900, 3000), 50);
            });

            // First distance Mm(150) and spacing Mm(300). The nearest pipe axis goes to 150, then
            // the next ones to 450 and 750; the 50 mm diameters play no part because pipes count
            // from their axes.
            model.InTransaction(() => new MultiSpacing(new MEPCurve[] { c, a, b }, AlongY, Mm(150), Mm(300), InsulationUsage.WithoutInsulation).Execute());

            Assert.Equal(150, Y(a), 3);
            Assert.Equal(450, Y(b), 3);
            Assert.Equal(750, Y(c), 3);
            // Moved across only: length and height kept.
            Assert.Equal(Mm(5000), a.GetCurve().Length, 6);
            Assert.Equal(Mm(3000), a.GetCurve().Evaluate(0.5, true).Z, 6);
        }

        [Fact]
        public void PipesCountFromTheirAxisDuctsAndTraysFromTheirFaces()
        {
            var model = new TestModel();
            MEPCurve pipe = null, duct = null, tray = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 100);
                duct = model.Duct(P(0, 3000, 3000), P(5000, 3000, 3000), 800, 400);
                tray = model.Tray(P(0, 6000, 3000), P(5000, 6000, 3000));
                // Width set to 300 mm so that half of it, 150, shows up in the tray's expected
                // position.
                tray.SetWidth(Mm(300));
            });

            model.InTransaction(() => new MultiSpacing(new[] { tray, duct, pipe }, AlongY, Mm(200), Mm(500), InsulationUsage.WithoutInsulation).Execute());

            // Pipe axis at 200; duct's near face 500 beyond the axis; tray's near face 500 beyond the duct's far face.
            Assert.Equal(200, Y(pipe), 3);
            // Trace: the duct's near face is at 200 + 500 = 700, and its axis half its 800 mm
            // width further, at 1100. The pipe's 100 mm diameter adds nothing because the pipe
            // counts from its axis.
            Assert.Equal(200 + 500 + 400, Y(duct), 3);
            // The duct's far face is at 1100 + 400 = 1500. The tray's near face sits 500 beyond,
            // at 2000, and its axis 150 further, at 2150.
            Assert.Equal(1100 + 400 + 500 + 150, Y(tray), 3);
        }

        [Fact]
        public void MethodsChosenInTheWindowSwapAxisAndFaceCounting()
        {
            var model = new TestModel();
            MEPCurve pipe = null, duct = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 100);
                duct = model.Duct(P(0, 3000, 3000), P(5000, 3000, 3000), 800, 400);
            });

            // As the window sets them: any choice but Exterior counts a pipe by its axis, any but Center a duct by its faces.
            var spacing = new MultiSpacing(new[] { pipe, duct }, AlongY, Mm(200), Mm(500), InsulationUsage.WithoutInsulation)
            {
                // Exterior counts the pipe by its faces and Center counts the duct by its axis,
                // the reverse of the defaults shown in the previous test.
                PipeMethod = SpacingMethod.Exterior,
                DuctMethod = SpacingMethod.Center,
            };
            // SameAs reads back as each type's default method: Center for a pipe and Exterior for
            // a duct.
            Assert.Equal(SpacingMethod.Center, new MultiSpacing(new[] { pipe }, AlongY, 0) { PipeMethod = SpacingMethod.SameAs }.PipeMethod);
            Assert.Equal(SpacingMethod.Exterior, new MultiSpacing(new[] { duct }, AlongY, 0) { DuctMethod = SpacingMethod.SameAs }.DuctMethod);
            // Execute, passed as a method group, runs inside the transaction just like the lambdas
            // elsewhere.
            model.InTransaction(spacing.Execute);

            // Pipe's near face at 200; the duct's axis 500 beyond the pipe's far face.
            Assert.Equal(250, Y(pipe), 1);
            // Trace: the 100 mm pipe's near face at 200 puts its axis at 250 and its far face at
            // 300. The duct's axis then sits 500 beyond, at 800, and its 800 mm width is not
            // counted.
            Assert.Equal(300 + 500, Y(duct), 1);
        }

        [Fact]
        public void WithInsulationDuctsCountFromTheInsulationFace()
        {
            var model = new TestModel();
            MEPCurve insulated = null, bare = null;
            model.InTransaction(() =>
            {
                insulated = model.Duct(P(0, 1000, 3000), P(5000, 1000, 3000), 400, 400);
                bare = model.Duct(P(0, 3000, 3000), P(5000, 3000, 3000), 400, 400);
                // Only the first duct gets 50 mm insulation; the other stays bare.
                Autodesk.Revit.DB.Mechanical.DuctInsulation.Create(model.Doc, insulated.Id, ElementId.InvalidElementId, Mm(50));
            });

            model.InTransaction(() => new MultiSpacing(new[] { bare, insulated }, AlongY, Mm(200), Mm(300), InsulationUsage.WithInsulation).Execute());

            // Insulation face at 200, duct axis 250 beyond; a duct without insulation counts from its own face.
            Assert.Equal(200 + 50 + 200, Y(insulated), 3);
            // Trace: the insulated duct's far insulation face is at 450 + 200 + 50 = 700. The bare
            // duct's own face sits 300 beyond, at 1000, and its axis 200 further, at 1200.
            Assert.Equal(700 + 300 + 200, Y(bare), 3);
        }

        [Fact]
        public void SpacingRefusesNegativeDistancesAndSplitSortsByTheSideHoldingMost()
        {
            var model = new TestModel();
            MEPCurve front = null, back = null, mostlyFront = null, mostlyBack = null;
            model.InTransaction(() =>
            {
                front = model.Duct(P(0, 1000, 3000), P(5000, 1000, 3000), 400, 400);
                back = model.Duct(P(0, -1000, 3000), P(5000, -1000, 3000), 400, 400);
                mostlyFront = model.Duct(P(0, 100, 5000), P(5000, 100, 5000), 400, 400);
                mostlyBack = model.Duct(P(0, -100, 7000), P(5000, -100, 7000), 400, 400);
            });

            // A negative first distance or spacing is rejected in the constructor, before any
            // element is moved.
            Assert.ThrowsAny<ArgumentException>(() => new MultiSpacing(new[] { front }, AlongY, -Mm(1), Mm(300)));
            Assert.ThrowsAny<ArgumentException>(() => new MultiSpacing(new[] { front }, AlongY, Mm(1), -Mm(300)));

            // front and back lie wholly on one side of Y = 0. mostlyFront and mostlyBack are 400
            // mm wide and centred 100 mm off the plane, so each straddles it with 300 mm on one
            // side and 100 mm on the other. Each goes to the side holding the 300.
            var split = MultiSpacing.SpiltElements(new Element[] { front, back, mostlyFront, mostlyBack }, AlongY);

            // First holds the +Y side and Second holds the -Y side.
            Assert.Equal(new[] { front.Id, mostlyFront.Id }, split.First.Select(e => e.Id));
            Assert.Equal(new[] { back.Id, mostlyBack.Id }, split.Second.Select(e => e.Id));
        }

        [Fact]
        public void IsolationCheckLeavesTheModelAsItWasInOrOutOfATransaction()
        {
            var model = new TestModel();
            MEPCurve refer = null, other = null;
            model.InTransaction(() =>
            {
                refer = model.Pipe(P(0, 0, 3000), P(5000, 0, 3000));
                other = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000));
            });

            // other lies 1000 mm from refer along +Y, and inside a transaction the check must
            // leave it there.
            model.InTransaction(() => Assert.True(MultiSpacing.IsIsolate(refer, other, XYZ.BasisY)));
            Assert.Equal(1000, Y(other), 6);

            // Called outside any transaction and with the direction reversed, the check still
            // gives true and leaves other in place. The document is then not modifiable, so no
            // transaction the check may open is left open.
            Assert.True(MultiSpacing.IsIsolate(refer, other, -XYZ.BasisY));
            Assert.Equal(1000, Y(other), 6);
            Assert.False(model.Doc.IsModifiable);
        }

        [Fact]
        public void SequenceComparerOrdersByMidpointThenByNearFace()
        {
            var model = new TestModel();
            MEPCurve near = null, far = null, wide = null;
            model.InTransaction(() =>
            {
                far = model.Duct(P(0, 2000, 3000), P(5000, 2000, 3000), 400, 400);
                near = model.Duct(P(0, 1000, 3000), P(5000, 1000, 3000), 400, 400);
                // Same axis as `near`, wider: its near face comes first.
                wide = model.Duct(P(0, 1000, 6000), P(5000, 1000, 6000), 800, 400);
            });
            // Compares along +Y; the vector is 10 long rather than of unit length.
            var comparer = new SpacingSequenceComparer(new XYZ(0, 10, 0));

            // A run compares equal to itself. near (Y = 1000) comes before far (Y = 2000)
            // whichever argument it is passed as.
            Assert.Equal(0, comparer.Compare(near, near));
            Assert.True(comparer.Compare(near, far) < 0);
            Assert.True(comparer.Compare(far, near) > 0);
            // wide and near share the axis at Y = 1000, so their midpoints tie. wide's near face,
            // at 600, comes before near's face at 800.
            Assert.True(comparer.Compare(wide, near) < 0);
            Assert.True(comparer.Compare(near, wide) > 0);
        }
    }

    /// <summary>Turning an accessory about its pipe's axis (MepAdjustment.AccessoryRotation), as the rotate window's view model calls it.</summary>
    [Collection("Adjustment")]
    public class AccessoryRotationTests
    {
        private static FamilyInstance Valve(TestModel model, XYZ at)
        {
            // A family and a type in the pipe-accessory category are added to the model before the
            // instance is placed in its own transaction.
            var family = model.Add(new Family { Name = "闸阀" });
            family.Category = model.Doc.GetCategory(BuiltInCategory.OST_PipeAccessory);
            var symbol = model.Add(new FamilySymbol { Name = "标准", FamilyId = family.Id });
            symbol.Category = family.Category;
            FamilyInstance valve = null;
            model.InTransaction(() => valve = model.Doc.Create.NewFamilyInstance(at, symbol, StructuralType.NonStructural));
            return valve;
        }

        /// <summary>
        /// OrderConnectors decides which end leads, and every angle in these tests is set and read
        /// through that end.
        /// </summary>
        private static Connector First(FamilyInstance valve) => AccessoryRotation.OrderConnectors(valve.GetConnectors(ConnectorType.End)).First();

        private static void Rotate(TestModel model, FamilyInstance valve, double degrees, bool clockwise = false)
        {
            // The angle is passed in radians; clockwise reverses the sense of the turn.
            model.InTransaction(() => new AccessoryRotation(First(valve), degrees * Math.PI / 180, clockwise).Execute());
        }

        /// <summary>
        /// Reads the angle back through CalcAngle with no link transform, converted to degrees.
        /// </summary>
        private static double Degrees(FamilyInstance valve, bool clockwise = false) => AccessoryRotation.CalcAngle(First(valve), null, clockwise) * 180 / Math.PI;

        [Fact]
        public void AccessoryTurnsByTheAskedAngleAboutThePipeAxis()
        {
            var model = new TestModel();
            var valve = Valve(model, P(1000, 2000, 3000));
            // Taken before the turn, so the test can show afterwards that the connector's axis has
            // not moved.
            var axis = First(valve).CoordinateSystem.BasisZ;

            Rotate(model, valve, 30);

            var t = valve.GetTransform();
            Assert.True(t.Origin.IsAlmostEqualTo(P(1000, 2000, 3000)));
            Assert.True(t.BasisX.IsAlmostEqualTo(XYZ.BasisX));
            // The turn is about X, the pipe axis: BasisX stays where it is and BasisZ ends at (0,
            // -sin 30°, cos 30°) = (0, -0.5, 0.866).
            Assert.True(t.BasisZ.IsAlmostEqualTo(new XYZ(0, -Math.Sin(Math.PI / 6), Math.Cos(Math.PI / 6))), t.BasisZ.ToString());
            Assert.True(First(valve).CoordinateSystem.BasisZ.IsAlmostEqualTo(axis));
            Assert.Equal(30, Degrees(valve), 6);
        }

        [Fact]
        public void TheAngleIsFromTheZeroDirectionNotAddedClockwiseTurnsBackAndVerticalTurnsFromY()
        {
            var model = new TestModel();
            var valve = Valve(model, P(0, 0, 3000));

            // Two turns of 30° read 30 rather than 60, because each call sets the angle measured
            // from the zero direction.
            Rotate(model, valve, 30);
            Rotate(model, valve, 30);
            Assert.Equal(30, Degrees(valve), 6);

            // A clockwise 45° reads -45 counter-clockwise and 45 clockwise, and BasisZ leans
            // toward +Y, to (0, sin 45°, cos 45°).
            Rotate(model, valve, 45, true);
            Assert.Equal(-45, Degrees(valve), 6);
            Assert.Equal(45, Degrees(valve, true), 6);
            Assert.True(valve.GetTransform().BasisZ.IsAlmostEqualTo(new XYZ(0, Math.Sin(Math.PI / 4), Math.Cos(Math.PI / 4))), valve.GetTransform().BasisZ.ToString());

            // On a riser the zero direction is +Y and the turn is about the vertical axis.
            var riser = Valve(model, P(0, 0, 0));
            // A -90° turn about Y, made directly, carries the valve's X axis onto +Z, so its pipe
            // axis stands vertical.
            model.InTransaction(() => ElementTransformUtils.RotateElement(model.Doc, riser.Id, Line.CreateUnbound(XYZ.Zero, XYZ.BasisY), -Math.PI / 2));
            Rotate(model, riser, 90);
            Assert.Equal(90, Degrees(riser), 6);
            // A level BasisY (Z = 0) at 90° to +Y matches the 90° reading. The origin staying at
            // zero shows the turn was about the axis through the valve.
            var basisY = First(riser).CoordinateSystem.BasisY;
            Assert.Equal(0, basisY.Z, 6);
            Assert.Equal(90, XYZ.BasisY.AngleTo(basisY) * 180 / Math.PI, 6);
            Assert.True(riser.GetTransform().Origin.IsAlmostEqualTo(XYZ.Zero));
        }

        [Fact]
        public void TheConnectedEndLeadsAndEveryReadingGivesTheSameAngle()
        {
            var model = new TestModel();
            var valve = Valve(model, P(1000, 0, 3000));
            var ends = valve.GetConnectors(ConnectorType.End).Cast<Connector>().ToList();
            // The end facing -X, toward the pipe built next, which runs from X = 0 up to the valve
            // at X = 1000.
            var back = ends.Single(c => c.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisX));
            model.InTransaction(() =>
            {
                var pipe = model.Pipe(P(0, 0, 3000), P(1000, 0, 3000));
                // The pipe end lying at back's origin is found by position and connected to it.
                pipe.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.Origin.IsAlmostEqualTo(back.Origin)).ConnectTo(back);
            });

            // Once connected, back is the end OrderConnectors puts first.
            Assert.Same(back, First(valve));
            Rotate(model, valve, 60);

            // Read from either end, or from a model linked in turned and moved: the same angle.
            var link = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, P(500, 0, 0));
            foreach (Connector end in valve.GetConnectors(ConnectorType.End))
            {
                Assert.Equal(60, AccessoryRotation.CalcAngle(end) * 180 / Math.PI, 6);
                Assert.Equal(60, AccessoryRotation.CalcAngle(end, link) * 180 / Math.PI, 6);
            }
            // About the X pipe axis, a 60° turn puts BasisZ at (0, -sin 60°, cos 60°).
            Assert.True(valve.GetTransform().BasisZ.IsAlmostEqualTo(new XYZ(0, -Math.Sin(Math.PI / 3), Math.Cos(Math.PI / 3))), valve.GetTransform().BasisZ.ToString());
        }
    }

    /// <summary>Bringing a document's stored data to this version (Facilities.Upgrade), as the document events call it.</summary>
    [Collection("Adjustment")]
    public class UpgradeTests
    {
        /// <summary>
        /// Schema GUIDs under which older versions stored opening data; Old looks them up.
        /// </summary>
        private static readonly Guid Guid040 = new Guid("A548A2C6-8B37-4909-BB77-F91D0F8C6983");
        private static readonly Guid Guid053 = new Guid("1F8AC8C2-D8ED-4530-89F2-E1EDB3941103");

        private static Schema Old(Guid guid)
        {
            // Forces UpgradeOpening's static constructor to run first. Schema.Lookup finds only
            // schemas already in memory, so without this call the old schema might not be found.
            RuntimeHelpers.RunClassConstructor(typeof(UpgradeOpening).TypeHandle);
            return Schema.Lookup(guid);
        }

        private static FamilyInstance Opening(TestModel model, Entity entity)
        {
            FamilyInstance opening = null;
            model.InTransaction(() =>
            {
                // The union from the model's pipe type serves as the opening, and the old entity
                // is stored on it.
                opening = model.Doc.Create.NewFamilyInstance(P(1000, 0, 3000), model.PipeType.Union, StructuralType.NonStructural);
                opening.SetEntity(entity);
            });
            return opening;
        }

        /// <summary>
        /// Null when the document has no recorded version.
        /// </summary>
        private static string Version(Document doc) => DocInfoManager.TryGetAppVersion(doc, out var v) ? v : null;

        [Fact]
        public void OpeningsOf040AreStoredByUniqueIdAndTheVersionIsRecorded()
        {
            var model = new TestModel();
            Wall wall = null;
            Autodesk.Revit.DB.Plumbing.Pipe pipe = null, gone = null;
            model.InTransaction(() =>
            {
                wall = model.Wall(P(1000, -2000, 0), P(1000, 2000, 0));
                pipe = model.Pipe(P(0, 0, 1500), P(2000, 0, 1500));
                gone = model.Pipe(P(0, 500, 1500), P(2000, 500, 1500));
            });
            var schema = Old(Guid040);
            Entity Old040(ElementId pipeId)
            {
                // Builds 040 data: the host and pipe as ElementIds, plus the insulation flag.
                var e = new Entity(schema);
                e.Set("HostId", wall.Id);
                e.Set("PipeId", pipeId);
                e.Set("Insulation", true);
                return e;
            }
            var opening = Opening(model, Old040(pipe.Id));
            var orphan = Opening(model, Old040(gone.Id));
            // Deleted after its opening stored its id, so that opening refers to nothing by the
            // time the upgrade runs.
            model.InTransaction(() => model.Doc.Delete(gone.Id));

            // Called with no transaction open.
            UpgradeManager.Upgrade(model.Doc);

            // The upgraded opening loses its old entity, and its ElementIds come back as the
            // host's and the pipe's UniqueIds.
            Assert.False(opening.GetEntity(schema).IsValid());
            var info = UpgradeOpening.GetOpeningStorageInfo(opening);
            Assert.Equal(wall.UniqueId, info.HostUniqueId);
            Assert.Equal(pipe.UniqueId, info.PipeUniqueId);
            // 040 data holds no link instance ids, so both come back empty.
            Assert.Equal(string.Empty, info.HostInstanceUniqueId);
            Assert.Equal(string.Empty, info.PipeInstanceUniqueId);
            Assert.True(info.Insulation);
            // Orthogonal comes out true, though the 040 entity has no such field.
            Assert.True(info.Orthogonal);
            // An opening whose pipe is gone keeps its old data and is no opening of this version.
            Assert.True(orphan.GetEntity(schema).IsValid());
            Assert.Null(UpgradeOpening.GetOpeningStorageInfo(orphan));
            // Only the upgraded opening is listed.
            Assert.Equal(new[] { opening.Id }, UpgradeOpening.GetAllOpenings(model.Doc).Select(o => o.Id));
            Assert.Equal(AppInfo.ProductVersion, Version(model.Doc));
            // The upgrade leaves no transaction open.
            Assert.False(model.Doc.IsModifiable);
        }

        [Fact]
        public void OpeningsOf053KeepTheirIdsAndADocumentOf054IsLeftAlone()
        {
            var model = new TestModel();
            model.InTransaction(() => DocInfoManager.SetAppVersion(model.Doc, "0.5.3.0"));
            var schema = Old(Guid053);
            Entity Old053(string n)
            {
                // Distinct strings for each call let the asserts trace each field into the new
                // data.
                var e = new Entity(schema);
                e.Set("HostInstanceUniqueId", "link-" + n);
                e.Set("HostUniqueId", "wall-" + n);
                e.Set("PipeInstanceUniqueId", string.Empty);
                e.Set("PipeUniqueId", "pipe-" + n);
                e.Set("Insulation", false);
                return e;
            }
            var opening = Opening(model, Old053("1"));

            UpgradeManager.Upgrade(model.Doc);

            // 053 data is copied field for field and the old entity is removed; Orthogonal again
            // comes out true.
            Assert.False(opening.GetEntity(schema).IsValid());
            var info = UpgradeOpening.GetOpeningStorageInfo(opening);
            Assert.Equal("link-1", info.HostInstanceUniqueId);
            Assert.Equal("wall-1", info.HostUniqueId);
            Assert.Equal(string.Empty, info.PipeInstanceUniqueId);
            Assert.Equal("pipe-1", info.PipeUniqueId);
            Assert.False(info.Insulation);
            Assert.True(info.Orthogonal);
            Assert.Equal(AppInfo.ProductVersion, Version(model.Doc));

            // A document of 0.5.4 or later: old data found there is not this upgrade's to convert.
            model.InTransaction(() => DocInfoManager.SetAppVersion(model.Doc, "0.5.4.0"));
            // Attached with the same old schema, after the version is set to 0.5.4.0.
            var later = Opening(model, Old053("2"));
            UpgradeManager.Upgrade(model.Doc);
            // later keeps its old entity and reads as no opening, and the list still holds only
            // the first opening.
            Assert.True(later.GetEntity(schema).IsValid());
            Assert.Null(UpgradeOpening.GetOpeningStorageInfo(later));
            Assert.Equal(new[] { opening.Id }, UpgradeOpening.GetAllOpenings(model.Doc).Select(o => o.Id));
        }
    }

    /// <summary>The section sizes that the jobs read and write through MEPCurveExt (Mep.DuctUtil, Mep.PipeUtil).</summary>
    [Collection("Adjustment")]
    public class MepSizeTests
    {
        [Fact]
        public void InsulationAddsOutsideLiningTakesInsideAndSettersChangeTheSection()
        {
            var model = new TestModel();
            MEPCurve duct = null, pipe = null;
            model.InTransaction(() =>
            {
                duct = model.Duct(P(0, 0, 3000), P(5000, 0, 3000), 800, 400);
                pipe = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 100);
                // The duct gets 50 mm insulation and 25 mm lining, and the pipe gets 30 mm
                // insulation.
                Autodesk.Revit.DB.Mechanical.DuctInsulation.Create(model.Doc, duct.Id, ElementId.InvalidElementId, Mm(50));
                Autodesk.Revit.DB.Mechanical.DuctLining.Create(model.Doc, duct.Id, ElementId.InvalidElementId, Mm(25));
                Autodesk.Revit.DB.Plumbing.PipeInsulation.Create(model.Doc, pipe.Id, ElementId.InvalidElementId, Mm(30));
            });

            // Trace for the 800 × 400 duct: the outside width is 800. Insulation adds 50 on each
            // side, giving 900, and lining takes 25 from each side, giving 750. The height works
            // the same way, giving 500 and 350.
            Assert.Equal(800, duct.GetWidth(SizeType.Outside) * MmPerFoot, 6);
            Assert.Equal(900, duct.GetWidth(SizeType.Insulation) * MmPerFoot, 6);
            Assert.Equal(750, duct.GetWidth(SizeType.Inside) * MmPerFoot, 6);
            Assert.Equal(500, duct.GetHeight(SizeType.Insulation) * MmPerFoot, 6);
            Assert.Equal(350, duct.GetHeight(SizeType.Inside) * MmPerFoot, 6);
            // The insulated diameter is the outside diameter plus 30 mm on each side.
            Assert.Equal(pipe.GetDiameter(SizeType.Outside) + Mm(60), pipe.GetDiameter(SizeType.Insulation), 6);
            // A pipe has no width, so asking for one throws.
            Assert.ThrowsAny<Exception>(() => pipe.GetWidth(SizeType.Outside));

            model.InTransaction(() =>
            {
                duct.SetWidth(Mm(1000));
                duct.SetHeight(Mm(250));
                pipe.SetDiameter(Mm(150));
                // A zero width is refused with an ArgumentException, inside the transaction.
                Assert.ThrowsAny<ArgumentException>(() => duct.SetWidth(0));
            });

            // Read back through the curves' own Width, Height and Diameter, which shows the
            // setters changed the section.
            Assert.Equal(1000, duct.Width * MmPerFoot, 6);
            Assert.Equal(250, duct.Height * MmPerFoot, 6);
            Assert.Equal(150, pipe.Diameter * MmPerFoot, 6);
        }
    }
}
