using System;
using Xunit;
using Xunit.Abstractions;
namespace MainUi.Tests
{
    public class T5Probe
    {
        private readonly ITestOutputHelper o;
        public T5Probe(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            foreach (var a in new Action[] {
                () => o.WriteLine(RevitCommon.PickingTracker.IsPicking.ToString()),
                () => o.WriteLine(typeof(RevitCommon.RevitNativeWindow).FullName),
                () => o.WriteLine(RevitCommon.Workspace.RevitWindow?.ToString()),
                () => o.WriteLine(typeof(RevitCommon.CannotPickException).FullName),
                () => o.WriteLine(typeof(Autodesk.Revit.Exceptions.InternalException).FullName),
                () => { var m = new TestModel(); RevitCommon.Workspace.UiApp = m.UiApp; o.WriteLine(new RevitCommon.SinglePicker(m.UiDoc).Execute().ToString()); },
                () => { System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(RevitCommon.PickerBase).GetMethod("Execute").MethodHandle); },
                () => { o.WriteLine(typeof(RevitCommon.RevitNativeWindow).GetMethod("UndoSingleAsync").ToString()); },
            })
            {
                try { a(); } catch (Exception e) { o.WriteLine(e.ToString()); }
            }
        }
    }
}
