using System;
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
    }
}
