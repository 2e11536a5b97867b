/*
 * Exercises the add-in's licence, rule, view-override, related-view, filter, help, update and
 * debug commands against in-memory models, mostly by driving the view models those commands open
 * rather than their windows. Each test first reads StartedAddIn.Session so the add-in is started,
 * then builds a TestModel and points the shared Workspace.UiApp at it before a view model reads
 * it. Private steps that a window event, a dialog's OK or a file dialog would normally trigger are
 * invoked through reflection. Because the locator's view models, the rules model and the linkage
 * state are shared, tests reset them first and undo their changes in finally blocks. The Session
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppContext;
using AppContext.Protector;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Common;
using Detection;
using MainUi.PortFilter;
using MainUi.RelateViews;
using MainUi.ViewModel;
using MainUi.ViewOverrides;
using RevitCommon;
using RevitCommon.Ribbon;
using UiCommon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>What the view, licence, help and developer commands run here: the view model or engine that each drives.</summary>
    [Collection("Session")]
    public class ViewCommandTests
    {
        /// <summary>
        /// Starts from an empty message and an empty element set, and returns the Result; any text
        /// the command writes into the ref parameter comes back through message, which several
        /// tests assert on.
        /// </summary>
        private static Result Run(IExternalCommand command, TestModel model, out string message)
        {
            message = string.Empty;
            return command.Execute(model.CommandData, ref message, new ElementSet());
        }

        /// <summary>
        /// On failure the assertion text carries the command's full type name, its result and its
        /// message, so a failing command can be told apart in a loop.
        /// </summary>
        private static void Succeeds(IExternalCommand command, TestModel model)
        {
            var result = Run(command, model, out var message);
            Assert.True(result == Result.Succeeded, command.GetType().FullName + ": " + result + " " + message);
        }

        /// <summary>
        /// Runs a protected step of a dialog's view model: what its window's Loaded event (Init) or OK
        /// message (HandleMsg) starts. Loaded itself also resumes the session's picking, which other
        /// tests may be running meanwhile.
        /// </summary>
        private static void Step(NaiveVmBase vm, string name, params object[] args)
        {
            // Only non-public instance methods are looked up. If the name is missing, GetMethod
            // returns null and the call throws NullReferenceException. An exception thrown inside
            // the step arrives wrapped in TargetInvocationException.
            vm.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, args);
        }

        private static string TempDir()
        {
            // A GUID in N format gives a 32-hex-digit folder name that no other run shares;
            // callers delete the folder recursively in finally.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Flattens the tree depth-first in pre-order and leaves out the node passed in. For a root
        /// with children A (which has child A1) and B, it yields A, A1, B.
        /// </summary>
        private static IEnumerable<TreeViewElement> Nodes(TreeViewElement node) => node.Children.SelectMany(c => new[] { c }.Concat(Nodes(c)));

        private static View3D SecondView(TestModel model)
        {
            View3D view = null;
            // Assigns through the captured local because InTransaction takes an action. The
            // isometric view of the default 3D view type gives tests a second view to target or
            // relate.
            model.InTransaction(() => view = View3D.CreateIsometric(model.Doc, model.Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D)));
            return view;
        }

        // The register window's view model shows the licence state and refuses any key.
        [Fact]
        public void RegisterShowsTheUnlicensedStateAndRefusesAnyKey()
        {
            _ = StartedAddIn.Session;
            // Whether the register file exists decides the expected state, and the file must be
            // neither created nor removed by the refused activation below.
            var registerFile = AppPathUtils.GetRegisterFile();
            var hadFile = File.Exists(registerFile);
            // No key validates here: a stored key shows as failed, none as not licensed; there is no trial.
            var expected = hadFile ? AuthState.Failure : AuthState.None;
            var vm = ViewModelLocator.Instance.Register;

            // Starting loads the licence state: with no valid licence, days left is zero and both
            // dates stay null.
            vm.StartCmd.Execute(null);
            Assert.Equal(expected, vm.AuthState);
            Assert.Equal(0, vm.DaysLeft);
            Assert.Null(vm.BeginDate);
            Assert.Null(vm.EndDate);
            // X8 formats the machine code as eight upper-case hex digits padded with zeros, so a
            // code of 0x1A2B shows as 00001A2B, which is why the length is always 8.
            Assert.Equal(KeyUtils.GetMachineCode().ToString("X8"), vm.MachineCode);
            Assert.Equal(8, vm.MachineCode.Length);

            vm.Key = "ABCD-1234-EF56-7890";
            // Refused: the failure message box is what it shows, and a message box cannot open here.
            var shown = Assert.ThrowsAny<Exception>(() => vm.ActivateCmd.Execute(null));
            // The command layer may wrap the exception, so the inner one is checked when present.
            Assert.IsType<NotSupportedException>(shown.InnerException ?? shown);
            Assert.Equal(expected, vm.AuthState);
            // After the refusal no key info is held in memory, and the state is the same as before
            // the attempt.
            Assert.Null(KeyManager.KeyInfo);
            Assert.Equal(hadFile, File.Exists(registerFile));

            // Register itself rejects the same key with an InvalidOperationException carrying the
            // invalid-key message, and rejects a whitespace-only key with ArgumentException.
            Assert.Equal("注册码无效。", Assert.Throws<InvalidOperationException>(() => KeyManager.Register(vm.Key)).Message);
            Assert.Throws<ArgumentException>(() => KeyManager.Register("  "));
        }

        // The rule manager that RulesCmd opens starts on the rule last imported (its file name), once.
        [Fact]
        public void RuleManagerOpensOnTheLastImportedRuleOnceAndEditsACopy()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            Workspace.UiApp = model.UiApp;
            // GUID suffixes keep these names from clashing with rules already in the shared
            // RulesModel.
            var other = new CollisionRule("碰撞 " + Guid.NewGuid().ToString("N"));
            var imported = new ParallelRule("导入 " + Guid.NewGuid().ToString("N"));
            RuleManager.RulesModel.AddRule(other);
            RuleManager.RulesModel.AddRule(imported);
            var vm = ViewModelLocator.Instance.Rules;
            try
            {
                // As the rules control does when the window opens, then as RulesCmd does with the imported path.
                vm.ResetModel();
                // Taking the file name without extension of the rule's path gives back
                // imported.Name, which is what StartCmd matches against.
                vm.DefaultRuleName = Path.GetFileNameWithoutExtension(Path.Combine(AppPathUtils.GetRulesDir(), imported.Name + ".rule"));
                vm.StartCmd.Execute(null);

                // The current rule has the imported rule's id but is a different object.
                // DefaultRuleName is cleared once used, so it takes effect only on this start.
                Assert.Equal(imported.UniqueId, vm.CurrentRule.UniqueId);
                Assert.NotSame(imported, vm.CurrentRule);
                Assert.Null(vm.DefaultRuleName);

                // Renaming the copy leaves the model's rule with its original name, showing that
                // the dialog edits a copy.
                vm.CurrentRule.Name = "改名";
                Assert.StartsWith("导入 ", RuleManager.RulesModel.GetRule(imported.UniqueId).Name);

                // With DefaultRuleName now null, a second start falls back to the first rule in
                // AllRules.
                vm.StartCmd.Execute(null);
                Assert.Same(vm.AllRules.First(), vm.CurrentRule);
            }
            finally
            {
                // Clearing the view model and removing both rules in finally keeps the shared
                // rules model free of them even when an assertion fails.
                vm.Clear();
                RuleManager.RulesModel.RemoveRule(other.UniqueId);
                RuleManager.RulesModel.RemoveRule(imported.UniqueId);
            }
        }

        // A rule added in the rule manager keeps its records on disk when it is applied, edited and applied again.
        [Fact]
        public void ARuleAddedAppliedEditedAndAppliedAgainKeepsItsRecords()
        {
            _ = StartedAddIn.Session;
            var source = new CollisionRule("碰撞 " + Guid.NewGuid().ToString("N"));
            // One record pairs pipe and duct categories; it has to survive both applies.
            source.Add(new CollisionRuleRecord { Kind1 = new CategoryKind(BuiltInCategory.OST_PipeCurves), Kind2 = new CategoryKind(BuiltInCategory.OST_DuctCurves) });
            RuleManager.RulesModel.AddRule(source);
            var vm = ViewModelLocator.Instance.Rules;
            IRule added = null;
            try
            {
                // Added as a copy (the one way in without the new-rule dialog), applied, edited, applied again.
                vm.ResetModel();
                // The command takes the model's rule as its parameter and appends the copy to
                // AllRules, which is why Last() is the added rule.
                vm.CopyRuleCmd.Execute(vm.Model.GetRule(source.UniqueId));
                added = vm.AllRules.Last();
                // The first apply saves the new rule. Selecting it, switching insulation on
                // through the rule control's view model and applying again rewrites its file.
                vm.ApplyCmd.Execute(null);
                vm.CurrentRule = added;
                vm.RuleCtrlViewModel.Insulation = true;
                vm.ApplyCmd.Execute(null);

                // Reading the file back instead of the in-memory rule shows what reached disk: the
                // edit, plus the single copied record.
                var saved = RuleManager.LoadRuleXml(added.FilePath);
                Assert.True(saved.Insulation);
                Assert.Equal(BuiltInCategory.OST_PipeCurves, ((CategoryKind)Assert.Single(saved.Records).Kind1).Category);
            }
            finally
            {
                vm.Clear();
                RuleManager.RulesModel.RemoveRule(source.UniqueId);
                if (added != null)
                {
                    RuleManager.RulesModel.RemoveRule(added.UniqueId);
                    // The copy was written to disk, so its file is deleted as well as its entry in
                    // the model.
                    RuleManager.DeleteRuleFile(added);
                }
            }
        }

        // The view overrides dialog applies the active view's filter overrides to the views picked,
        // and its exported file brings them into another model.
        [Fact]
        public void ViewOverridesApplyToPickedViewsAndTheirExportImportsIntoAnotherModel()
        {
            _ = StartedAddIn.Session;
            var source = new TestModel();
            var filter = ViewFilterTests.BigPipesFilter(source, "大管");
            source.InTransaction(() =>
            {
                // Projection line weight 6, halftone and hidden visibility are the three settings
                // checked on each target below.
                source.View.SetFilterOverrides(filter.Id, new OverrideGraphicSettings().SetProjectionLineWeight(6).SetHalftone(true));
                source.View.SetFilterVisibility(filter.Id, false);
            });
            var target = SecondView(source);
            Workspace.UiApp = source.UiApp;

            var vm = new ViewOverridesWindowViewModel();
            // Starting reads the active view: Source begins with its title, and its one filter
            // override is listed already selected.
            vm.StartCmd.Execute(null);
            Assert.StartsWith(source.View.Title, vm.Source);
            var item = Assert.Single(vm.FilterOverrides);
            Assert.True(item.IsSelected);
            // Keeping only nodes that carry a view drops grouping nodes. Both the source view and
            // the created 3D view appear, and none starts checked.
            var nodes = Nodes(vm.ViewGroup).OfType<ViewNodeElement>().Where(n => n.View != null).ToList();
            Assert.Equal(new[] { source.View.Id.IntegerValue, target.Id.IntegerValue }, nodes.Select(n => n.View.Id.IntegerValue).OrderBy(i => i));
            Assert.All(nodes, n => Assert.False(n.IsChecked));
            // Checking the target's node makes it the only selected view.
            nodes.Single(n => n.View.Id == target.Id).SetIsChecked(true, true, true);
            Assert.Equal(new[] { target.Id }, vm.ViewGroup.GetSelectedViews().Select(v => v.Id));
            // Apply copies only overrides in SelectedFilterOverrides. Workspace.UiApp is set again
            // just before applying so the command acts on this model.
            vm.SelectedFilterOverrides.Add(item);
            Workspace.UiApp = source.UiApp;
            vm.ApplyToViewCmd.Execute(null);

            // The target gains the filter with the same weight, halftone and hidden visibility.
            Assert.Equal(new[] { filter.Id }, target.GetFilters());
            Assert.Equal(6, target.GetFilterOverrides(filter.Id).ProjectionLineWeight);
            Assert.True(target.GetFilterOverrides(filter.Id).Halftone);
            Assert.False(target.GetFilterVisibility(filter.Id));

            // Export writes the model that the dialog shows; Import reads it back after its file dialog.
            var dir = TempDir();
            try
            {
                var path = Path.Combine(dir, "视图.vv");
                // Writes the source view's override model to the file that export would produce.
                ViewOverrideUtils.GetViewOverridesModel(source.View).SaveAs(path);

                var other = new TestModel();
                Workspace.UiApp = other.UiApp;
                var imported = new ViewOverridesWindowViewModel();
                // A fresh model has no filters, so the dialog lists none until something is
                // imported.
                imported.StartCmd.Execute(null);
                Assert.Empty(imported.FilterOverrides);
                Workspace.UiApp = other.UiApp;
                // Called directly with the path, in place of the file dialog that would normally
                // supply it.
                typeof(ViewOverridesWindowViewModel).GetMethod("ImportParameterFilter", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(imported, new object[] { path });

                // Import marks the source as an external file and creates the named filter in the
                // other model, but does not yet add it to any view.
                Assert.Equal("视图.vv（外部文件）", imported.Source);
                var created = Assert.Single(other.All<ParameterFilterElement>());
                Assert.Equal("大管", created.Name);
                Assert.Empty(other.View.GetFilters());
                var node = Nodes(imported.ViewGroup).OfType<ViewNodeElement>().Single(n => n.View?.Id == other.View.Id);
                node.SetIsChecked(true, true, true);
                imported.SelectedFilterOverrides.Add(imported.FilterOverrides.Single());
                Workspace.UiApp = other.UiApp;
                // Applying then adds the created filter to the checked view, carrying the imported
                // line weight.
                imported.ApplyToViewCmd.Execute(null);
                Assert.Equal(new[] { created.Id }, other.View.GetFilters());
                Assert.Equal(6, other.View.GetFilterOverrides(created.Id).ProjectionLineWeight);
            }
            finally
            {
                // Recursive delete removes the exported file along with the folder.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs RelateViewsCmd on the model's open views (its dialog fails to open), checks every view
        /// in the tree the command filled, confirms as the dialog's OK does, and turns the linkage on
        /// as the command does then.
        /// </summary>
        private static RelateViewsViewModel Relate(TestModel model, params View[] views)
        {
            // The command fills the shared RelateViews view model and then fails because its
            // dialog cannot open. The helper relies on both the filled tree and the exception
            // message.
            Assert.Equal(Result.Failed, Run(new RelateViewsCmd(), model, out var message));
            Assert.StartsWith("发生异常", message);
            var vm = ViewModelLocator.Instance.RelateViews;
            // The tree must hold exactly the views passed in, compared as sorted integer ids.
            var viewNodes = RelateViewsViewModel.TraverseViewNodes(vm.TreeRootNode);
            Assert.Equal(views.Select(v => v.Id.IntegerValue).OrderBy(i => i), viewNodes.Select(n => n.ViewElement.Id.IntegerValue).OrderBy(i => i));
            // Init runs what the window's Loaded event would, before any node is checked.
            Step(vm, "Init");
            foreach (var node in viewNodes)
            {
                node.SetIsChecked(true, true, true);
            }

            // OkToViewModel records the checked views, so their count must equal the number of
            // views passed in.
            Step(vm, "HandleMsg", MessageToken.OkToViewModel);
            Assert.Equal(views.Length, vm.CheckedViewIds.Count);
            // Activate is the private static step the command runs after OK, switching the linkage
            // on for this UI application.
            typeof(RelateViewsCmd).GetMethod("Activate", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { model.UiApp });
            return vm;
        }

        private static void Unrelate(TestModel model)
        {
            // Tests call this in finally so that a failed assertion does not leave views linked
            // for later tests.
            typeof(RelateViewsCmd).GetMethod("Deactivate", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { model.UiApp });
        }

        /// <summary>
        /// Returns true when RelateViewsCmd reports itself unavailable, which these tests take to
        /// mean a linkage is active.
        /// </summary>
        private static bool Related(TestModel model) => !((IExternalCommandAvailability)new RelateViewsCmd()).IsCommandAvailable(model.UiApp, new CategorySet());

        /// <summary>
        /// Midpoint of the two zoom corners.
        /// </summary>
        private static XYZ Centre(UIView view) => (view.GetZoomCorners()[0] + view.GetZoomCorners()[1]) / 2;

        // Related views: the views checked in the dialog follow the driving one on idle, until cancelled.
        [Fact]
        public void RelatedViewsFollowTheDrivingViewUntilCancelled()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            var follower = SecondView(model);
            // Activating the follower and then the model's view opens both, leaving the model's
            // view active and driving.
            model.UiDoc.ActiveView = follower;
            model.UiDoc.ActiveView = model.View;
            var views = model.UiDoc.GetOpenUIViews();
            var driving = views.Single(v => v.ViewId == model.View.Id);
            var following = views.Single(v => v.ViewId == follower.Id);
            var right = model.View.RightDirection;
            var up = model.View.UpDirection;
            // The driving view shows 4000 by 2000 mm with its lower-left corner at the origin. The
            // following view starts far off at x 50000.
            driving.ZoomAndCenterRectangle(P(0, 0, 0), P(0, 0, 0) + right * Mm(4000) + up * Mm(2000));
            following.ZoomAndCenterRectangle(P(50000, 0, 0), P(51000, 0, 0) + up * Mm(1000));
            try
            {
                Relate(model, model.View, follower);
                Assert.True(Related(model));
                Assert.True(((IExternalCommandAvailability)new RelateViewsCancelCmd()).IsCommandAvailable(model.UiApp, new CategorySet()));

                // One idle tick makes the follower take the driving view's position.
                model.UiApp.RaiseIdling();
                var corners = following.GetZoomCorners();
                // The rectangle's midpoint is origin + right·2000 + up·1000 mm, and the follower
                // centres there.
                Assert.True(Centre(following).IsAlmostEqualTo(P(0, 0, 0) + right * Mm(2000) + up * Mm(1000)));
                // A square of the driving view's smaller side.
                Assert.Equal(Mm(2000), Math.Abs((corners[1] - corners[0]).DotProduct(up)), 6);
                Assert.Equal(Mm(2000), Math.Abs((corners[1] - corners[0]).DotProduct(right)), 6);

                // Cancelling succeeds and makes the command available again.
                Assert.Equal(Result.Succeeded, Run(new RelateViewsCancelCmd(), model, out _));
                Assert.False(Related(model));
                // After cancelling, moving the driving view and raising idle leaves the follower's
                // corners where they were.
                driving.ZoomAndCenterRectangle(P(9000, 0, 0), P(9000, 0, 0) + right * Mm(1000) + up * Mm(1000));
                model.UiApp.RaiseIdling();
                Assert.True(following.GetZoomCorners()[0].IsAlmostEqualTo(corners[0]));
            }
            finally
            {
                Unrelate(model);
            }
        }

        // The view the user moves drives the others from then on; with one view left open the linkage ends.
        [Fact]
        public void RelatedViewsFollowTheViewTheUserMovedAndEndWhenOneIsLeft()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            var follower = SecondView(model);
            model.UiDoc.ActiveView = follower;
            model.UiDoc.ActiveView = model.View;
            var views = model.UiDoc.GetOpenUIViews();
            var first = views.Single(v => v.ViewId == model.View.Id);
            var second = views.Single(v => v.ViewId == follower.Id);
            var right = model.View.RightDirection;
            var up = model.View.UpDirection;
            // Only the first view is positioned: a 2000 mm square at the origin, centred 1000 mm
            // along right and up.
            first.ZoomAndCenterRectangle(P(0, 0, 0), P(0, 0, 0) + right * Mm(2000) + up * Mm(2000));
            try
            {
                Relate(model, model.View, follower);
                model.UiApp.RaiseIdling();
                Assert.True(Centre(second).IsAlmostEqualTo(Centre(first)));

                // Moving the second view makes it the driver. A 1000 mm square at x 20000 puts the
                // first view's centre at that corner plus 500 mm along right and up.
                second.ZoomAndCenterRectangle(P(20000, 0, 0), P(20000, 0, 0) + right * Mm(1000) + up * Mm(1000));
                model.UiApp.RaiseIdling();
                Assert.True(Centre(first).IsAlmostEqualTo(P(20000, 0, 0) + (right + up) * Mm(500)));
                Assert.True(Related(model));

                // Closing the second view leaves one open, and the next idle tick ends the
                // linkage.
                second.Close();
                model.UiApp.RaiseIdling();
                Assert.False(Related(model));
            }
            finally
            {
                Unrelate(model);
            }
        }

        // Migrating filters stops before its dialog when there is nothing to copy or nowhere to copy it.
        [Fact]
        public void MigrateViewFilterRefusesAViewWithoutFiltersOrWithoutOtherViews()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            // With no filters on the active view, the command fails with the no-filters message
            // before any dialog opens.
            Assert.Equal(Result.Failed, Run(new MainUi.MigrateViewFilter.MigrateViewFilterCmd(), model, out var message));
            Assert.Equal("当前视图没有应用任何过滤器。", message);

            var filter = ViewFilterTests.BigPipesFilter(model, "大管");
            model.InTransaction(() => model.View.AddFilter(filter.Id));
            // Once a filter is applied, the command fails instead because the document has a
            // single usable view.
            Assert.Equal(Result.Failed, Run(new MainUi.MigrateViewFilter.MigrateViewFilterCmd(), model, out message));
            Assert.Equal("当前文档只有一个有效的视图。", message);
        }

        // A selection filter applied to the view is left out; the view's other filters are still read.
        [Fact]
        public void MigrateViewFilterLeavesOutASelectionFilterOfTheView()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            var filter = ViewFilterTests.BigPipesFilter(model, "大管");
            model.InTransaction(() =>
            {
                // The empty selection filter sits beside the parameter filter. The resulting
                // one-view message, rather than the no-filters one, shows that the parameter
                // filter is still counted.
                model.View.AddFilter(SelectionFilterElement.Create(model.Doc, "一区", new List<ElementId>()).Id);
                model.View.AddFilter(filter.Id);
            });
            Assert.Equal(Result.Failed, Run(new MainUi.MigrateViewFilter.MigrateViewFilterCmd(), model, out var message));
            Assert.Equal("当前文档只有一个有效的视图。", message);
        }

        // The export dialog lists the model's filters by name and exports nothing unless some are checked.
        [Fact]
        public void ExportFilterListsTheFiltersByNameAndAsksForAChoice()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            // Created in B, A order, so the listing's sorting by name is visible.
            ViewFilterTests.BigPipesFilter(model, "风管 B");
            ViewFilterTests.BigPipesFilter(model, "风管 A");
            Workspace.UiApp = model.UiApp;
            var vm = ViewModelLocator.Instance.ExportFilter;
            // The shared view model's tree is emptied before Init and again in finally, so nodes
            // from another run do not add to the listing.
            vm.TreeRootNode.Children.Clear();
            Step(vm, "Init");
            try
            {
                // Filters sit under the root's single child, one FilterElementNode each.
                var listed = vm.TreeRootNode.Children.Single().Children.Cast<FilterElementNode>().Select(n => n.FilterElem.Name).ToList();
                Assert.Equal(new[] { "风管 A", "风管 B" }, listed);

                // Every filter starts checked: with none left checked, nothing is exported.
                vm.TreeRootNode.Children.Single().IsChecked = false;
                // Counting dialogs first limits the check to those raised by this press.
                var shown = TaskDialog.Shown.Count;
                vm.EnterClickCommand.Execute(null);
                Assert.Contains(TaskDialog.Shown.Skip(shown), d => d.Value == "请选择过滤器");
            }
            finally
            {
                vm.TreeRootNode.Children.Clear();
            }
        }

        // The about window shows the program's version.
        [Fact]
        public void AboutShowsTheVersionOfMainUi()
        {
            var vm = ViewModelLocator.Instance.About;
            var file = typeof(MainEntry).Assembly.Location;
            Assert.False(string.IsNullOrEmpty(vm.Version));
            // The version is the ProductVersion of MainUi's assembly file.
            Assert.Equal(System.Diagnostics.FileVersionInfo.GetVersionInfo(file).ProductVersion, vm.Version);
            Assert.Contains(DateTime.Now.Year.ToString(), vm.CopyRight);
        }

        // The console button shows the log in a console, and a second press hides it again.
        [Fact]
        public void ShowConsoleTogglesTheLogConsole()
        {
            var model = new TestModel();
            // The starting state is recorded because the console may already be shown; each press
            // flips it.
            var before = ConsoleManager.HasConsole;
            Assert.Equal(Result.Succeeded, Run(new ShowConsoleCmd(), model, out _));
            Assert.NotEqual(before, ConsoleManager.HasConsole);
            // While shown, the NLog configuration holds a ConsoleTarget named ConsoleManager. Once
            // hidden, no target by that name remains. The null-conditional covers a missing
            // configuration.
            Assert.Equal(ConsoleManager.HasConsole, NLog.LogManager.Configuration?.FindTargetByName("ConsoleManager") is NLog.Targets.ConsoleTarget);
            Assert.Equal(Result.Succeeded, Run(new ShowConsoleCmd(), model, out _));
            Assert.Equal(before, ConsoleManager.HasConsole);
            Assert.Equal(before, NLog.LogManager.Configuration?.FindTargetByName("ConsoleManager") != null);
        }

        // The tooltip names the element under the cursor; its window cannot open here.
        [Fact]
        public void TooltipNamesTheElementUnderTheCursor()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() => pipe = model.Pipe(P(0, 0, 3000), P(2000, 0, 3000)));

            // The command fails because its window cannot open, but its text helper is still
            // reachable by reflection.
            Assert.Equal(Result.Failed, Run(new TooltipCmd(), model, out _));
            var info = typeof(TooltipCmd).GetMethod("TooltipInfo", BindingFlags.Static | BindingFlags.NonPublic);
            // Format: type name, then category name, then id and element name in angle brackets. A
            // null element gives <null>.
            Assert.Equal($"Pipe {pipe.Category.Name} <{pipe.Id.IntegerValue} {pipe.Name}>", info.Invoke(null, new object[] { pipe }));
            Assert.Equal("<null>", info.Invoke(null, new object[] { null }));
        }

        // Document update copies current models, converts older ones, skips newer ones and reports the rest.
        [Fact]
        public void DocUpdateConvertsOlderModelsCopiesCurrentOnesAndReportsTheOthers()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            var source = TempDir();
            var target = TempDir();
            try
            {
                Directory.CreateDirectory(Path.Combine(source, "族"));
                // The first line of each file is the header the updater reads. There is a current
                // .rvt, an older .rfa in a subfolder, a newer .rte, an .rvt without a header, and
                // a .txt that the updater does not count.
                File.WriteAllText(Path.Combine(source, "当前.rvt"), "RevitModel\t2019\n");
                var older = Path.Combine(source, "族", "旧.rfa");
                File.WriteAllText(older, "RevitModel\t2018\n");
                File.WriteAllText(Path.Combine(source, "新.rte"), "RevitModel\t2021\n");
                File.WriteAllText(Path.Combine(source, "坏.rvt"), "not a model\n");
                File.WriteAllText(Path.Combine(source, "说明.txt"), "RevitModel\t2018\n");
                // The host opens the older file to convert it: here it is open in the session already.
                model.App.Documents.Insert(new Document(older));
                Workspace.UiApp = model.UiApp;

                var vm = ViewModelLocator.Instance.DocUpdate;
                vm.SourceDir = source;
                vm.TargetDir = target;
                Assert.True(vm.UpdateCmd.CanExecute(null));
                // The .txt is skipped, so four files are processed and only the headerless one
                // errors.
                vm.UpdateCmd.Execute(null);

                Assert.False(vm.IsUpdating);
                Assert.Equal(4, vm.TotalCount);
                Assert.Equal(4, vm.FinishedCount);
                Assert.Equal(1, vm.ErrorCount);
                Assert.True(vm.Records.Single(r => r.SourceDocPath.EndsWith("坏.rvt")).HasError);
                // Both the current and the older model reach the target with the current header,
                // while the older source keeps its own. The newer one is not copied but gets an
                // info record.
                Assert.Equal("RevitModel\t2019", File.ReadLines(Path.Combine(target, "当前.rvt")).First());
                Assert.Equal("RevitModel\t2019", File.ReadLines(Path.Combine(target, "族", "旧.rfa")).First());
                Assert.Equal("RevitModel\t2018", File.ReadLines(older).First());
                Assert.False(File.Exists(Path.Combine(target, "新.rte")));
                Assert.False(File.Exists(Path.Combine(target, "说明.txt")));
                Assert.NotNull(vm.Records.Single(r => r.SourceDocPath.EndsWith("新.rte")).Info);

                // Again without overwriting: nothing is replaced; an older model whose target exists is passed over.
                vm.UpdateCmd.Execute(null);
                // The current model now errors because its target exists, raising the error count
                // to two. The older one leaves no record at all.
                Assert.Equal(2, vm.ErrorCount);
                Assert.True(vm.Records.Single(r => r.SourceDocPath.EndsWith("当前.rvt")).HasError);
                Assert.DoesNotContain(vm.Records, r => r.SourceDocPath.EndsWith("旧.rfa"));

                // A missing source folder is refused before anything is read.
                var updater = new DocUpdater { App = model.App, SourceDir = Path.Combine(source, "无"), TargetDir = target };
                Assert.Equal("源路径不存在。", Assert.Throws<ArgumentException>(() => updater.Execute()).Message);
            }
            finally
            {
                Directory.Delete(source, true);
                Directory.Delete(target, true);
            }
        }

        // The debug ribbon's buttons name commands of MainUi.dll, and those that run here do what their code says.
        [Fact]
        public void DebugRibbonButtonsNameCommandsOfMainUiThatRunOnTheStandIn()
        {
            _ = StartedAddIn.Session;
            var mainUi = typeof(MainEntry).Assembly;
            var debug = RibbonModel.Load(AppPathUtils.GetDebugRibbonConfigFile());
            // Every push button in every panel of every tab of the debug ribbon configuration.
            var buttons = debug.RibbonTabList.SelectMany(t => t.PanelModelList).SelectMany(p => p.ItemModelList).OfType<PushButtonModel>().ToList();
            Assert.NotEmpty(buttons);
            foreach (var button in buttons)
            {
                // Each ClassName must resolve in MainUi's assembly to a concrete IExternalCommand
                // with a public parameterless constructor, which creating it by name requires.
                var type = mainUi.GetType(button.ClassName);
                Assert.True(type != null, button.ClassName + " is not in MainUi.dll");
                Assert.True(typeof(IExternalCommand).IsAssignableFrom(type) && !type.IsAbstract, button.ClassName);
                Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
            }

            // Builds a command from the button's Name. Single throws if the name is missing or
            // repeated.
            IExternalCommand Command(string name) => (IExternalCommand)mainUi.CreateInstance(buttons.Single(b => b.Name == name).ClassName);

            var model = new TestModel();
            Pipe pipe = null, other = null;
            model.InTransaction(() =>
            {
                pipe = model.Pipe(P(0, 0, 3000), P(3000, 0, 3000));
                other = model.Pipe(P(0, 1000, 3000), P(3000, 1000, 3000));
            });
            Succeeds(Command("模板命令"), model);
            Succeeds(Command("测试命令1"), model);
            // This command fails because its window cannot open here.
            Assert.Equal(Result.Failed, Run(Command("测试窗口"), model, out _));

            var shown = TaskDialog.Shown.Count;
            // The two picked pipes run parallel 1000 mm apart, so the relation dialog reports them
            // as not collinear.
            model.Pick(pipe, other);
            Succeeds(Command("管线关系"), model);
            Assert.Contains(TaskDialog.Shown.Skip(shown), d => d.Value.Contains("共线：False"));

            Succeeds(Command("调用示例"), model);

            // 命令信息: the host makes a new command for every press; the first press shows what each
            // ribbon item runs, the second stops it.
            var id = RibbonManager.UserAuthButton.Id;
            Succeeds(Command("命令信息"), model);
            var before = TaskDialog.Shown.Count;
            // Invoke returns true when the button's command ran. With command info on, pressing
            // shows a dialog ending with the button's id.
            Assert.True(CommandInvokeHelper.Invoke(id));
            Assert.Contains(TaskDialog.Shown.Skip(before), d => d.Value.EndsWith("ID: " + id));
            // A second run of the info command switches it off, so the same press shows no such
            // dialog.
            Succeeds(Command("命令信息"), model);
            before = TaskDialog.Shown.Count;
            Assert.True(CommandInvokeHelper.Invoke(id));
            Assert.DoesNotContain(TaskDialog.Shown.Skip(before), d => d.Value.EndsWith("ID: " + id));
        }
    }
}
