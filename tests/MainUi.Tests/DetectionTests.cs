/*
 * These are integration tests of clash detection, run against the session's test model. They save
 * and reload rules of each type, and run rules through DetectAgent or Detector into results kept
 * by ResultManager. They also export results to Excel and Word and read the files back, and create
 * sleeves and openings from opening rules. DetectionModel sets up each test: a fresh TestModel, a
 * project Guid made in a transaction, and Workspace pointed at the model's UI application. Managed
 * renames each rule uniquely and registers it, since Run finds its result by document Guid and
 * rule name. Every class is in the "Session" collection, so xUnit runs them one at a time over the
 * shared static managers and settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Common;
using Common.Collections;
using Detection;
using DocumentFormat.OpenXml.Packaging;
using OfficeOpenXml;
using RevitCommon;
using Wintellect.PowerCollections;
using Xunit;
using static MainUi.Tests.TestModel;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace MainUi.Tests
{
    /// <summary>
    /// A model as the detection pane finds it: opened in the session (the workspace's document) and
    /// carrying its project Guid, under which its results are kept.
    /// </summary>
    internal sealed class DetectionModel
    {
        /// <summary>
        /// Each instance has its own model and Guid, so one test's results stay apart from
        /// another's in ResultManager.
        /// </summary>
        public DetectionModel()
        {
            Model = new TestModel();
            // DocGuid, made here inside a transaction, is the key under which Run and
            // ResultManager keep this model's results.
            Model.InTransaction(() => DocGuid = DocInfoManager.CreateGuid(Model.Doc));
            // Code that reads Workspace.UiApp sees this model's session from here on.
            Workspace.UiApp = Model.UiApp;
        }

        public TestModel Model { get; }

        public Document Doc => Model.Doc;

        public Guid DocGuid { get; private set; }

        /// <summary>A rule of the rule manager (where the checks look their rule up), named uniquely for this run.</summary>
        public static T Managed<T>(T rule) where T : IRule
        {
            // A unique suffix keeps this rule apart from the ones earlier tests left in the rule
            // manager; "碰撞" becomes "碰撞 " followed by 32 hex digits.
            rule.Name += " " + Guid.NewGuid().ToString("N");
            RuleManager.RulesModel.AddRule(rule);
            return rule;
        }

        /// <summary>Runs the rule as the pane's Detect does (over the whole model unless a range is set), into the result that the pane shows.</summary>
        public IResult Run(IRule rule, Action<DetectAgent> range = null)
        {
            // On a second run for the same document and rule name this returns the existing
            // result, which the run then refills; an unknown name throws.
            var result = ResultManager.ResultsModel.GetOrCreateResult(DocGuid, rule.Name);
            // Defaults to the whole document and the active view; the optional callback can switch
            // the range to a selection filter or a view before the rule is added.
            var agent = new DetectAgent { Doc = Doc, DetectRange = DetectRange.Document, DetectView = Doc.ActiveView };
            range?.Invoke(agent);
            agent.Rules.Add(new Pair<IRule, IResult>(rule, result));
            // Detect fills the result object in place, and that same object is returned.
            agent.Detect();
            return result;
        }

        /// <summary>
        /// A record's pair as a set, so comparisons ignore which element is Id1 and which is Id2.
        /// </summary>
        public static ISet<ElementId> Ids(IResultRecord record) => new HashSet<ElementId> { record.Id1, record.Id2 };

        /// <summary>
        /// The same kind of set built from elements, to compare with Ids(record).
        /// </summary>
        public static ISet<ElementId> Ids(params Element[] elements) => new HashSet<ElementId>(elements.Select(e => e.Id));
    }

    /// <summary>Rules as the rule manager saves them and the import command loads them again.</summary>
    [Collection("Session")]
    public class DetectionRuleTests
    {
        /// <summary>
        /// Shorthand for a kind that matches one built-in category.
        /// </summary>
        private static CategoryKind Cat(BuiltInCategory category) => new CategoryKind(category);

        [Fact]
        public void RulesOfEveryTypeComeBackFromTheirRuleFiles()
        {
            // A group mixing a named filter kind and a category kind, used by both distance rules
            // to check that groups survive the file.
            var pipesAndTrays = new KindGroup(new IKind[] { new FilterKind("管道及管件"), Cat(BuiltInCategory.OST_CableTray) });
            var collision = new CollisionRule("碰撞");
            collision.Add(new CollisionRuleRecord { Kind1 = Cat(BuiltInCategory.OST_PipeCurves), Kind2 = Cat(BuiltInCategory.OST_DuctCurves) });
            collision.Insulation = true;
            var cross = new CrossRule("交叉");
            cross.Add(new CrossRuleRecord { Kind1 = pipesAndTrays, Kind2 = Cat(BuiltInCategory.OST_DuctCurves), Distance = 150 });
            var parallel = new ParallelRule("平行");
            parallel.Add(new ParallelRuleRecord { Kind1 = pipesAndTrays, Kind2 = pipesAndTrays, Distance = 300 });
            parallel.Add(new ParallelRuleRecord { Kind1 = Cat(BuiltInCategory.OST_DuctCurves), Kind2 = Cat(BuiltInCategory.OST_DuctCurves), Distance = 200 });
            // The parallel rule's criterion, whose evaluator, value and rule name are checked
            // after reloading.
            parallel.PipingCriterion = new PipingCriterion { Evaluator = NumericEvaluator.GreaterOrEqual, Value = 50 };
            var opening = OpeningRule.Create("开洞");
            // Set to false so the reload below must keep false.
            opening.WallOpeningOrthogonal = false;
            opening.Add(new OpeningRuleRecord { Kind1 = Cat(BuiltInCategory.OST_Walls), Kind2 = Cat(BuiltInCategory.OST_PipeCurves), FamilyName = "钢套管", SymbolName = "DN100" });

            // A fresh directory per run, deleted with its contents in finally.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                foreach (var rule in new IRule[] { collision, cross, parallel, opening })
                {
                    // The file name adds the '导出 ' prefix, so the name check below shows the
                    // loaded rule takes its name from the file.
                    var path = Path.Combine(dir, "导出 " + rule.Name + ".rule");
                    RuleManager.SaveRuleXml(rule, path);
                    var loaded = RuleManager.LoadRuleXml(path);

                    Assert.IsType(rule.GetType(), loaded);
                    Assert.Equal(rule.RuleType, loaded.RuleType);
                    // The rule is named after its file.
                    Assert.Equal(Path.GetFileNameWithoutExtension(path), loaded.Name);
                    Assert.Equal(rule.Insulation, loaded.Insulation);
                    Assert.Equal(rule.Records.Count, loaded.Records.Count);
                    for (var i = 0; i < rule.Records.Count; i++)
                    {
                        var saved = rule.Records[i];
                        var back = loaded.Records[i];
                        Assert.IsType(saved.GetType(), back);
                        // Kinds compare by value, since the loaded ones are new objects.
                        Assert.Equal(saved.Kind1, back.Kind1);
                        Assert.Equal(saved.Kind2, back.Kind2);
                        // Each loaded record carries its rule's name, which is the one taken from
                        // the file.
                        Assert.Equal(loaded.Name, back.RuleName);
                        // Only distance records carry a Distance to compare.
                        if (saved is DistanceRuleRecord distance)
                        {
                            Assert.Equal(distance.Distance, ((DistanceRuleRecord)back).Distance);
                        }
                    }
                }

                // The filter kind resolves again from the program's filters: pipes and their fittings.
                var group = (KindGroup)RuleManager.LoadRuleXml(Path.Combine(dir, "导出 交叉.rule")).Records[0].Kind1;
                // IsValid finds the named filter among the program's filters; its error text is
                // ignored here.
                Assert.True(group.IsValid(out _));
                // Sorted by name so the check does not rest on the order the group yields; the
                // filter gives pipes and pipe fittings, and the category kind gives cable trays.
                Assert.Equal(new[] { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting }, group.Categories.OrderBy(c => c.ToString()).ToArray());

                var loadedParallel = RuleManager.LoadRuleXml(Path.Combine(dir, "导出 平行.rule"));
                Assert.Equal(NumericEvaluator.GreaterOrEqual, loadedParallel.PipingCriterion.Evaluator);
                Assert.Equal(50, loadedParallel.PipingCriterion.Value);
                // The criterion carries the loaded rule's name, not the saved one.
                Assert.Equal(loadedParallel.Name, loadedParallel.PipingCriterion.RuleName);

                var loadedOpening = (OpeningRule)RuleManager.LoadRuleXml(Path.Combine(dir, "导出 开洞.rule"));
                var openingRecord = (OpeningRuleRecord)loadedOpening.Records[0];
                Assert.Equal("钢套管", openingRecord.FamilyName);
                Assert.Equal("DN100", openingRecord.SymbolName);
                Assert.False(loadedOpening.WallOpeningOrthogonal);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ARuleWithADotInItsNameKeepsItsWholeNameInItsFile()
        {
            // "1.5" puts a dot in the middle of the name, and the name read back from the file
            // must still be whole; the Guid keeps it unique.
            var name = "碰撞 1.5 " + Guid.NewGuid().ToString("N");
            var rule = new CollisionRule(name);
            rule.Add(new CollisionRuleRecord { Kind1 = Cat(BuiltInCategory.OST_PipeCurves), Kind2 = Cat(BuiltInCategory.OST_DuctCurves) });
            // Registers the rule and writes its file, after which rule.FilePath names it; finally
            // removes both by the rule's UniqueId.
            RuleManager.AddRulesAndFiles(new List<IRule> { rule });
            try
            {
                Assert.Equal(name, RuleManager.LoadRuleXml(rule.FilePath).Name);
            }
            finally
            {
                RuleManager.DeleteRulesAndFiles(new List<Guid> { rule.UniqueId });
            }
        }

        [Fact]
        public void ARuleFileThatIsMissingOrNotARuleIsRefused()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rule");
            // Before the file exists the load gives FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => RuleManager.LoadRuleXml(path));
            // This is well-formed XML whose root is not a rule; ThrowsAny accepts
            // SerializationException or any type derived from it.
            File.WriteAllText(path, "<Rule>不是规则</Rule>");
            try
            {
                Assert.ThrowsAny<System.Runtime.Serialization.SerializationException>(() => RuleManager.LoadRuleXml(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ACloneOfABuiltInFilterKindResolvesAmongTheBuiltInFilters()
        {
            // A built-in filter kind for rectangular ducts is cloned; the clone must still find
            // its filter and match only OST_DuctCurves.
            var clone = (FilterKind)new FilterKind(Locale.FilterName.RectDuct, true).Clone();

            // errorInfo is the failure message if IsValid returns false.
            Assert.True(clone.IsValid(out var errorInfo), errorInfo);
            Assert.Equal(BuiltInCategory.OST_DuctCurves, Assert.Single(clone.Categories));
        }

        [Fact]
        public void ABuiltInFilterKindComesBackFromItsRuleFileAsBuiltIn()
        {
            var rule = new CollisionRule("风管");
            rule.Add(new CollisionRuleRecord { Kind1 = Cat(BuiltInCategory.OST_Walls), Kind2 = new FilterKind(Locale.FilterName.RectDuct, true) });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rule");
            RuleManager.SaveRuleXml(rule, path);
            try
            {
                // The built-in kind saved as the record's second kind must resolve again after the
                // file round trip.
                var kind = (FilterKind)RuleManager.LoadRuleXml(path).Records[0].Kind2;
                Assert.True(kind.IsValid(out var errorInfo), errorInfo);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BinaryRuleFileLoadsAndAFileOfAnotherTypeIsRefused()
        {
            var rule = new CrossRule("交叉");
            rule.Add(new CrossRuleRecord { Kind1 = new KindGroup(new IKind[] { new FilterKind("管道及管件"), Cat(BuiltInCategory.OST_CableTray) }), Kind2 = Cat(BuiltInCategory.OST_DuctCurves), Distance = 150 });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rule");
            var other = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rule");
            try
            {
                // The same kind of rule in the binary format comes back with one record, its kind
                // group and its distance.
                RuleManager.SaveRuleBinary(rule, path);
                var record = (CrossRuleRecord)Assert.IsType<CrossRule>(RuleManager.LoadRuleBinary(path)).Records.Single();
                Assert.Equal(rule.Records[0].Kind1, record.Kind1);
                Assert.Equal(150, record.Distance);

                using (var fs = File.Create(other))
                {
                    // BinaryFormatter writes a valid binary file that holds a Hashtable instead of
                    // a rule, and LoadRuleBinary must refuse it.
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, new System.Collections.Hashtable { { "交叉", 150 } });
                }
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => RuleManager.LoadRuleBinary(other));
            }
            finally
            {
                File.Delete(path);
                File.Delete(other);
            }
        }

        [Fact]
        public void ARuleFileHoldingAnotherTypeIsRefused()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rule");
            // A Version written as XML is a valid file of another type; Throws demands exactly
            // SerializationException.
            XmlSerializeHelper.SaveAs(new Version(1, 2), path);
            try
            {
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => RuleManager.LoadRuleXml(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void KindGroupsOfTheSameKindsInAnotherOrderAreOneKeyOfAHashSet()
        {
            var group = new KindGroup(new IKind[] { Cat(BuiltInCategory.OST_PipeCurves), Cat(BuiltInCategory.OST_DuctCurves) });
            var reordered = new KindGroup(new IKind[] { Cat(BuiltInCategory.OST_DuctCurves), Cat(BuiltInCategory.OST_PipeCurves) });

            // KindGroup equality and hashing ignore order, so two groups of the same kinds find
            // each other in a HashSet.
            Assert.Contains(reordered, new HashSet<KindGroup> { group });
        }
    }

    /// <summary>
    /// Detection runs as the pane starts them: collision, distance (parallel and cross), overlapping records,
    /// the ranges, automatic detection of changes, and rules that match nothing or hold an invalid record.
    /// </summary>
    [Collection("Session")]
    public class DetectionRunTests
    {
        [Fact]
        public void CrossingPipesGiveOneCollisionRecord()
        {
            // P takes millimetres. Pipe a runs along X and b crosses it at x = 4000. The third
            // pipe, at y = 2000, ends at x = 3000 before reaching b, so it touches nothing.
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            var b = m.Model.Pipe(P(4000, -1000, 3000), P(4000, 4000, 3000), 150);
            m.Model.Pipe(P(0, 2000, 3000), P(3000, 2000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });

            var result = m.Run(rule);

            // A collision rule fills a CollisionResult.
            Assert.IsType<CollisionResult>(result);
            var record = Assert.Single(result.Records);
            // Compared as sets, so the order within the pair does not matter.
            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(record));
        }

        [Fact]
        public void ParallelPipesCloserThanTheNetDistanceGiveARecordAndFartherOnesNone()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            // Centre lines 560 mm apart, 460 mm between the pipes; and 640 mm apart, 540 mm between.
            var near = m.Model.Pipe(P(0, -560, 3000), P(3000, -560, 3000));
            // Of the two, only the 460 mm gap is under the 500 mm limit, while this pipe's 540 mm
            // gap is over it.
            m.Model.Pipe(P(0, 640, 3000), P(3000, 640, 3000));
            var rule = DetectionModel.Managed(new ParallelRule("平行"));
            // Distance is the net gap allowed between the pipes, 500 mm here.
            rule.Add(new ParallelRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Distance = 500 });

            var result = m.Run(rule);

            Assert.IsType<ParallelResult>(result);
            var record = Assert.Single(result.Records);
            Assert.Equal(DetectionModel.Ids(a, near), DetectionModel.Ids(record));
        }

        [Fact]
        public void CrossingPipesCloserThanTheNetDistanceGiveARecordAndFartherOnesNone()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            // Passing 560 mm above a (460 mm between the pipes), and 640 mm above (540 mm between).
            var near = m.Model.Pipe(P(2000, -1000, 3560), P(2000, 1000, 3560));
            m.Model.Pipe(P(6000, -1000, 3640), P(6000, 1000, 3640));
            var rule = DetectionModel.Managed(new CrossRule("交叉"));
            // The limit is a net gap of 500 mm: near passes at 3560 mm, 460 mm clear of a; the
            // other pipe passes at 3640 mm, 540 mm clear.
            rule.Add(new CrossRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Distance = 500 });

            var result = m.Run(rule);

            Assert.IsType<CrossResult>(result);
            var record = Assert.Single(result.Records);
            Assert.Equal(DetectionModel.Ids(a, near), DetectionModel.Ids(record));
        }

        [Fact]
        public void RecordsOfARuleThatOverlapReportAPairOnce()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            var b = m.Model.Pipe(P(4000, -1000, 3000), P(4000, 4000, 3000), 150);
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });
            // Pipes and their fittings against pipes: the same pair again, also in the other order.
            rule.Add(new CollisionRuleRecord { Kind1 = new FilterKind("管道及管件"), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });

            // Both records match a against b, and the result must hold the pair once.
            var result = m.Run(rule);

            var record = Assert.Single(result.Records);
            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(record));
        }

        [Fact]
        public void AutomaticDetectionFollowsAddedMovedAndDeletedPipes()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            var b = m.Model.Pipe(P(2000, -1000, 3000), P(2000, 1000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });
            // As the pane's automatic detection runs: a first full check, then the changes of each transaction.
            var result = new CollisionResult(m.Doc, rule);
            // AutoDetecting marks this as the automatic run that the DetectIncrement calls below
            // build on.
            var agent = new DetectAgent { Doc = m.Doc, DetectRange = DetectRange.Document, DetectView = m.Doc.ActiveView, AutoDetecting = true };
            agent.Rules.Add(new Pair<IRule, IResult>(rule, result));
            // The first full pass finds a and b crossing at x = 2000.
            agent.Detect();
            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(result.Records.Single()));

            Pipe c = null;
            m.Model.InTransaction(() => c = m.Model.Pipe(P(6000, -1000, 3000), P(6000, 1000, 3000)));
            // The three sets are added, deleted and modified ids, as the calls below use them; the
            // return pair holds new records in First and removed ones in Second.
            var changes = agent.DetectIncrement(new HashSet<ElementId> { c.Id }, new HashSet<ElementId>(), new HashSet<ElementId>());
            Assert.Equal(DetectionModel.Ids(a, c), DetectionModel.Ids(changes.First.Single()));
            // The new record joins the result, which now holds a–b and a–c.
            Assert.Equal(2, result.Count);

            // b moved clear of a: its record goes.
            m.Model.InTransaction(() => ElementTransformUtils.MoveElement(m.Doc, b.Id, P(0, 0, 1000)));
            changes = agent.DetectIncrement(new HashSet<ElementId>(), new HashSet<ElementId>(), new HashSet<ElementId> { b.Id });
            Assert.Empty(changes.First);
            // b's record leaves through Second, and a–c stays in the result.
            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(changes.Second.Single()));
            Assert.Equal(DetectionModel.Ids(a, c), DetectionModel.Ids(result.Records.Single()));

            // The id is kept in a local before c is deleted, for the lambda and the increment
            // call.
            var cId = c.Id;
            m.Model.InTransaction(() => m.Doc.Delete(cId));
            changes = agent.DetectIncrement(new HashSet<ElementId>(), new HashSet<ElementId> { cId }, new HashSet<ElementId>());
            Assert.Single(changes.Second);
            // With c deleted the result is empty.
            Assert.Empty(result.Records);
        }

        [Fact]
        public void ASelectionFilterOrAViewLimitsTheCheckToItsElements()
        {
            // Two crossing pairs: a with b near y = 0, and c with d near y = 5000.
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            var b = m.Model.Pipe(P(2000, -1000, 3000), P(2000, 1000, 3000));
            var c = m.Model.Pipe(P(0, 5000, 3000), P(8000, 5000, 3000));
            var d = m.Model.Pipe(P(2000, 4000, 3000), P(2000, 6000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });
            // A selection filter holding only a and b, created in a transaction.
            m.Model.InTransaction(() => SelectionFilterElement.Create(m.Doc, "一区", new List<ElementId> { a.Id, b.Id }));

            // The Filter range with this filter's name checks only a and b.
            var result = m.Run(rule, agent => { agent.DetectRange = DetectRange.Filter; agent.SelectionFilterName = "一区"; });
            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(result.Records.Single()));

            // With c and d isolated in the view, a View range finds only their crossing.
            m.Model.View.IsolateElementsTemporary(new List<ElementId> { c.Id, d.Id });
            result = m.Run(rule, agent => { agent.DetectRange = DetectRange.View; agent.View = m.Model.View; });
            Assert.Equal(DetectionModel.Ids(c, d), DetectionModel.Ids(result.Records.Single()));
        }

        [Fact]
        public void ARecordOfAFilterThatNoLongerExistsIsSkippedAndTheOthersRun()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            var b = m.Model.Pipe(P(4000, -1000, 3000), P(4000, 4000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            // This record's filter kind names a filter that does not exist, which makes the record
            // invalid.
            rule.Add(new CollisionRuleRecord { Kind1 = new FilterKind("已删除的过滤器"), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });

            // As the automatic detection runs it (the pane would first say that invalid items are left out).
            var result = new CollisionResult(m.Doc, rule);
            // Runs one rule through Detector directly with AutoDetecting set; the invalid record
            // is skipped and the valid one still finds a–b.
            new Detector(m.Doc, rule, DetectRange.Document) { AutoDetecting = true, DetectView = m.Doc.ActiveView }.Detect(result);

            Assert.Equal(DetectionModel.Ids(a, b), DetectionModel.Ids(result.Records.Single()));
        }

        [Fact]
        public void ARuleThatMatchesNothingGivesAnEmptyResult()
        {
            var m = new DetectionModel();
            m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            m.Model.Pipe(P(4000, -1000, 3000), P(4000, 4000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("风管桥架"));
            // Ducts against cable trays, while the model holds only pipes.
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_DuctCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_CableTray) });

            var result = m.Run(rule);

            // The result is empty rather than null, and no exception is thrown.
            Assert.Empty(result.Records);
        }

        [Fact]
        public void AFilterKindWhoseFilterNoLongerExistsMatchesNoElement()
        {
            var m = new DetectionModel();
            var pipe = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));

            // An unresolvable filter does not match, rather than throwing.
            Assert.False(new FilterKind("已删除的过滤器").IsMatch(pipe));
        }
    }

    /// <summary>The results the pane keeps per document and rule, and clearing them.</summary>
    [Collection("Session")]
    public class DetectionResultTests
    {
        [Fact]
        public void ResultsAreKeptPerDocumentAndRuleAndAreCleared()
        {
            var m = new DetectionModel();
            m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            m.Model.Pipe(P(4000, -1000, 3000), P(4000, 4000, 3000));
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });

            var result = m.Run(rule);
            // A second run refills the same result rather than adding to it.
            Assert.Same(result, m.Run(rule));
            Assert.Equal(1, result.Count);
            // Only this result is listed under this Guid, since each DetectionModel has its own.
            Assert.Equal(new[] { result }, ResultManager.ResultsModel.GetDocResultsList(m.DocGuid));
            // A rule name unknown to the rule manager makes GetOrCreateResult throw rather than
            // create a result.
            Assert.Throws<InvalidOperationException>(() => ResultManager.ResultsModel.GetOrCreateResult(m.DocGuid, "没有的规则 " + Guid.NewGuid()));

            // The result pane's clear button empties the result it shows (DisplayResult.ClearRecords).
            var cleared = 0;
            // Counts ResultCleared events; Clear must raise the event exactly once.
            result.ResultCleared += (s, e) => cleared++;
            result.Clear();
            Assert.Equal(0, result.Count);
            Assert.Equal(1, cleared);

            // Closing the document drops its results.
            ResultManager.ResultsModel.RemoveResults(m.DocGuid);
            Assert.Empty(ResultManager.ResultsModel.GetDocResultsList(m.DocGuid));
        }

        [Fact]
        public void TheResultPanesClearDoesNothingWhileNoResultIsShown()
        {
            // Only the session and workspace setup are needed; the model itself is discarded.
            _ = new DetectionModel();
            var pane = new MainUi.Detection.ResultCtrlViewModel();
            // With no result shown, the clear command must neither throw nor set one.
            pane.ClearResultCmd.Execute(null);
            Assert.Null(pane.DisplayResult.Result);
        }
    }

    /// <summary>Results exported to Excel and Word, read back.</summary>
    [Collection("Session")]
    public class DetectionExportTests
    {
        [Fact]
        public void CollisionResultIsExportedToExcelAndWordWithItsRows()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            // b and c both cross a, at x = 2000 and x = 6000, so the result has two records.
            var b = m.Model.Pipe(P(2000, -1000, 3000), P(2000, 4000, 3000), 150);
            var c = m.Model.Pipe(P(6000, -1000, 3000), P(6000, 4000, 3000), 150);
            var rule = DetectionModel.Managed(new CollisionRule("碰撞"));
            rule.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves) });
            var result = m.Run(rule);
            Assert.Equal(2, result.Count);
            var data = new ExportData { Records = result.Records, Result = result, Name = "项目" };
            // Each record's two element ids as text, in record order: the expected content of the
            // report rows.
            var expected = result.Records.Select(r => new[] { r.Id1.IntegerValue.ToString(), r.Id2.IntegerValue.ToString() }).ToList();

            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var xlsx = Path.Combine(dir, "碰撞.xlsx");
                // The same call writes Excel here and Word below, chosen by the path's extension.
                ExportManager.Export(xlsx, data, null);
                using (var package = new ExcelPackage(new FileInfo(xlsx)))
                {
                    var sheet = package.Workbook.Worksheets[1];
                    // Row 1 holds the title: the export name, then the report name.
                    Assert.Equal("项目 碰撞检查分析报告", sheet.Cells[1, 1].Text);
                    // Row 3 holds the headers; column 5 is the first element's id and column 9 the
                    // second's.
                    Assert.Equal("主体ID", sheet.Cells[3, 5].Text);
                    // The two records fill rows 4 and 5, in result order.
                    var rows = Enumerable.Range(4, 2).Select(r => new[] { sheet.Cells[r, 5].Text, sheet.Cells[r, 9].Text }).ToList();
                    Assert.Equal(expected, rows);
                    // Column 2 of a record row names the first element's category.
                    Assert.Equal(a.Category.Name, sheet.Cells[4, 2].Text);
                    // Row 6 is empty, since nothing follows the two records.
                    Assert.Equal("", sheet.Cells[6, 1].Text);
                }

                var docx = Path.Combine(dir, "碰撞.docx");
                ExportManager.Export(docx, data, null);
                using (var word = WordprocessingDocument.Open(docx, false))
                {
                    var body = word.MainDocumentPart.Document.Body;
                    // The report's heading is a paragraph outside the table.
                    Assert.Contains(body.Descendants<W.Paragraph>(), p => p.InnerText.Contains("碰撞检查"));
                    var table = body.Descendants<W.Table>().Single();
                    var rows = table.Elements<W.TableRow>().ToList();
                    // One row a record: its name, then each element with its id.
                    Assert.Equal(2, rows.Count);
                    for (var i = 0; i < 2; i++)
                    {
                        var cells = rows[i].Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                        // Cell 0 holds the record's name; cells 1 and 2 end with the "ID：" label
                        // and the element's id.
                        Assert.EndsWith("ID：" + expected[i][0], cells[1]);
                        Assert.EndsWith("ID：" + expected[i][1], cells[2]);
                    }
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    /// <summary>Distance results exported, with the rule's distance beside each pair.</summary>
    [Collection("Session")]
    public class DetectionDistanceExportTests
    {
        [Fact]
        public void ParallelResultIsExportedWithTheRuleDistance()
        {
            var m = new DetectionModel();
            var a = m.Model.Pipe(P(0, 0, 3000), P(8000, 0, 3000));
            // near lies 300 mm from a, which is 200 mm clear for 100 mm pipes and under the 500 mm
            // limit.
            var near = m.Model.Pipe(P(0, -300, 3000), P(3000, -300, 3000));
            var rule = DetectionModel.Managed(new ParallelRule("平行"));
            rule.Add(new ParallelRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Distance = 500 });
            var result = m.Run(rule);
            var record = result.Records.Single();
            var data = new ExportData { Records = result.Records, Result = result, Name = "项目" };

            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var xlsx = Path.Combine(dir, "平行.xlsx");
                ExportManager.Export(xlsx, data, null);
                using (var package = new ExcelPackage(new FileInfo(xlsx)))
                {
                    var sheet = package.Workbook.Worksheets[1];
                    // Distance results add a tenth column for the rule's net distance.
                    Assert.Equal("平行净距(mm)", sheet.Cells[3, 10].Text);
                    Assert.Equal(record.Id1.IntegerValue.ToString(), sheet.Cells[4, 5].Text);
                    Assert.Equal(record.Id2.IntegerValue.ToString(), sheet.Cells[4, 9].Text);
                    // The cell shows the rule's limit, "< 500", not the measured gap.
                    Assert.Equal("< 500", sheet.Cells[4, 10].Text);
                }

                var docx = Path.Combine(dir, "平行.docx");
                ExportManager.Export(docx, data, null);
                using (var word = WordprocessingDocument.Open(docx, false))
                {
                    var row = word.MainDocumentPart.Document.Body.Descendants<W.TableRow>().Single();
                    var cells = row.Elements<W.TableCell>().Select(c => c.InnerText).ToList();
                    // In Word the distance sits in the second cell, written "<500mm", which moves
                    // the element ids to cells 2 and 3.
                    Assert.Equal("<500mm", cells[1]);
                    Assert.EndsWith("ID：" + record.Id1.IntegerValue, cells[2]);
                    Assert.EndsWith("ID：" + record.Id2.IntegerValue, cells[3]);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    /// <summary>
    /// Openings as the create-openings command makes them: a temporary opening rule, a detection over the
    /// picked elements, an opening for each record; and their linkage through the opening updater.
    /// </summary>
    [Collection("Session")]
    public class OpeningTests
    {
        /// <summary>
        /// The model holds the opening family (its part atom, as the stand-in reads family files): a round
        /// one sized by its diameter, a rectangular one by its width and height.
        /// </summary>
        private static void LoadFamily(DetectionModel m, string familyName, string category, string type, bool round)
        {
            // A throwaway directory for the family file, deleted once the family is loaded.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, familyName + ".rfa");
            // Round types get a diameter and a sleeve outer diameter, and rectangular ones a width
            // and a height; ParamMm reads these names after creation.
            var size = round
                ? @"<直径 typeOfParameter=""Length"" units=""mm"">100</直径><套管外径 typeOfParameter=""Length"" units=""mm"">120</套管外径>"
                : @"<宽度 typeOfParameter=""Length"" units=""mm"">100</宽度><高度 typeOfParameter=""Length"" units=""mm"">100</高度>";
            // One type, named by type, also carries a length, a centre line, a hole type and a
            // system abbreviation; all lengths are in mm.
            var parts = $@"<A:part type=""user""><title>{type}</title>{size}
    <长度 typeOfParameter=""Length"" units=""mm"">200</长度><中心线 typeOfParameter=""Length"" units=""mm"">0</中心线><孔洞类型>套管</孔洞类型><系统缩写></系统缩写></A:part>";
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<entry xmlns=""http://www.w3.org/2005/Atom"" xmlns:A=""urn:schemas-autodesk-com:partatom"">
  <title>{familyName}</title>
  <category><term>{category}</term><scheme>adsk:revit:grouping</scheme></category>
  <A:family type=""user"">{parts}</A:family>
</entry>");
            try
            {
                // The load must succeed inside a transaction; the returned family is not needed.
                m.Model.InTransaction(() => Assert.True(m.Doc.LoadFamily(path, out _)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>What the command does once the user has picked: analyse, then create an opening for each record.</summary>
        private static IList<OpeningResultRecord> CreateOpenings(DetectionModel m, OpeningRule rule, params Element[] picked) =>
            CreateOpenings(m, rule, false, picked.Select(e => ElemWrap.Create(e)).ToArray());

        /// <summary>The same for picks as wraps, some of them picked through a link when links are on.</summary>
        private static IList<OpeningResultRecord> CreateOpenings(DetectionModel m, OpeningRule rule, bool revitLink, params ElemWrap[] picked)
        {
            // Makes sure the document has an opening cache before detection starts.
            OpeningManager.GetOrCreateCache(m.Doc);
            // The Selection range checks only the picked wraps; RevitLink lets wraps from linked
            // models take part.
            var agent = new DetectAgent { Doc = m.Doc, DetectRange = DetectRange.Selection, RevitLink = revitLink, DetectView = m.Doc.ActiveView };
            agent.SelectedElements.AddRange(picked);
            var result = new OpeningResult(m.Doc, rule);
            agent.Rules.Add(new Pair<IRule, IResult>(rule, result));
            agent.Detect();
            var records = result.Records.Cast<OpeningResultRecord>().ToList();
            // Every record must yield an opening, all in one transaction; afterwards each record
            // holds its OpeningId.
            m.Model.InTransaction(() => records.ForEach(r => Assert.True(CreateOpeningHandler.CreateOpening(r))));
            return records;
        }

        /// <summary>
        /// Reads the first parameter of that name, converts internal feet to millimetres and rounds
        /// to 3 decimals so whole-number comparisons hold.
        /// </summary>
        private static double ParamMm(Element e, string name) => Math.Round(e.GetParameters(name).First().AsDouble() * MmPerFoot, 3);

        [Fact]
        public void PipesThroughAWallGetSleevesOfTheSizesTheLookupTableGives()
        {
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            // The wall runs along Y at x = 3000, and both pipes cross it along X at a height of
            // 1500 mm.
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            // The stand-in's pipes are as thick outside as their size says.
            var pipe = m.Model.Pipe(P(0, 0, 1500), P(6000, 0, 1500), 108);
            var big = m.Model.Pipe(P(0, 1000, 1500), P(6000, 1000, 1500), 350);
            // With insulation off, the sleeve size follows the pipe alone.
            var model = new CreateOpeningModel { Insulation = false };
            // Sets the default family type for pipe openings.
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");

            var records = CreateOpenings(m, model.CreateRule(), wall, pipe, big);

            Assert.Equal(2, records.Count);
            var sleeve = (FamilyInstance)m.Doc.GetElement(records.Single(r => r.Id2 == pipe.Id).OpeningId);
            var bigSleeve = m.Doc.GetElement(records.Single(r => r.Id2 == big.Id).OpeningId);
            Assert.Equal("钢套管", sleeve.Symbol.FamilyName);
            // PipeND.csv: 108 mm goes up to the DN125 row; 350 mm is past the last row (300), and goes up
            // from there in the overflow steps of SizeSteps.xml (200 mm).
            Assert.Equal(125, ParamMm(sleeve, "直径"));
            Assert.Equal(500, ParamMm(bigSleeve, "直径"));
            // Through the 200 mm wall, centred in it on the pipe.
            Assert.Equal(200, ParamMm(sleeve, "长度"));
            var at = ((LocationPoint)sleeve.Location).Point;
            // The sleeve sits where the pipe's centre line crosses the middle of the wall.
            Assert.True(at.IsAlmostEqualTo(P(3000, 0, 1500)), at.ToString());
        }

        [Fact]
        public void ARiserThroughAFloorGetsAnUprightSleeveAsDeepAsTheFloor()
        {
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            var profile = CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(P(0, 0, 0), P(4000, 0, 0)), Line.CreateBound(P(4000, 0, 0), P(4000, 4000, 0)),
                Line.CreateBound(P(4000, 4000, 0), P(0, 4000, 0)), Line.CreateBound(P(0, 4000, 0), P(0, 0, 0)),
            });
            Floor floor = null;
            // A 4 m square slab, 150 mm thick, at 3000 mm on the model's level.
            m.Model.InTransaction(() => floor = Floor.AddSlab(m.Doc, new Floor(), profile, null, m.Model.Level.Id, Mm(3000), Mm(150), BuiltInCategory.OST_Floors));
            // A vertical riser through the floor, 60 mm outside.
            var riser = m.Model.Pipe(P(2000, 2000, 1000), P(2000, 2000, 5000), 60);
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");

            var record = CreateOpenings(m, model.CreateRule(), floor, riser).Single();

            var sleeve = (FamilyInstance)m.Doc.GetElement(record.OpeningId);
            // PipeND.csv: 60 mm goes up to the DN65 row; the sleeve is centred in the floor's 150 mm.
            Assert.Equal(65, ParamMm(sleeve, "直径"));
            Assert.Equal(150, ParamMm(sleeve, "长度"));
            var at = ((LocationPoint)sleeve.Location).Point;
            // Centred in the floor: 3000 − 150 / 2 = 2925, so the slab's 3000 mm is its top.
            Assert.True(at.IsAlmostEqualTo(P(2000, 2000, 2925)), at.ToString());
        }

        [Fact]
        public void OpeningResultIsExportedWithTheSleeveOfEachRecord()
        {
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            var pipe = m.Model.Pipe(P(0, 0, 1500), P(6000, 0, 1500), 100);
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");
            var record = CreateOpenings(m, model.CreateRule(), wall, pipe).Single();
            // The export uses the record's own result.
            var data = new ExportData { Records = record.Result.Records, Result = record.Result, Name = "项目" };

            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var xlsx = Path.Combine(dir, "洞口.xlsx");
                ExportManager.Export(xlsx, data, null);
                using (var package = new ExcelPackage(new FileInfo(xlsx)))
                {
                    var sheet = package.Workbook.Worksheets[1];
                    Assert.Equal(wall.Id.IntegerValue.ToString(), sheet.Cells[4, 5].Text);
                    Assert.Equal(pipe.Id.IntegerValue.ToString(), sheet.Cells[4, 9].Text);
                    // Columns 10 and 11 both read 钢套管, which is this family's name and its type's
                    // name alike.
                    Assert.Equal("钢套管", sheet.Cells[4, 10].Text);
                    Assert.Equal("钢套管", sheet.Cells[4, 11].Text);
                }

                var docx = Path.Combine(dir, "洞口.docx");
                ExportManager.Export(docx, data, null);
                using (var word = WordprocessingDocument.Open(docx, false))
                {
                    var row = word.MainDocumentPart.Document.Body.Descendants<W.TableRow>().Single();
                    var cells = row.Elements<W.TableCell>().ToList();
                    // In Word the same two values are two paragraphs of one cell.
                    Assert.Equal(new[] { "钢套管", "钢套管" }, cells[1].Elements<W.Paragraph>().Select(p => p.InnerText));
                    Assert.EndsWith("ID：" + wall.Id.IntegerValue, cells[2].InnerText);
                    Assert.EndsWith("ID：" + pipe.Id.IntegerValue, cells[3].InnerText);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RectangularDuctThroughAWallGetsAnOpeningRoundedUpToTheSizeStep()
        {
            var m = new DetectionModel();
            LoadFamily(m, "矩形风管套管-带密闭肋", "Duct Fittings", "标准", false);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            // A 430 × 230 mm duct.
            var duct = m.Model.Duct(P(0, 0, 1500), P(6000, 0, 1500), 430, 230);
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.RectDuct, "标准");

            var records = CreateOpenings(m, model.CreateRule(), wall, duct);

            var record = Assert.Single(records);
            var opening = m.Doc.GetElement(record.OpeningId);
            // SizeSteps.xml: rectangular duct openings go up in 50 mm steps.
            Assert.Equal(450, ParamMm(opening, "宽度"));
            // The height of 230 rounds up to the next 50 mm step, 250, just as the width of 430
            // rounds up to 450.
            Assert.Equal(250, ParamMm(opening, "高度"));
        }

        [Fact]
        public void WithLinkageOnTheSleeveFollowsItsPipeEveryTimeAndGoesWithIt()
        {
            _ = StartedAddIn.Session; // the add-in started: the updater has its id
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            var pipe = m.Model.Pipe(P(0, 0, 1500), P(6000, 0, 1500), 100);
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");
            var record = CreateOpenings(m, model.CreateRule(), wall, pipe).Single();
            var opening = m.Doc.GetElement(record.OpeningId);
            // The document's opening cache, as it is built when the document is opened.
            OpeningManager.RemoveCache(m.Doc);
            OpeningManager.GetOrCreateCache(m.Doc);

            // The linkage setting is kept here and restored and saved in finally, so the test
            // leaves it as it found it.
            var linkage = Workspace.AppConfig.OpeningLinkage;
            var updater = Singleton<OpeningUpdater>.Instance;
            // The updater is registered only if it was not already, and unregistered in finally
            // only in that case.
            var wasRegistered = updater.IsRegistered();
            if (!wasRegistered)
            {
                updater.Register();
            }
            try
            {
                // Raising the pipe by 300 mm raises the sleeve from 1500 to 1800 mm.
                m.Model.InTransaction(() => ElementTransformUtils.MoveElement(m.Doc, pipe.Id, P(0, 0, 300)));
                var at = ((LocationPoint)opening.Location).Point;
                Assert.True(at.IsAlmostEqualTo(P(3000, 0, 1800)), at.ToString());
                // A 500 mm move along the wall takes the sleeve to y = 500.
                m.Model.InTransaction(() => ElementTransformUtils.MoveElement(m.Doc, pipe.Id, P(0, 500, 0)));
                at = ((LocationPoint)opening.Location).Point;
                Assert.True(at.IsAlmostEqualTo(P(3000, 500, 1800)), at.ToString());

                // Deleting the pipe deletes its sleeve.
                var openingId = opening.Id;
                m.Model.InTransaction(() => m.Doc.Delete(pipe.Id));
                // The sleeve is gone along with its pipe.
                Assert.Null(m.Doc.GetElement(openingId));
            }
            finally
            {
                if (!wasRegistered)
                {
                    updater.Unregister();
                }
                Workspace.AppConfig.OpeningLinkage = linkage;
                Workspace.AppConfig.Save();
            }
        }

        [Fact]
        public void WithLinkageASleeveAlongItsPipeTurnsWithThePipeWhenThePipeIsSloped()
        {
            _ = StartedAddIn.Session;
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            var pipe = m.Model.Pipe(P(0, 0, 1500), P(6000, 0, 1500), 100);
            // WallOpeningOrthogonal is off, the case this test covers.
            var model = new CreateOpeningModel { Insulation = false, WallOpeningOrthogonal = false };
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");
            var opening = (FamilyInstance)m.Doc.GetElement(CreateOpenings(m, model.CreateRule(), wall, pipe).Single().OpeningId);
            OpeningManager.RemoveCache(m.Doc);
            OpeningManager.GetOrCreateCache(m.Doc);

            var linkage = Workspace.AppConfig.OpeningLinkage;
            var updater = Singleton<OpeningUpdater>.Instance;
            var wasRegistered = updater.IsRegistered();
            if (!wasRegistered)
            {
                updater.Register();
            }
            try
            {
                // Over 6000 mm the pipe now climbs 1000 mm, a slope of 1 in 6.
                var sloped = Line.CreateBound(P(0, 0, 1000), P(6000, 0, 2000));
                // The curve is replaced inside a transaction, where the registered updater sees
                // the change.
                m.Model.InTransaction(() => ((LocationCurve)pipe.Location).Curve = sloped);
                // The sleeve runs along the pipe (its Y axis), now sloped.
                var along = opening.GetTransform().BasisY;
                // Compared with the sloped line's unit direction.
                Assert.True(along.IsAlmostEqualTo(sloped.Direction), along.ToString());
            }
            finally
            {
                if (!wasRegistered)
                {
                    updater.Unregister();
                }
                Workspace.AppConfig.OpeningLinkage = linkage;
                Workspace.AppConfig.Save();
            }
        }

        [Fact]
        public void TurningTheLinkageOffUnregistersTheUpdater()
        {
            _ = StartedAddIn.Session;
            var updater = Singleton<OpeningUpdater>.Instance;
            var wasRegistered = updater.IsRegistered();
            // Registers first so Unregister has something to undo.
            updater.Register();
            try
            {
                updater.Unregister();
                // After Unregister, IsRegistered must report false.
                Assert.False(updater.IsRegistered());
            }
            finally
            {
                if (wasRegistered)
                {
                    // Re-registers only if the updater was registered before the test.
                    updater.Register();
                }
            }
        }

        [Fact]
        public void ASleeveOnAPipeSlightlyAskewThroughAWallKeepsThePipesOwnSize()
        {
            var m = new DetectionModel();
            LoadFamily(m, "钢套管", "Pipe Fittings", "钢套管", true);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            // 240 mm off over 6000 mm: through the 200 mm wall the crossing shifts 8 mm sideways.
            var pipe = m.Model.Pipe(P(0, 0, 1500), P(6000, 240, 1500), 100);
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.Pipe, "钢套管");

            var record = CreateOpenings(m, model.CreateRule(), wall, pipe).Single();

            // 108 mm is within 10 mm of the pipe's 100 mm, so the table is read at 100 mm: DN100, not DN125.
            Assert.Equal(100, ParamMm(m.Doc.GetElement(record.OpeningId), "直径"));
        }

        [Fact]
        public void AnInsulatedDuctFittingThroughAWallGetsAnOpeningWithTheInsulationOnBothSides()
        {
            var m = new DetectionModel();
            LoadFamily(m, "矩形风管套管-带密闭肋", "Duct Fittings", "标准", false);
            var wall = m.Model.Wall(P(3000, -2000, 0), P(3000, 2000, 0));
            // Two ducts stop 200 mm either side of the wall line at x = 3000, and a union joins
            // them inside the wall.
            var a = m.Model.Duct(P(0, 0, 1500), P(2800, 0, 1500), 400, 200);
            var b = m.Model.Duct(P(3200, 0, 1500), P(6000, 0, 1500), 400, 200);
            FamilyInstance union = null;
            m.Model.InTransaction(() =>
            {
                // Connectors are picked by their position at the facing ends.
                union = m.Doc.Create.NewUnionFitting(a.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.IsAlmostEqualTo(P(2800, 0, 1500))),
                    b.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.IsAlmostEqualTo(P(3200, 0, 1500))));
                // Puts 50 mm of insulation on the union itself.
                Autodesk.Revit.DB.Mechanical.DuctInsulation.Create(m.Doc, union.Id, ElementId.InvalidElementId, Mm(50));
            });
            // With insulation on, the opening size includes it.
            var model = new CreateOpeningModel { Insulation = true };
            model.SetDefaultSymbolName(OpeningSpecies.RectDuct, "标准");

            // Only the wall and the union are picked; the ducts themselves take no part.
            var record = CreateOpenings(m, model.CreateRule(), wall, union).Single();

            // 400 × 200 mm with 50 mm of insulation all round.
            var opening = m.Doc.GetElement(record.OpeningId);
            // 400 + 2 × 50 = 500 and 200 + 2 × 50 = 300, both already on 50 mm steps.
            Assert.Equal(500, ParamMm(opening, "宽度"));
            Assert.Equal(300, ParamMm(opening, "高度"));
        }

        [Fact]
        public void ADuctFittingThroughAnArcWallOfALinkedModelGetsItsOpeningWhereItCrosses()
        {
            var m = new DetectionModel();
            LoadFamily(m, "矩形风管套管-带密闭肋", "Duct Fittings", "标准", false);
            // In the linked model an arc wall of radius 3000 mm about its origin; the link is placed 1000 mm
            // along X, so the wall crosses the X axis at 4000 mm.
            var linked = new Document(Path.Combine(Path.GetTempPath(), "Linked.rvt"));
            // A wall type 200 mm thick in the linked document.
            var wallType = new WallType { Name = "基本墙", Width = Mm(200) };
            linked.AddElement(wallType);
            // An arc from −30° to +30° about the origin, crossing the X axis at 3000 mm.
            var arc = Arc.Create(XYZ.Zero, Mm(3000), -Math.PI / 6, Math.PI / 6, XYZ.BasisX, XYZ.BasisY);
            var wall = Wall.Create(linked, arc, wallType.Id, Level.Create(linked, 0).Id, Mm(3000), 0);
            RevitLinkInstance link = null;
            // The link instance is placed with a 1000 mm shift along X.
            m.Model.InTransaction(() => link = RevitLinkInstance.Place(m.Doc, RevitLinkType.Create(m.Doc, linked), Transform.CreateTranslation(P(1000, 0, 0))));
            // The ducts stop 200 mm either side of x = 4000, and a union joins them there.
            var a = m.Model.Duct(P(0, 0, 1500), P(3800, 0, 1500), 400, 200);
            var b = m.Model.Duct(P(4200, 0, 1500), P(8000, 0, 1500), 400, 200);
            FamilyInstance union = null;
            m.Model.InTransaction(() => union = m.Doc.Create.NewUnionFitting(a.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.IsAlmostEqualTo(P(3800, 0, 1500))),
                b.ConnectorManager.Connectors.Cast<Connector>().First(c => c.Origin.IsAlmostEqualTo(P(4200, 0, 1500)))));
            var model = new CreateOpeningModel { Insulation = false };
            model.SetDefaultSymbolName(OpeningSpecies.RectDuct, "标准");

            // Links are on, and the wall is picked through its link instance while the union is
            // picked in the host.
            var record = CreateOpenings(m, model.CreateRule(), true, ElemWrap.Create(wall, link), ElemWrap.Create(union)).Single();

            var opening = m.Doc.GetElement(record.OpeningId);
            var at = ((LocationPoint)opening.Location).Point;
            // The opening sits at the crossing in host coordinates: 3000 + 1000 = 4000 on X.
            Assert.True(at.IsAlmostEqualTo(P(4000, 0, 1500)), at.ToString());
            // The length equals the wall's 200 mm thickness.
            Assert.Equal(200, ParamMm(opening, "长度"));
        }
    }
}
