// Stand-in for the host's Autodesk.Revit.UI.TextBoxData (RevitAPIUI).
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name)
            : base(name)
        {
        }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _image;

        internal object ImageObject => _image;

        public ImageSource Image
        {
            get { return (ImageSource)_image; }
            set { _image = value; }
        }
    }
}
