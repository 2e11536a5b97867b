using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppContext;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Common;
using Detection;
using RevitCommon.Ribbon;
using Xunit;

namespace MainUi.Tests
{
    /// <summary>
    /// The add-in as Revit starts it, once a session: the ribbon it builds belongs to the session
    /// (Autodesk.Windows.ComponentManager), so every test that needs it shares this start.
    /// </summary>
    internal sealed class StartedAddIn
    {
        private static readonly Lazy<StartedAddIn> session = new Lazy<StartedAddIn>(() => new StartedAddIn());

        private StartedAddIn()
        {
            UiApp = new UIApplication(new Application());
            CtrlApp = new UIControlledApplication(UiApp);
            Entry = new MainEntry();
            try
            {
                StartupResult = Entry.OnStartup(CtrlApp);
            }
            catch (Exception e)
            {
                // WPF does not run here: creating the dockable pane throws.
                StartupError = e;
            }
        }

        public static StartedAddIn Session => session.Value;

        public UIApplication UiApp { get; }

        public UIControlledApplication CtrlApp { get; }

        public MainEntry Entry { get; }

        public Result? StartupResult { get; }

        public Exception StartupError { get; }

        /// <summary>The ids of the ribbon items that run while the action runs on this thread (other tests may run commands meanwhile).</summary>
        public static List<string> ItemsExecutedBy(Action action)
        {
            var executed = new List<string>();
            var thread = System.Threading.Thread.CurrentThread;
            EventHandler<Autodesk.Internal.Windows.RibbonItemExecutedEventArgs> record = (s, e) =>
            {
                if (System.Threading.Thread.CurrentThread == thread) executed.Add(e.Item.Id);
            };
            Autodesk.Windows.ComponentManager.ItemExecuted += record;
            try
            {
                action();
            }
            finally
            {
                Autodesk.Windows.ComponentManager.ItemExecuted -= record;
            }

            return executed;
        }
    }

    /// <summary>Tests that use the session's ribbon run one after another.</summary>
    [CollectionDefinition("Session")]
    public class SessionCollection
    {
    }

    [Collection("Session")]
    public class StartTests
    {
        [Fact]
        public void StartupBuildsTheShippedRibbonOfCommandsInMainUi()
        {
            var started = StartedAddIn.Session;
            var mainUi = typeof(MainEntry).Assembly;

            // Everything before the pane ran: the ribbon, the events' owner, the opening updater's id.
            Assert.Same(started.CtrlApp, RevitCommon.Workspace.UiCtrlApp);
            Assert.Equal(new Autodesk.Revit.DB.UpdaterId(started.UiApp.ActiveAddInId, OpeningUpdater.UpdaterGuid), Singleton<OpeningUpdater>.Instance.UpdaterId);
            if (started.StartupError == null)
            {
                Assert.Equal(Result.Succeeded, started.StartupResult);
                Assert.True(started.UiApp.DockablePanes.ContainsKey(Global.DetectPaneId));
            }
            else
            {
                // It stopped at the pane (WPF), nowhere else.
                var error = started.StartupError.ToString();
                Assert.True(error.Contains("DetectPane") || error.Contains("PresentationFramework"), error);
            }

            var shipped = RibbonModel.Load(AppPathUtils.GetRibbonConfigFile());
            var names = shipped.RibbonTabList.SelectMany(t => t.PanelModelList).SelectMany(p => p.ItemModelList).Select(i => i.Name).ToList();
            // The first tabs of the session are the add-in's (other tests add their own later).
            var tabs = started.CtrlApp.CreatedTabs.Take(shipped.RibbonTabList.Count).ToList();
            Assert.Equal(shipped.RibbonTabList.Select(t => t.Name), tabs);
            var buttons = started.CtrlApp.CreatedPanels.Where(p => tabs.Contains(p.TabName)).SelectMany(p => p.GetItems()).OfType<PushButton>().ToList();
            Assert.Equal(names, buttons.Select(b => b.Name));
            foreach (var button in buttons)
            {
                Assert.Equal(mainUi.Location, button.AssemblyName);
                var type = mainUi.GetType(button.ClassName);
                Assert.True(type != null, button.ClassName + " is not in MainUi.dll");
                Assert.True(typeof(IExternalCommand).IsAssignableFrom(type) && !type.IsAbstract, button.ClassName);
                Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
                if (button.AvailabilityClassName != null)
                {
                    Assert.True(typeof(IExternalCommandAvailability).IsAssignableFrom(mainUi.GetType(button.AvailabilityClassName)), button.AvailabilityClassName);
                }
            }

            Assert.Equal(Result.Succeeded, started.Entry.OnShutdown(started.CtrlApp));
        }

        [Fact]
        public void TheRuleManagersCommandIdIsFoundAndPostingItRunsRulesCmd()
        {
            _ = StartedAddIn.Session;
            var model = new TestModel();
            // The id that 导入规则 and 导出规则 post to open the rule manager afterwards.
            var id = RevitCommandId.LookupCommandId("CustomCtrl_%CustomCtrl_%管综易%分析%规则管理");
            Assert.NotNull(id);
            var button = (PushButtonModel)RibbonManager.DefaultRibbonModel.FindRibbonItem("规则管理");
            Assert.Equal(id.Name, button.Id);
            Assert.Equal(typeof(MainUi.Detection.RulesCmd).FullName, button.ClassName);

            var executed = StartedAddIn.ItemsExecutedBy(() =>
            {
                model.UiApp.PostCommand(id);
                model.UiApp.RaiseIdling();
            });
            // Unlicensed, RulesCmd hands on to the register button.
            Assert.Equal(new[] { RibbonManager.UserAuthButton.Id, id.Name }, executed);
        }
    }
}
