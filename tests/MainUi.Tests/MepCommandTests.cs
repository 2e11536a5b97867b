using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MainUi.SwapWidthHeight;
using RevitCommon;
using Xunit;
using static MainUi.Tests.TestModel;

namespace MainUi.Tests
{
    /// <summary>
    /// The MEP editing jobs (PLAN.md jobs 7-14), each through its command's own code as the program joins it:
    /// licensed commands from behind the licence check (their Execute override), windowed ones through the view
    /// model or engine that the command's window drives.
    /// </summary>
    public class MepCommandTests
    {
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
            model.Pick(duct, tray);

            Assert.Equal(Result.Succeeded, new SwapCmd().Run(model));

            Assert.Equal(400, duct.Width * MmPerFoot, 6);
            Assert.Equal(800, duct.Height * MmPerFoot, 6);
            Assert.Equal(trayHeight, tray.Width, 9);
            Assert.Equal(trayWidth, tray.Height, 9);
        }
    }
}
