// Stand-in for the host's Autodesk.Revit.UI.PushButton (RevitAPIUI): a button that names the
// external command it runs (AssemblyName, ClassName) and its availability class.
namespace Autodesk.Revit.UI
{
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data, Autodesk.Windows.RibbonButton item)
            : base(data, item)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
            item.CommandHandler = new ExternalCommandHandler(this);
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }
    }
}
