/*
 * Tests that drive the add-in's shared code against a test host: the ribbon model built from a
 * Ribbon.xml, the licence gate and error handling of CommandBase, the queued external event,
 * filter and view-override files carried between models, and the geometry and MEP helpers. The
 * classes marked with the "Session" collection share one started add-in through
 * StartedAddIn.Session, so their assertions can see its ribbon buttons and panels. Other tests
 * build their own TestModel and do their model edits inside InTransaction. Workspace.UiApp is
 * static and is set before any filter export or view switch that reads it. ExternalEventHelper is
 * a singleton that every test shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using AppContext;
using AppContext.Protector;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using RevitCommon;
using RevitCommon.Ribbon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>The ribbon models: the buttons the program looks up, and what CreateRibbon builds from a Ribbon.xml.</summary>
    [Collection("Session")]
    public class RibbonTests
    {
        [Fact]
        public void NamedButtonsAreFoundAndNameTheirRibbonItems()
        {
            // The value is discarded. Reading Session only makes sure the add-in has started, and
            // the button lookups below rely on that.
            _ = StartedAddIn.Session;

            // Each named button carries the full type name of the command it runs. The next
            // assertion shows that an unknown name gives null rather than an exception.
            Assert.Equal("MainUi.Detection.ResultCmd", RibbonManager.ResultPaneButton.ClassName);
            Assert.Equal("MainUi.Opening.OpeningLinkageCmd", RibbonManager.OpeningLinkageButton.ClassName);
            Assert.Equal("MainUi.Protector.RegisterCmd", RibbonManager.UserAuthButton.ClassName);
            Assert.Null(RibbonManager.DefaultRibbonModel.FindRibbonItem("没有的按钮"));
            // A model's Id is the host's id of its ribbon item: the program runs a button by that id.
            foreach (var button in new PushButtonModel[] { RibbonManager.ResultPaneButton, RibbonManager.OpeningLinkageButton, RibbonManager.UserAuthButton })
            {
                // RibbonButton_ is the host item built for the model. If a named button were not
                // built at startup, this line would fail on a null reference.
                Assert.Equal(button.Id, button.RibbonButton_.Id);
            }
        }

        [Fact]
        public void CreateRibbonFillsDefaultsPutsSlideOutItemsLastAndShowsByDocumentKind()
        {
            // A fresh tab name per run keeps the Single lookup below at one panel, even though
            // every test in the session shares CtrlApp.CreatedPanels.
            var tab = "测试" + Guid.NewGuid().ToString("N");
            var path = Path.Combine(Path.GetTempPath(), tab + ".xml");
            // Three plain items and one slide-out item. Only the slide-out item gives a ShowMode.
            // Only the first checked button gives Text and UncheckedText, and only the slide-out
            // item gives its own ToolTip.
            File.WriteAllText(path, $@"<Ribbon><RibbonTabs><RibbonTab Name=""{tab}""><RibbonPanels><RibbonPanel Name=""面板"">
  <RibbonItems>
    <PushButton Name=""宽高 转换""><ClassName>MainUi.SwapWidthHeight.SwapWidthHeightCmd</ClassName></PushButton>
    <CheckedButton Name=""联动""><Text>开启</Text><UncheckedText>关闭</UncheckedText><ClassName>MainUi.Opening.OpeningLinkageCmd</ClassName></CheckedButton>
    <CheckedButton Name=""旋转""><ClassName>MainUi.CreateVertical.AutoRotateCmd</ClassName></CheckedButton>
  </RibbonItems>
  <SlideOutRibbonItems>
    <PushButton Name=""关于"" ShowMode=""Project Family""><ToolTip>关于程序</ToolTip><ClassName>MainUi.Help.AboutCmd</ClassName></PushButton>
  </SlideOutRibbonItems>
</RibbonPanel></RibbonPanels></RibbonTab></RibbonTabs></Ribbon>");
            try
            {
                // Load, SelfModify and CreateRibbon run in this order. The item text, tool tips
                // and assembly path checked below are what the built host items end up with after
                // that sequence.
                var model = RibbonModel.Load(path);
                model.SelfModify();
                model.CreateRibbon(StartedAddIn.Session.CtrlApp);

                // Single throws if no panel, or more than one, was created for this tab.
                var panel = StartedAddIn.Session.CtrlApp.CreatedPanels.Single(p => p.TabName == tab);
                var items = panel.GetItems().Cast<PushButton>().ToList();
                // The slide-out items follow the regular RibbonItems in the panel's order,
                // whatever order the panels were declared in.
                Assert.Equal(new[] { "宽高 转换", "联动", "旋转", "关于" }, items.Select(i => i.Name));
                // SlideOutIndex equals the number of regular items (3), so it is the index of the
                // first slide-out item, "关于".
                Assert.Equal(3, panel.SlideOutIndex);
                Assert.Equal("宽高 转换", items[0].ItemText);
                // With no ToolTip in the file, the expected tool tip is the name with its space
                // removed ("宽高 转换" gives "宽高转换"), while ItemText keeps the name as written. The
                // explicit ToolTip of "关于" is kept as given.
                Assert.Equal("宽高转换", items[0].ToolTip);
                Assert.Equal("关于程序", items[3].ToolTip);
                // The assembly path is MainUi.dll in the folder of the assembly that holds
                // MainEntry, not a path taken from the XML.
                Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(MainEntry).Assembly.Location), "MainUi.dll"), items[0].AssemblyName);

                var linkage = (CheckedButtonModel)model.FindRibbonItem("联动");
                var rotate = (CheckedButtonModel)model.FindRibbonItem("旋转");
                // A checked button with Text starts in its checked state and shows Text ("开启").
                Assert.Equal("开启", items[1].ItemText);
                linkage.SetChecked(false);
                // "旋转" has neither Text nor UncheckedText, so unchecking it leaves its ItemText as
                // its name. The assertion after the next one shows this.
                rotate.SetChecked(false);
                Assert.Equal("关闭", items[1].ItemText);
                Assert.Equal("旋转", items[2].ItemText);
                // Checking "联动" again restores Text. The switch goes both ways and is not a
                // one-time relabel.
                linkage.SetChecked(true);
                Assert.Equal("开启", items[1].ItemText);

                // In the family editor only what shows there stays visible; back in a project all shows again.
                model.RefreshShow(true);
                Assert.False(model.FindRibbonTab(tab).RibbonTab_.IsVisible);
                Assert.False(panel.Visible);
                // Items without a ShowMode count as hidden in the family editor. Only "关于", whose
                // ShowMode lists Family, stays visible, even though its tab and panel are hidden.
                Assert.Equal(new[] { false, false, false, true }, items.Select(i => i.Visible));
                model.RefreshShow(false);
                Assert.True(model.FindRibbonTab(tab).RibbonTab_.IsVisible);
                Assert.True(panel.Visible);
                Assert.All(items, i => Assert.True(i.Visible));
            }
            finally
            {
                // The temporary Ribbon.xml is deleted even when an assertion above fails.
                File.Delete(path);
            }
        }
    }

    /// <summary>CommandBase: the licence gate, then Execute, and the results it turns exceptions into.</summary>
    [Collection("Session")]
    public class CommandBaseTests
    {
        /// <summary>
        /// Ran is true only if Aid.Doc was already set when Execute ran. So this command checks
        /// that CommandBase prepares Aid before calling Execute.
        /// </summary>
        private class Plain : CommandBase
        {
            public bool Ran { get; private set; }

            protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
            {
                Ran = Aid.Doc != null;
                return Result.Succeeded;
            }
        }

        /// <summary>
        /// The host's cancellation exception is expected to become Result.Cancelled, with the
        /// exception message passed back as the message.
        /// </summary>
        private class Cancelling : CommandBase
        {
            protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
            {
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("用户取消了选择");
            }
        }

        /// <summary>
        /// Any other exception from Execute is expected to become Result.Failed, with its message
        /// passed back.
        /// </summary>
        private class Throwing : CommandBase
        {
            protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
            {
                throw new InvalidOperationException("没有可连接的管线");
            }
        }

        /// <summary>
        /// Refusing inherits Plain's Ran, so the test can prove that Execute never ran after
        /// CanExecute returned false.
        /// </summary>
        private class Refusing : Plain
        {
            protected override bool CanExecute(ref string msg)
            {
                msg = "当前视图不可用";
                return false;
            }
        }

        /// <summary>
        /// Licensed adds only the Auth attribute to Plain, so any difference from Plain comes from
        /// the registration gate.
        /// </summary>
        [Auth(AuthType.Registered)]
        private class Licensed : Plain
        {
        }

        /// <summary>
        /// An exception inside the availability check must come out as "not available" rather than
        /// escape to the host.
        /// </summary>
        private class BrokenAvailability : Plain
        {
            protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet categories)
            {
                throw new InvalidOperationException("没有活动视图");
            }
        }

        /// <summary>
        /// The command is called through IExternalCommand, the public entry the host uses, which
        /// wraps the protected Execute. The message starts empty, so anything in it afterwards came
        /// from the command.
        /// </summary>
        private static Result Run(CommandBase command, TestModel model, out string message)
        {
            message = string.Empty;
            return ((IExternalCommand)command).Execute(model.CommandData, ref message, new ElementSet());
        }

        [Fact]
        public void RunsExecuteOfACommandWithoutAuth()
        {
            var model = new TestModel();
            var command = new Plain();

            // With no Auth attribute there is no licence gate, and Execute runs straight away.
            Assert.Equal(Result.Succeeded, Run(command, model, out _));
            Assert.True(command.Ran);
        }

        [Fact]
        public void CancelRefusalAndErrorsBecomeResults()
        {
            var model = new TestModel();

            // All three failures reuse one model and one message variable. Each Run starts by
            // clearing message, so each assertion sees only its own command's text.
            Assert.Equal(Result.Cancelled, Run(new Cancelling(), model, out var message));
            Assert.Equal("用户取消了选择", message);
            Assert.Equal(Result.Failed, Run(new Throwing(), model, out message));
            Assert.Equal("没有可连接的管线", message);
            var refusing = new Refusing();
            Assert.Equal(Result.Failed, Run(refusing, model, out message));
            Assert.Equal("当前视图不可用", message);
            // A refusal returns Failed with the message that CanExecute set, and Execute is
            // skipped.
            Assert.False(refusing.Ran);
        }

        [Fact]
        public void AvailableOnlyWithADocumentAndNeverWhenTheCheckThrows()
        {
            // A UIApplication over a bare Application has no open document. Plain must report
            // itself unavailable there, and available with the model's UiApp.
            var noDocument = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            var model = new TestModel();

            Assert.True(((IExternalCommandAvailability)new Plain()).IsCommandAvailable(model.UiApp, new CategorySet()));
            Assert.False(((IExternalCommandAvailability)new Plain()).IsCommandAvailable(noDocument, new CategorySet()));
            Assert.False(((IExternalCommandAvailability)new BrokenAvailability()).IsCommandAvailable(model.UiApp, new CategorySet()));
        }

        [Fact]
        public void RegisteredCommandWithoutValidKeyOpensTheRegisterButtonInstead()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            // ItemsExecutedBy records the ribbon ids executed while the action runs. Only items
            // run during the lambda are counted.
            var executed = StartedAddIn.ItemsExecutedBy(() =>
            {
                var command = new Licensed();
                // Without a valid key, the command still returns Succeeded, but its own Execute
                // does not run (Ran stays false).
                Assert.Equal(Result.Succeeded, Run(command, model, out _));
                Assert.False(command.Ran);
                // The detection pane asks the same question before it runs.
                Assert.False(CommandBase.CheckAuthorization());
            });

            // Two openings are expected: one from the refused command and one from
            // CheckAuthorization. Each failed check opens the register button once.
            Assert.Equal(2, executed.Count(id => id == RibbonManager.UserAuthButton.Id));
        }
    }

    /// <summary>The external event through which modeless windows run their work in the host's API context.</summary>
    public class ExternalEventTests
    {
        [Fact]
        public void QueuedActionsRunInOrderAndAFailureDoesNotStopTheNext()
        {
            // The model is discarded. Only constructing it matters here, because it sets up the
            // host state that the shared helper runs against.
            _ = new TestModel();
            // The helper is a process-wide singleton, so Init is called before queueing, and
            // events from other tests can reach these handlers.
            var helper = Common.Singleton<ExternalEventHelper>.Instance;
            helper.Init();
            var log = new List<string>();
            // A unique name prefix lets the handlers ignore other tests' queued actions. The
            // Substring leaves just "1" or "2" in the log.
            var prefix = Guid.NewGuid().ToString("N");
            EventHandler<ExternalEventArg> started = (s, e) => { if (e.Name.StartsWith(prefix)) log.Add("start " + e.Name.Substring(prefix.Length)); };
            EventHandler<ExternalEventArg> ended = (s, e) => { if (e.Name.StartsWith(prefix)) log.Add("end " + e.Name.Substring(prefix.Length)); };
            helper.Started += started;
            helper.Ended += ended;
            try
            {
                // The first action throws, and the expected log still has "end 1" followed by the
                // whole of action 2. A failing action does not stop the next one or lose its Ended
                // event.
                helper.AddToInvoke(app => throw new InvalidOperationException("失败"), prefix + "1");
                // "run 2" is expected, not "no app", so each action receives a non-null
                // application.
                helper.AddToInvoke(app => log.Add(app == null ? "no app" : "run 2"), prefix + "2");
            }
            finally
            {
                // The handlers are removed in finally so the singleton keeps no reference to this
                // test's log. The log is checked only afterwards, so both actions must have
                // finished inside the AddToInvoke calls.
                helper.Started -= started;
                helper.Ended -= ended;
            }

            Assert.Equal(new[] { "start 1", "end 1", "start 2", "run 2", "end 2" }, log);
        }
    }

    /// <summary>View filters and view overrides saved to files and brought into another model.</summary>
    public class ViewFilterTests
    {
        /// <summary>
        /// Builds a filter on pipe curves that passes a pipe whose diameter is greater than
        /// Mm(150), within a tolerance of 1e-6. The single rule sits in a LogicalAndFilter. The
        /// element is created inside the model's transaction, and the filter is returned after it.
        /// </summary>
        internal static ParameterFilterElement BigPipesFilter(TestModel model, string name)
        {
            ParameterFilterElement filter = null;
            model.InTransaction(() =>
            {
                var rule = new FilterDoubleRule(new ParameterValueProvider(new ElementId(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)),
                    new FilterNumericGreater(), Mm(150), 1e-6);
                filter = ParameterFilterElement.Create(model.Doc, name, new List<ElementId> { new ElementId(BuiltInCategory.OST_PipeCurves) },
                    new LogicalAndFilter(new List<ElementFilter> { new ElementParameterFilter(rule) }));
            });
            return filter;
        }

        /// <summary>
        /// Each call makes its own temporary directory, so the exact file name can be used freely.
        /// That matters because an imported filter is named after its file.
        /// </summary>
        private static string TempFile(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void ExportedFilterIsRecreatedInAnotherModelUnderTheFileName()
        {
            var source = new TestModel();
            Workspace.UiApp = source.UiApp; // as the export command has set it
            var path = TempFile("大口径给水.xml");
            // The filter is turned into a model object first, and that model is what gets written
            // to XML.
            FilterIO.SaveFilterModelXml(ParameterFilterElementModel.FromParameterFilterElement(BigPipesFilter(source, "大管")), path);

            var target = new TestModel();
            // Diameters 200 and 100 sit on either side of the filter's 150 threshold, so exactly
            // one pipe should pass.
            var big = target.Pipe(P(0, 0, 3000), P(5000, 0, 3000), 200);
            var small = target.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 100);
            var loaded = FilterIO.ReadFilterModelXml(path);
            ParameterFilterElement created = null;
            // The filter element is created in the target document, so the call must run inside a
            // target transaction.
            target.InTransaction(() => created = FilterIO.CreateFilterFromModel(loaded, target.Doc));

            // The recreated filter takes its name from the file ("大口径给水"), not the source name
            // "大管".
            Assert.Equal("大口径给水", created.Name);
            Assert.Equal(new[] { new ElementId(BuiltInCategory.OST_PipeCurves) }, created.GetCategories());
            // The element filter read back from the new element is applied by the host's
            // collector. Only the 200 pipe passes.
            var passed = new FilteredElementCollector(target.Doc).OfClass(typeof(Pipe)).WherePasses(created.GetElementFilter()).ToElementIds();
            Assert.Equal(new[] { big.Id }, passed);
            // IsMatch checks an element against the loaded model directly, without creating any
            // filter element.
            Assert.True(loaded.IsMatch(big));
            Assert.False(loaded.IsMatch(small));
        }

        [Fact]
        public void OrOfIdAndInverseRulesSurvivesTheFile()
        {
            var model = new TestModel();
            Level upper = null;
            Pipe upperSmall = null, lowerBig = null, lowerSmall = null;
            ParameterFilterElement filter = null;
            model.InTransaction(() =>
            {
                upper = Level.Create(model.Doc, Mm(4000));
                upperSmall = model.Pipe(P(0, 0, 5000), P(5000, 0, 5000), 100);
                // The small pipe is moved onto the upper level, so only the level rule can make it
                // pass.
                upperSmall.ReferenceLevel = upper;
                lowerBig = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 200);
                lowerSmall = model.Pipe(P(0, 2000, 3000), P(5000, 2000, 3000), 100);
                // A rule that the pipe's start level parameter equals the upper level's id. This
                // checks that element-id rules survive the file.
                var onUpper = new FilterElementIdRule(new ParameterValueProvider(new ElementId(BuiltInParameter.RBS_START_LEVEL_PARAM)),
                    new FilterNumericEquals(), upper.Id);
                // The inverse of "diameter less than 150" passes pipes of 150 and above.
                var notSmall = new FilterInverseRule(new FilterDoubleRule(new ParameterValueProvider(new ElementId(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)),
                    new FilterNumericLess(), Mm(150), 1e-6));
                // In an OR of the two rules, upperSmall passes by level, lowerBig by size, and
                // lowerSmall by neither.
                filter = ParameterFilterElement.Create(model.Doc, "上层或大管", new List<ElementId> { new ElementId(BuiltInCategory.OST_PipeCurves) },
                    new LogicalOrFilter(new List<ElementFilter> { new ElementParameterFilter(onUpper), new ElementParameterFilter(notSmall) }));
            });
            Workspace.UiApp = model.UiApp; // as the export command has set it
            var path = TempFile("上层或大管.xml");
            FilterIO.SaveFilterModelXml(ParameterFilterElementModel.FromParameterFilterElement(filter), path);

            var loaded = FilterIO.ReadFilterModelXml(path);
            Assert.True(loaded.IsMatch(upperSmall));
            Assert.True(loaded.IsMatch(lowerBig));
            Assert.False(loaded.IsMatch(lowerSmall));
        }

        [Fact]
        public void InvertedParameterFilterSurvivesTheFile()
        {
            var model = new TestModel();
            var big = model.Pipe(P(0, 0, 3000), P(5000, 0, 3000), 200);
            var small = model.Pipe(P(0, 1000, 3000), P(5000, 1000, 3000), 100);
            ParameterFilterElement filter = null;
            model.InTransaction(() =>
            {
                var rule = new FilterDoubleRule(new ParameterValueProvider(new ElementId(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)),
                    new FilterNumericGreater(), Mm(150), 1e-6);
                // The second argument inverts the parameter filter, so it passes pipes not greater
                // than 150. The 200 pipe fails and the 100 pipe passes, and the file must keep
                // that inversion.
                filter = ParameterFilterElement.Create(model.Doc, "非大管", new List<ElementId> { new ElementId(BuiltInCategory.OST_PipeCurves) },
                    new LogicalAndFilter(new List<ElementFilter> { new ElementParameterFilter(rule, true) }));
            });
            Workspace.UiApp = model.UiApp; // as the export command has set it
            var path = TempFile("非大管.xml");
            FilterIO.SaveFilterModelXml(ParameterFilterElementModel.FromParameterFilterElement(filter), path);

            var loaded = FilterIO.ReadFilterModelXml(path);
            Assert.False(loaded.IsMatch(big));
            Assert.True(loaded.IsMatch(small));
        }

        [Fact]
        public void ViewOverridesRoundTripEncryptedIntoAnotherView()
        {
            var source = new TestModel();
            var filter = BigPipesFilter(source, "大管");
            source.InTransaction(() =>
            {
                // Four settings are overridden and the filter is hidden. The assertions after the
                // import check each of these, and check that an unset value stays unset.
                source.View.SetFilterOverrides(filter.Id, new OverrideGraphicSettings()
                    .SetProjectionLineColor(new Color(255, 0, 0)).SetProjectionLineWeight(5).SetSurfaceTransparency(40).SetHalftone(true));
                source.View.SetFilterVisibility(filter.Id, false);
            });
            var path = TempFile("视图替换.xml");
            ViewOverrideUtils.GetViewOverridesModel(source.View).SaveAsCrypto(path);
            // The encrypted file must not hold the filter name as plain text.
            Assert.DoesNotContain("大管", File.ReadAllText(path));

            var target = new TestModel();
            var loaded = ViewOverridesModel.LoadCrypto(path);
            target.InTransaction(() =>
            {
                // The filters are imported before the overrides are applied, since the view can
                // only take overrides for a filter that exists in its document.
                ViewOverrideUtils.ImportParameterFilters(target.Doc, loaded);
                ViewOverrideUtils.ApplyViewOverridesModel(target.View, loaded, true);
            });

            // Single asserts that exactly one filter was created in the target.
            var imported = target.All<ParameterFilterElement>().Single();
            Assert.Equal("大管", imported.Name);
            Assert.Equal(new[] { imported.Id }, target.View.GetFilters());
            var settings = target.View.GetFilterOverrides(imported.Id);
            Assert.Equal(255, settings.ProjectionLineColor.Red);
            Assert.Equal(0, settings.ProjectionLineColor.Green);
            Assert.Equal(5, settings.ProjectionLineWeight);
            Assert.Equal(40, settings.Transparency);
            Assert.True(settings.Halftone);
            // The source never set a cut line colour, so the imported settings must leave it
            // invalid rather than filled with a default.
            Assert.False(settings.CutLineColor.IsValid);
            Assert.False(target.View.GetFilterVisibility(imported.Id));
        }

        [Fact]
        public void ExistingFilterOfTheSameNameIsKeptUnlessOverwritten()
        {
            var source = new TestModel();
            var filter = BigPipesFilter(source, "大管");
            source.InTransaction(() => source.View.SetFilterOverrides(filter.Id, new OverrideGraphicSettings().SetHalftone(true)));
            var overrides = ViewOverrideUtils.GetViewOverridesModel(source.View);

            var target = new TestModel();
            // These characters have no case, so ToUpperInvariant leaves the name unchanged, and
            // the target already holds a filter named "大管" before the import.
            var existing = BigPipesFilter(target, "大管".ToUpperInvariant());
            target.InTransaction(() => target.View.SetFilterOverrides(existing.Id, new OverrideGraphicSettings().SetProjectionLineWeight(3)));
            target.InTransaction(() =>
            {
                ViewOverrideUtils.ImportParameterFilters(target.Doc, overrides);
                ViewOverrideUtils.ApplyViewOverridesModel(target.View, overrides, false);
            });
            // Importing adds no second filter when one of that name exists.
            Assert.Single(target.All<ParameterFilterElement>());
            // The import marks the override entry's Tag as true when its filter name was already
            // taken in the target.
            Assert.Equal(true, overrides.FilterOverrides.Single().Tag);
            // Applying with false leaves the existing filter's own overrides untouched, so
            // halftone stays off.
            Assert.False(target.View.GetFilterOverrides(existing.Id).Halftone);

            // Applying with true replaces the whole settings rather than merging them. Halftone
            // comes from the source, and line weight 3 resets to InvalidPenNumber because the
            // source never set a weight.
            target.InTransaction(() => ViewOverrideUtils.ApplyViewOverridesModel(target.View, overrides, true));
            Assert.Equal(new[] { existing.Id }, target.View.GetFilters());
            Assert.True(target.View.GetFilterOverrides(existing.Id).Halftone);
            Assert.Equal(OverrideGraphicSettings.InvalidPenNumber, target.View.GetFilterOverrides(existing.Id).ProjectionLineWeight);
        }

        [Fact]
        public void BinaryFilterFileLoadsAndAFileOfAnotherTypeIsRefused()
        {
            var model = new TestModel();
            var path = TempFile("大管.filter");
            // The binary form must carry the same name and rules as the XML form.
            FilterIO.SaveFilterModelBinary(ParameterFilterElementModel.FromParameterFilterElement(BigPipesFilter(model, "大管")), path);
            var loaded = FilterIO.ReadFilterModelBinary(path);
            Assert.Equal("大管", loaded.Name);
            Assert.True(loaded.IsMatch(model.Pipe(P(0, 0, 3000), P(5000, 0, 3000), 200)));

            var other = TempFile("其他.filter");
            using (var fs = File.Create(other))
            {
                // A Hashtable is written in the same binary format, so the file reads as valid
                // data of the wrong type. Reading it must throw SerializationException, not a cast
                // error.
                new BinaryFormatter().Serialize(fs, new Hashtable { { "大管", 1 } });
            }
            Assert.Throws<SerializationException>(() => FilterIO.ReadFilterModelBinary(other));
        }
    }

    /// <summary>The geometry and MEP helpers of RevitCommon that the MEP jobs rest on.</summary>
    public class GeometryHelperTests
    {
        [Fact]
        public void VectorParallelPerpendicularAndSignedAngle()
        {
            // tilted is 0.05 degrees off X and skew is 1 degree off X. The parallel tolerance lies
            // between the two.
            var tilted = new XYZ(1, Math.Tan(0.05 * Math.PI / 180), 0);
            var skew = new XYZ(1, Math.Tan(1.0 * Math.PI / 180), 0);
            // Parallel accepts opposite directions, while IsSameDirection and IsOppositeDirection
            // tell them apart.
            Assert.True(XyzUtils.IsParallel(XYZ.BasisX, -XYZ.BasisX));
            Assert.True(XyzUtils.IsParallel(XYZ.BasisX, tilted));
            Assert.False(XyzUtils.IsParallel(XYZ.BasisX, skew));
            // (0, 1, 1) is perpendicular to X though not in the XY plane, so the test is a pure
            // angle test.
            Assert.True(XyzUtils.IsPerpendicular(XYZ.BasisX, new XYZ(0, 1, 1)));
            Assert.False(XyzUtils.IsPerpendicular(XYZ.BasisX, skew));
            Assert.True(XyzUtils.IsOppositeDirection(XYZ.BasisX, -tilted));
            Assert.False(XyzUtils.IsSameDirection(XYZ.BasisX, -tilted));

            // AngleTo is signed about the given normal. From X to Y it is +π/2 about +Z and −π/2
            // about −Z.
            Assert.Equal(Math.PI / 2, XyzUtils.AngleTo(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ), 9);
            Assert.Equal(-Math.PI / 2, XyzUtils.AngleTo(XYZ.BasisX, XYZ.BasisY, -XYZ.BasisZ), 9);
            // The component along the normal is ignored. (1, −1, 5) counts as (1, −1, 0), giving
            // −π/4.
            Assert.Equal(-Math.PI / 4, XyzUtils.AngleTo(XYZ.BasisX, new XYZ(1, -1, 5), XYZ.BasisZ), 9);
            // Opposite vectors give +π, not −π.
            Assert.Equal(Math.PI, XyzUtils.AngleTo(XYZ.BasisX, -XYZ.BasisX, XYZ.BasisZ), 9);
            // A start vector parallel to the normal has no direction in the plane, so the angle is
            // refused with an exception.
            Assert.Throws<InvalidOperationException>(() => XyzUtils.AngleTo(XYZ.BasisZ, XYZ.BasisY, XYZ.BasisZ));
        }

        [Fact]
        public void LineContactsClosestPointsProjectionAndExtension()
        {
            var main = Line.CreateBound(P(0, 0, 0), P(4000, 0, 0));
            // L means the two lines share an end point, and T means one line ends inside the
            // other. Once the second line passes through main, IsT is false and IsCross is true.
            Assert.True(LineUtils.IsL(main, Line.CreateBound(P(4000, 0, 0), P(4000, 3000, 0))));
            Assert.True(LineUtils.IsT(main, Line.CreateBound(P(2000, 0, 0), P(2000, 3000, 0))));
            Assert.False(LineUtils.IsT(main, Line.CreateBound(P(2000, -1000, 0), P(2000, 3000, 0))));
            Assert.True(LineUtils.IsCross(main, Line.CreateBound(P(2000, -1000, 0), P(2000, 3000, 0))));
            Assert.False(LineUtils.IsL(main, Line.CreateBound(P(0, 500, 0), P(4000, 500, 0))));

            // Two skew lines: one lies at height 0, the other at 500 and crosses main's plan
            // position at x 2000. First is the closest point on main, and Second is the closest
            // point on the other line.
            var closest = LineUtils.GetOverlappedPoints(main, Line.CreateBound(P(1000, -1000, 500), P(3000, 1000, 500)), 1e-3);
            Assert.True(closest.First.IsAlmostEqualTo(P(2000, 0, 0)));
            Assert.True(closest.Second.IsAlmostEqualTo(P(2000, 0, 500)));
            // This second line is parallel to main, so there is no single closest pair and the
            // result is null.
            Assert.Null(LineUtils.GetOverlappedPoints(main, Line.CreateBound(P(0, 500, 0), P(-4000, 500, 0)), 1e-3));

            // The four end-point pairings are compared. main's end at (4000, 0) against (5000,
            // 1000) is about 1414 apart, the closest of the four.
            var ends = LineUtils.GetCloseEndPointPair(main, Line.CreateBound(P(9000, 0, 0), P(5000, 1000, 0)));
            Assert.True(ends.First.IsAlmostEqualTo(P(4000, 0, 0)));
            Assert.True(ends.Second.IsAlmostEqualTo(P(5000, 1000, 0)));
            Assert.Equal(Mm(1000), LineUtils.Distance(main, Line.CreateBound(P(2000, -1000, 1000), P(2000, 1000, 1000))), 9);
            // For parallel lines that do not overlap, Distance measures from end to end: √(1000² +
            // 500²). ParallelDistance gives only the 500 offset between them.
            Assert.Equal(Mm(Math.Sqrt(1000 * 1000 + 500 * 500)), LineUtils.Distance(main, Line.CreateBound(P(5000, 500, 0), P(6000, 500, 0))), 9);
            Assert.Equal(Mm(500), LineUtils.ParallelDistance(main, Line.CreateBound(P(5000, 500, 0), P(6000, 500, 0))), 9);

            // A line projected onto a plane lies in it, bound or not (the tee of MEP connection projects unbound ones).
            var floor = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, 0, 3000));
            var rising = Line.CreateBound(P(0, 0, 0), P(1000, 1000, 2000));
            // Each end point is dropped onto the plane, so (1000, 1000, 2000) becomes (1000, 1000,
            // 3000).
            var onFloor = LineUtils.LineProjectOnPlane(rising, floor);
            Assert.True(onFloor.GetEndPoint(1).IsAlmostEqualTo(P(1000, 1000, 3000)));
            // An unbound line stays unbound, with its origin moved onto the plane. Direction (1,
            // 1, 2) loses its Z part and is normalised.
            var unbound = LineUtils.LineProjectOnPlane(Line.CreateUnbound(P(0, 0, 0), new XYZ(1, 1, 2)), floor);
            Assert.False(unbound.IsBound);
            Assert.Equal(Mm(3000), unbound.Origin.Z, 9);
            Assert.True(unbound.Direction.IsAlmostEqualTo(new XYZ(1, 1, 0).Normalize()));
            // A line along the plane's normal would project to a point, so null is returned.
            Assert.Null(LineUtils.LineProjectOnPlane(Line.CreateBound(P(0, 0, 0), P(0, 0, 1000)), floor));

            // A positive amount lengthens at the start (to −100). A negative one shortens at the
            // end: 4000 − 1000 = 3000.
            var extended = LineUtils.Extend(main, Mm(100), Mm(-1000));
            Assert.True(extended.GetEndPoint(0).IsAlmostEqualTo(P(-100, 0, 0)));
            Assert.True(extended.GetEndPoint(1).IsAlmostEqualTo(P(3000, 0, 0)));
            // Shortening by 1000 and 3000 would leave 4000 − 4000 = 0 length, which is refused.
            Assert.Throws<InvalidOperationException>(() => LineUtils.Extend(main, Mm(-1000), Mm(-3000)));
        }

        [Fact]
        public void RectSectionTakesTheRectangleSizesAndRejectsAnEmptyOne()
        {
            // A duct running along X: 800 wide across it (Y), 400 high.
            var rectangle = new Rectangle3D(P(1000, 2000, 3000), XYZ.BasisY, XYZ.BasisX, Mm(800), Mm(400));
            // The corners are expected at ±400 along Y (half of 800) and ±200 along Z (half of
            // 400), all in the plane x = 1000.
            var section = SectionUtils.CreateRectSection(rectangle);
            Assert.Equal(Mm(800), section.Width, 9);
            Assert.Equal(Mm(400), section.Height, 9);

            var corners = section.GetCurveLoop().Select(c => c.GetEndPoint(0)).ToList();
            Assert.Equal(4, corners.Count);
            foreach (var corner in corners)
            {
                Assert.Equal(Mm(1000), corner.X, 9);
                Assert.Equal(Mm(400), Math.Abs(corner.Y - Mm(2000)), 9);
                Assert.Equal(Mm(200), Math.Abs(corner.Z - Mm(3000)), 9);
            }

            // A zero height is out of range. A direction not perpendicular to the other given
            // direction is refused with ArgumentException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Rectangle3D(XYZ.Zero, XYZ.BasisY, XYZ.BasisX, Mm(800), 0));
            Assert.Throws<ArgumentException>(() => new Rectangle3D(XYZ.Zero, XYZ.BasisY, new XYZ(0, 1, 1), Mm(800), Mm(400)));
        }

        [Fact]
        public void ConnectedNeighbourIsFoundAtTheJoint()
        {
            var model = new TestModel();
            Pipe first = null, second = null;
            model.InTransaction(() =>
            {
                first = model.Pipe(P(0, 0, 3000), P(2000, 0, 3000));
                second = model.Pipe(P(2000, 0, 3000), P(2000, 2000, 3000));
                // Only the connectors at the shared point are joined, leaving both far ends free.
                ConnectorUtils.GetConnectorAt(first, P(2000, 0, 3000), ConnectorType.End, 1e-6)
                    .ConnectTo(ConnectorUtils.GetConnectorAt(second, P(2000, 0, 3000), ConnectorType.End, 1e-6));
            });

            // The tuple holds the neighbour, this element's connector and the neighbour's
            // connector at the given point. A free end gives null.
            var adjacent = MepElementUtil.GetAdjacentAt(first, P(2000, 0, 3000));
            Assert.Equal(second.Id, adjacent.Item1.Id);
            Assert.Equal(first.Id, adjacent.Item2.Owner.Id);
            Assert.Equal(second.Id, adjacent.Item3.Owner.Id);
            Assert.Null(MepElementUtil.GetAdjacentAt(first, P(0, 0, 3000)));
            Assert.Equal(second.Id, ConnectorUtils.GetConnectedConnectors(adjacent.Item2, ConnectorType.Physical).Single().Owner.Id);
            Assert.True(ConnectorUtils.GetUnusedConnectors(first, ConnectorType.End).Single().Origin.IsAlmostEqualTo(P(0, 0, 3000)));
            // The connector nearest the given point is picked. It is about 583 from the end at
            // 2000 and about 1530 from the end at 0.
            Assert.True(ConnectorUtils.GetConnectorCloseTo(first, P(1500, 300, 3000), ConnectorType.End).Origin.IsAlmostEqualTo(P(2000, 0, 3000)));
        }

        [Fact]
        public void ElementsBetweenLeaveOutADeadEndBranch()
        {
            var model = new TestModel();
            Pipe start = null, deadEnd = null, target = null;
            FamilyInstance tee = null;
            model.InTransaction(() =>
            {
                start = model.Pipe(P(0, 0, 3000), P(2000, 0, 3000));
                deadEnd = model.Pipe(P(2000, 0, 3000), P(4000, 0, 3000));
                target = model.Pipe(P(2000, 0, 3000), P(2000, 2000, 3000));
                // The tee joins three pipe ends at one point, so start reaches target through the
                // tee. deadEnd hangs off the tee and leads nowhere else.
                tee = model.Doc.Create.NewTeeFitting(
                    ConnectorUtils.GetConnectorAt(start, P(2000, 0, 3000), ConnectorType.End, 1e-6),
                    ConnectorUtils.GetConnectorAt(deadEnd, P(2000, 0, 3000), ConnectorType.End, 1e-6),
                    ConnectorUtils.GetConnectorAt(target, P(2000, 0, 3000), ConnectorType.End, 1e-6));
            });

            // Only the tee lies between start and target. The dead-end branch is not included.
            var between = new ConnectionDetector().GetElementsBetween(start, target);
            Assert.Equal(new[] { tee.Id }, between.Select(e => e.Id));
        }

        [Fact]
        public void CentreLineContactsAndFacingConnectorsOfPipes()
        {
            var model = new TestModel();
            Pipe main = null, corner = null, tee = null, cross = null, next = null, inside = null;
            model.InTransaction(() =>
            {
                main = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000));
                corner = model.Pipe(P(4000, 0, 3000), P(4000, 3000, 3000));
                tee = model.Pipe(P(2000, 0, 3000), P(2000, 3000, 3000));
                cross = model.Pipe(P(2000, -1000, 3000), P(2000, 3000, 3000));
                next = model.Pipe(P(8000, 0, 3000), P(5000, 0, 3000));
                inside = model.Pipe(P(1000, 0, 3000), P(3000, 0, 3000));
            });

#pragma warning disable CS0618
            Assert.True(MEPCurveExt.IsCenterL(main, corner));
            Assert.False(MEPCurveExt.IsCenterL(main, tee));
            Assert.True(MEPCurveExt.IsCenterT(main, tee));
            Assert.True(MEPCurveExt.IsCenterCross(main, cross));
            Assert.False(MEPCurveExt.IsCenterCross(main, corner));
#pragma warning restore CS0618

            // next runs backwards, from 8000 to 5000. The pair is still the facing ends, 4000 on
            // main and 5000 on next, whatever the pipes' direction.
            var facing = MEPCurveExt.GetParallelConnectorPair(main, next);
            Assert.True(facing.First.Origin.IsAlmostEqualTo(P(4000, 0, 3000)));
            Assert.True(facing.Second.Origin.IsAlmostEqualTo(P(5000, 0, 3000)));
            Assert.Equal(next.Id, facing.Second.Owner.Id);
            // Collinear pipes that overlap have no facing ends and throw. A pipe that is not
            // parallel throws NotParallelException.
            Assert.Throws<InvalidOperationException>(() => MEPCurveExt.GetParallelConnectorPair(main, inside));
            Assert.Throws<NotParallelException>(() => MEPCurveExt.GetParallelConnectorPair(main, tee));
        }

        [Fact]
        public void DuctSectionIsWidthAcrossAndHeightUp()
        {
            var model = new TestModel();
            Autodesk.Revit.DB.Mechanical.Duct alongX = null, alongY = null;
            model.InTransaction(() =>
            {
                alongX = model.Duct(P(0, 0, 3000), P(4000, 0, 3000), 800, 400);
                alongY = model.Duct(P(0, 0, 3000), P(0, 4000, 3000), 800, 400);
            });

            // For a duct along +X, Top is +Z and Left is +Y.
            Assert.True(MEPCurveExt.GetSelfDirection(alongX, RevitOrient.Top).IsAlmostEqualTo(XYZ.BasisZ));
            Assert.True(MEPCurveExt.GetSelfDirection(alongX, RevitOrient.Left).IsAlmostEqualTo(XYZ.BasisY));
            // Both ducts start at (0, 0, 3000), so each section corner should be 400 off across
            // the run, 200 off up or down, and 0 along the run.
            foreach (var (duct, across) in new[] { (alongX, XYZ.BasisY), (alongY, XYZ.BasisX) })
            {
                foreach (var corner in MEPCurveExt.GetSectionLoop(duct, SizeType.Nominal).Select(c => c.GetEndPoint(0)))
                {
                    var offset = corner - P(0, 0, 3000);
                    Assert.Equal(Mm(400), Math.Abs(offset.DotProduct(across)), 9);
                    Assert.Equal(Mm(200), Math.Abs(offset.Z), 9);
                    Assert.Equal(0, offset.DotProduct(((Line)((LocationCurve)duct.Location).Curve).Direction), 9);
                }
            }
        }

        [Fact]
        public void TallOvalSectionSpansItsWidthAcrossAndItsHeightUp()
        {
            // An oval duct running along X, 400 wide and 800 high, not rolled.
            var section = new OvalSection(Mm(400), Mm(800)) { Center = P(0, 0, 3000), NormalDirection = XYZ.BasisX, TopDirection = XYZ.BasisZ };
            Assert.Equal(Mm(400), section.GetRegularWidth(), 9);
            Assert.Equal(Mm(800), section.GetRegularHeight(), 9);
        }

        [Fact]
        public void AverageCenterWeighsEveryPointAlike()
        {
            // Each coordinate is averaged: (0 + 3000 + 0) / 3 = 1000 for x and for y.
            var center = XyzExtensions.AverageCenter(new[] { P(0, 0, 0), P(3000, 0, 0), P(0, 3000, 0) });
            Assert.True(center.IsAlmostEqualTo(P(1000, 1000, 0)));
        }

        [Fact]
        public void ViewExportReadsTheModelPastAnUnloadedLink()
        {
            var model = new TestModel();
            Pipe pipe = null;
            model.InTransaction(() =>
            {
                var type = RevitLinkType.Create(model.Doc, new Document(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Linked.rvt")));
                var link = RevitLinkInstance.Place(model.Doc, type, Transform.Identity);
                link.Extent = new BoundingBoxXYZ { Min = P(0, 0, 0), Max = P(1000, 1000, 1000) };
                // The link is unloaded after its extent is set. The export context must still list
                // the host's own pipe.
                type.Unload(null);
                pipe = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000));
            });

            var context = ViewUtils.GetExportContext(model.View);
            Assert.Contains(context.GetInstanceElemWraps(null), w => w.Elem.Id == pipe.Id);
        }

        [Fact]
        public void BreakingATraySplitsItAndKeepsItsNeighbourConnected()
        {
            var model = new TestModel();
            CableTray tray = null, next = null;
            MEPCurve piece = null;
            model.InTransaction(() =>
            {
                tray = model.Tray(P(0, 0, 3000), P(3000, 0, 3000));
                next = model.Tray(P(3000, 0, 3000), P(6000, 0, 3000));
                ConnectorUtils.GetConnectorAt(tray, P(3000, 0, 3000), ConnectorType.End, 1e-6)
                    .ConnectTo(ConnectorUtils.GetConnectorAt(next, P(3000, 0, 3000), ConnectorType.End, 1e-6));
            });

            // The break point lies 200 off the tray's line. It is taken at x 1000 on the tray, so
            // the tray keeps 0 to 1000 and the new piece gets 1000 to 3000.
            model.InTransaction(() => piece = MepCurveUtils.BreakCurve(tray, P(1000, 200, 3000)));

            Assert.True(((LocationCurve)tray.Location).Curve.GetEndPoint(0).IsAlmostEqualTo(P(0, 0, 3000)));
            Assert.True(((LocationCurve)tray.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(P(1000, 0, 3000)));
            Assert.True(((LocationCurve)piece.Location).Curve.GetEndPoint(0).IsAlmostEqualTo(P(1000, 0, 3000)));
            Assert.True(((LocationCurve)piece.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(P(3000, 0, 3000)));
            // The new piece takes over the connection to next, and nothing connects across the
            // break.
            Assert.Equal(next.Id, MepElementUtil.GetAdjacentAt(piece, P(3000, 0, 3000)).Item1.Id);
            Assert.Null(MepElementUtil.GetAdjacentAt(tray, P(1000, 0, 3000)));
            Assert.Equal(3, model.All<CableTray>().Length);

            // x 2000 now lies beyond the shortened tray, so breaking there is refused.
            Assert.Throws<ArgumentException>(() => MepCurveUtils.BreakCurve(tray, P(2000, 0, 3000)));
        }

        [Fact]
        public void LinesOfOneHeadingCompareByTheirOffset()
        {
            var near = Line.CreateBound(P(0, 1000, 0), P(1000, 1000, 0));
            var far = Line.CreateBound(P(0, 2000, 0), P(1000, 2000, 0));
            // Lines with the same heading are ordered by their offset: y 1000 comes before y 2000.
            Assert.True(LineUtils.Compare(near, far) < 0);
            Assert.True(LineUtils.Compare(far, near) > 0);
        }

        [Fact]
        public void HigherComparerPutsTheHigherPipeFirst()
        {
            var model = new TestModel();
            Pipe low = null, high = null;
            model.InTransaction(() =>
            {
                low = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000));
                high = model.Pipe(P(0, 1000, 4000), P(4000, 1000, 4000));
            });

            var sorted = new List<MEPCurve> { low, high };
            // The default comparer sorts in descending height, so the pipe at 4000 comes before
            // the one at 3000.
            sorted.Sort(MepHigherComparer.Default);
            Assert.Equal(new[] { high.Id, low.Id }, sorted.Select(c => c.Id));
        }

        [Fact]
        public void ZoomToFitWidensTheBoxOfAllElementsOnceByTheFactor()
        {
            var model = new TestModel();
            var pipes = new List<Pipe>();
            model.InTransaction(() =>
            {
                for (var y = 0; y <= 2000; y += 1000)
                    pipes.Add(model.Pipe(P(0, y, 3000), P(4000, y, 3000)));
            });
            // The span is the x extent of all the pipes' bounding boxes in the view. The zoom
            // should double it once, not once per element.
            var span = pipes.Max(p => p.get_BoundingBox(model.View).Max.X) - pipes.Min(p => p.get_BoundingBox(model.View).Min.X);
            var uiView = model.UiDoc.GetOpenUIViews().Single(v => v.ViewId == model.View.Id);

            ViewUtil.ZoomToFit(uiView, 2.0, pipes);

            var corners = uiView.GetZoomCorners();
            // The zoom corners are compared to within six decimal places.
            Assert.Equal(2 * span, corners[1].X - corners[0].X, 6);
        }

        [Fact]
        public void AViewOfAnotherDocumentIsNotMadeActiveWithoutSwitching()
        {
            var active = new TestModel();
            var other = new TestModel();
            active.Doc.GetGuid(true);
            other.Doc.GetGuid(true);
            View3D view = null;
            other.InTransaction(() => view = View3D.CreateIsometric(other.Doc, other.Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D)));
            Workspace.UiApp = active.UiApp;

            // The view belongs to a document that is not active, so SetActive returns false.
            // Neither document's active view changes.
            Assert.False(ViewUtil.SetActive(view));
            Assert.Equal(active.View.Id, active.Doc.ActiveView.Id);
            Assert.Equal(other.View.Id, other.Doc.ActiveView.Id);
        }

        [Fact]
        public void VisibleCenterOfAViewWeighsEveryElementAlike()
        {
            var model = new TestModel();
            model.InTransaction(() =>
            {
                foreach (var y in new[] { 0, 1000, 5000 })
                    model.Pipe(P(0, y, 3000), P(2000, y, 3000));
            });
            // The element centres are averaged: y is (0 + 1000 + 5000) / 3 = 2000, and x is each
            // pipe's midpoint, 1000. The two helpers must agree.
            Assert.True(ViewExt.VisibleCenter(model.View).IsAlmostEqualTo(P(1000, 2000, 3000)));
            Assert.True(ViewExtensions.VisibleCenter(model.View).IsAlmostEqualTo(P(1000, 2000, 3000)));
        }

        [Fact]
        public void RemoveLiningKeepsTheInsulation()
        {
            var model = new TestModel();
            MEPCurve duct = null;
            model.InTransaction(() =>
            {
                duct = model.Duct(P(0, 0, 3000), P(5000, 0, 3000));
                Autodesk.Revit.DB.Mechanical.DuctInsulation.Create(model.Doc, duct.Id, ElementId.InvalidElementId, Mm(50));
                // The duct gets both insulation and lining, so the test can tell which one
                // RemoveLining takes away.
                Autodesk.Revit.DB.Mechanical.DuctLining.Create(model.Doc, duct.Id, ElementId.InvalidElementId, Mm(25));
            });

            model.InTransaction(() => MepElementExt.RemoveLining(duct));

            Assert.Empty(InsulationLiningBase.GetLiningIds(model.Doc, duct.Id));
            Assert.Single(InsulationLiningBase.GetInsulationIds(model.Doc, duct.Id));
        }

        [Fact]
        public void AnOvalConnectorProjectsItsWholeWidthAcrossTheLine()
        {
            var model = new TestModel();
            // The type's shape is set before the duct is made, so the duct's connectors are oval.
            model.DuctType.Shape = ConnectorProfileType.Oval;
            Duct duct = null;
            model.InTransaction(() => duct = model.Duct(P(0, 0, 3000), P(5000, 0, 3000), 600, 200));

            var conn = ConnectorUtils.GetConnectorAt(duct, P(5000, 0, 3000), ConnectorType.End, 1e-6);
            // The line crosses the duct's end. The projected ends span the whole 600 width: −300
            // to 300.
            var ends = ConnectorUtils.Project(conn, Line.CreateBound(P(5000, -1000, 3000), P(5000, 1000, 3000)));
            Assert.Equal(Mm(-300), ends.First.Y, 6);
            Assert.Equal(Mm(300), ends.Second.Y, 6);
        }

        [Fact]
        public void AFamilyDocumentIsRefusedByTheProjectHelpers()
        {
            var model = new TestModel();
            // When the document is flagged as a family, both project-only helpers must refuse it
            // with ArgumentException.
            model.Doc.IsFamilyDocument = true;

            Assert.Throws<ArgumentException>(() => model.Doc.GetFirstElement<Level>());
            Assert.Throws<ArgumentException>(() => DocumentExtensions.GetOrLoadFamily(model.Doc, "钢套管.rfa"));
        }

        [Fact]
        public void AnElementAndTheSameIdThroughALinkAreDifferentWraps()
        {
            var model = new TestModel();
            Pipe pipe = null;
            RevitLinkInstance link = null;
            model.InTransaction(() =>
            {
                var type = RevitLinkType.Create(model.Doc, new Document(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Linked.rvt")));
                link = RevitLinkInstance.Place(model.Doc, type, Transform.Identity);
                pipe = model.Pipe(P(0, 0, 3000), P(4000, 0, 3000));
            });

            // A wrap made through a link differs from the direct wrap of the same element.
            Assert.False(new ElemWrap(pipe).Equals(ElemWrap.Create(pipe, link)));
        }

        [Fact]
        public void EachDocumentHasItsOwnWorkFolder()
        {
            var first = new TestModel();
            var second = new TestModel();
            // Each document gets its id inside its own transaction before its work folder is asked
            // for, and the two folders must differ.
            first.InTransaction(() => DocInfoManager.CreateGuid(first.Doc));
            second.InTransaction(() => DocInfoManager.CreateGuid(second.Doc));

            Assert.NotEqual(FileUtils.GetDocWorkDir(first.Doc), FileUtils.GetDocWorkDir(second.Doc));
        }
    }
}
