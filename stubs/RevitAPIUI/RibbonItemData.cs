// Stand-in for the host's Autodesk.Revit.UI.RibbonItemData (RevitAPIUI).
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _toolTipImage;

        internal object ToolTipImageObject => _toolTipImage;

        public ImageSource ToolTipImage
        {
            get { return (ImageSource)_toolTipImage; }
            set { _toolTipImage = value; }
        }
    }
}
