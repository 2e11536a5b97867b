using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace MainUi.Tests
{
    /// <summary>
    /// A model on the host's stand-in, opened in a session as Revit would hand it to a command:
    /// a level, the usual MEP types, a 3D view as the active view. Lengths are given in millimetres.
    /// </summary>
    internal sealed class TestModel
    {
        /// <summary>
        /// Revit lengths are in feet, and 304.8 mm is one foot, so Mm(304.8) is 1.0 and Mm(100) is
        /// about 0.328.
        /// </summary>
        public const double MmPerFoot = 304.8;

        public TestModel()
        {
            App = new Application();
            UiApp = new UIApplication(App);
            Doc = new Document(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TestModel.rvt"));
            Level = Level.Create(Doc, 0);
            PipeType = Add(new PipeType { Name = "标准" });
            PipeSystem = Add(new PipingSystemType { Name = "给水" });
            DuctType = Add(new DuctType { Name = "矩形风管" });
            DuctSystem = Add(new MechanicalSystemType { Name = "送风" });
            TrayType = Add(new CableTrayType { Name = "槽式电缆桥架" });
            ConduitType = Add(new ConduitType { Name = "线管" });
            WallType = Add(new WallType { Name = "基本墙", Width = Mm(200) });
            // Each curve type gets six fitting families named after it, for example the pipe
            // type's elbow family "标准弯头" in OST_PipeFitting.
            foreach (var type in new MEPCurveType[] { PipeType, DuctType, TrayType, ConduitType })
            {
                // Any type that is none of the first three falls through to conduit fittings,
                // which here is only ConduitType.
                var fittings = type is PipeType ? BuiltInCategory.OST_PipeFitting
                    : type is DuctType ? BuiltInCategory.OST_DuctFitting
                    : type is CableTrayType ? BuiltInCategory.OST_CableTrayFitting : BuiltInCategory.OST_ConduitFitting;
                type.Elbow = Fitting(type.Name + "弯头", fittings, PartType.Elbow);
                type.Tee = Fitting(type.Name + "三通", fittings, PartType.Tee);
                type.Cross = Fitting(type.Name + "四通", fittings, PartType.Cross);
                type.Transition = Fitting(type.Name + "过渡件", fittings, PartType.Transition);
                type.Union = Fitting(type.Name + "活接头", fittings, PartType.Union);
                type.Tap = Fitting(type.Name + "接头", fittings, PartType.TapAdjustable);
            }
            UiDoc = new UIDocument(Doc);
            UiApp.ActiveUIDocument = UiDoc;
            // The view uses the document's default 3D view type, and it exists only after the UI
            // document is active.
            View = View3D.CreateIsometric(Doc, Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D));
            UiDoc.ActiveView = View;
        }

        public Application App { get; }

        public UIApplication UiApp { get; }

        public UIDocument UiDoc { get; }

        public Document Doc { get; }

        public Level Level { get; }

        public View3D View { get; }

        public PipeType PipeType { get; }

        public PipingSystemType PipeSystem { get; }

        public DuctType DuctType { get; }

        public MechanicalSystemType DuctSystem { get; }

        public CableTrayType TrayType { get; }

        public ConduitType ConduitType { get; }

        public WallType WallType { get; }

        /// <summary>
        /// A new ExternalCommandData on every access, built from the current UiApp and the 3D view.
        /// </summary>
        public ExternalCommandData CommandData => new ExternalCommandData(UiApp, View);

        public static double Mm(double mm) => mm / MmPerFoot;

        /// <summary>
        /// Takes millimetre coordinates, so P(1000, 0, 0) is an XYZ of about 3.281 feet on x.
        /// </summary>
        public static XYZ P(double x, double y, double z) => new XYZ(Mm(x), Mm(y), Mm(z));

        /// <summary>
        /// Registers the element with the document and returns it, so an element can be built and
        /// stored in one expression.
        /// </summary>
        public T Add<T>(T element) where T : Element
        {
            Doc.AddElement(element);
            return element;
        }

        /// <summary>A loaded fitting family of one part type with its one type, as a project's routing preferences name it.</summary>
        private FamilySymbol Fitting(string name, BuiltInCategory category, PartType partType)
        {
            var family = Add(new Family { Name = name });
            family.Category = Doc.GetCategory(category);
            // The part type goes into both part-type parameters as the same integer value.
            family.AddParameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE, StorageType.Integer, (int)partType, true);
            family.AddParameter(BuiltInParameter.PART_TYPE, StorageType.Integer, (int)partType, true);
            var symbol = new FamilySymbol { Name = "标准", FamilyId = family.Id };
            Add(symbol);
            // The symbol's category is copied from the family after it is added to the document.
            symbol.Category = family.Category;
            return symbol;
        }

        /// <summary>Runs an action inside a committed transaction, as the host's undo step.</summary>
        public void InTransaction(System.Action action)
        {
            // If the action throws, Commit is skipped and the transaction is disposed uncommitted.
            using (var t = new Transaction(Doc, "test"))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        public Pipe Pipe(XYZ start, XYZ end, double diameterMm = 100)
        {
            // Uses the model's one pipe system, pipe type and level, then sets the diameter from
            // millimetres, 100 mm by default.
            var pipe = Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, PipeSystem.Id, PipeType.Id, Level.Id, start, end);
            pipe.Diameter = Mm(diameterMm);
            return pipe;
        }

        public Duct Duct(XYZ start, XYZ end, double widthMm = 800, double heightMm = 400)
        {
            var duct = Autodesk.Revit.DB.Mechanical.Duct.Create(Doc, DuctSystem.Id, DuctType.Id, Level.Id, start, end);
            duct.Width = Mm(widthMm);
            duct.Height = Mm(heightMm);
            return duct;
        }

        public CableTray Tray(XYZ start, XYZ end)
        {
            // Trays keep their type's size, and here the level comes after the end points.
            return CableTray.Create(Doc, TrayType.Id, start, end, Level.Id);
        }

        public Wall Wall(XYZ start, XYZ end, double heightMm = 3000)
        {
            // The wall runs along a bound line from start to end, 3000 mm high by default.
            return Autodesk.Revit.DB.Wall.Create(Doc, Line.CreateBound(start, end), WallType.Id, Level.Id, Mm(heightMm), 0);
        }

        /// <summary>Queues what the user picks next, in order.</summary>
        public void Pick(params object[] picks)
        {
            foreach (var pick in picks)
            {
                // An element is wrapped in a Reference, the form a pick returns; any other object,
                // such as a prepared Reference or a point, is queued unchanged.
                UiDoc.Selection.Picks.Enqueue(pick is Element e ? new Reference(e) : pick);
            }
        }

        /// <summary>
        /// Returns an array snapshot, so elements added later do not change it.
        /// </summary>
        public T[] All<T>() where T : Element => new FilteredElementCollector(Doc).OfClass(typeof(T)).Cast<T>().ToArray();
    }
}
